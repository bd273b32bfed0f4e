/*
 * Acceptance tests for the main menu, body-shape editor, ads plug and music. Each test loads a
 * scene, seeds or reads saved progress in `PlayerPrefs` and on disk, and drives input through
 * `User` (taps, drags, key presses and simulated waits). It then asserts the resulting scene,
 * windows and stored values. The static helpers below locate scene objects so that each test reads
 * as a user story, and every test ends with `NoErrors` where it checks for clean logs.
 */
using EventHandler = System.EventHandler<System.EventArgs>;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

public class MenuTests : Session
{
    private static MainMenu Menu => Scenes.menu;
    /// <summary>
    /// Looks up a window by its child name under the menu canvas and returns its `GameObject`, so
    /// tests can check `activeSelf` after navigation.
    /// </summary>
    private static GameObject Window(string name) => Menu.canvas.Find(name).gameObject;
    private static BoxCollider Collider(Enemy e) => e.model.GetComponentInChildren<BoxCollider>();
    /// <summary>
    /// Finds the one `Enemy` whose collider is named after a save slot id. `Single` throws if there
    /// is no match or more than one, so a missing or duplicated creature fails the test here.
    /// </summary>
    private static Enemy Saved(string id) => Object.FindObjectsOfType<Enemy>().Single(e => Collider(e).name == id);

    /// <summary>
    /// Sliders come back in hierarchy order, and tests index them as if slider `i` drives skeleton
    /// bone `i`.
    /// </summary>
    private static MySlider[] Sliders() => Scenes.bodyShape.slidersParent.GetComponentsInChildren<MySlider>();

    /// <summary>
    /// Drags a slider to a point `dx` world units to the side of the slider's own origin. The
    /// offset is not added to the previous drag, so each call sets an absolute position.
    /// </summary>
    private static void Slide(MySlider slider, float dx)
    {
        slider.BeginDrag();
        Input.mousePosition = User.ScreenPoint(slider.transform.position + new Vector3(dx, 0));
        slider.Drag();
    }

    [Fact]
    public void M1_FirstStartBeginsNewGame()
    {
        Load(SceneName.Menu);
        Assert.Equal(5, Progress.points);
        Assert.Equal(new Color32[] { Color.white, Color.black }, Progress.LoadColors());
        Assert.True(Menu.eggAnimation.IsPlaying("birth"));
        User.Wait(1.9f);
        Assert.False(Scenes.bodyShape);
        User.Wait(0.2f);
        Assert.Equal(SceneName.BodyShapeEditor, Scene.current);
        Assert.True(Scenes.bodyShape);
        NoErrors();
    }

    [Fact]
    public void M2_SavedCreaturesAreBuiltAndWanderInView()
    {
        // Slot 0 gets three improvements. The "Hand" entry is expected to carry a "Claw" on each
        // of its two hands.
        SaveCreature(0, null, "", new Progress.ImprovementInfo("Normal", 1, -1, 0, 20, true, 10, false),
            new Progress.ImprovementInfo("Hand", 1, 0.5f, 0, 0, true, 10, true), new Progress.ImprovementInfo("Claw", 1, 0.5f, 0, 0, true, 10, false));
        // A width saved under "0bs4" for slot 0 is expected to show up as the x scale of the sixth
        // child beside the head.
        PlayerPrefs.SetFloat("0bs4", 1.4f);
        // Writes a solid red PNG to the texture path, so the meat creature's head material can be
        // checked pixel by pixel.
        var red = new Texture2D(512, 512);
        red.SetPixels32(Enumerable.Repeat(new Color32(255, 0, 0, 255), 512 * 512).ToArray());
        File.WriteAllBytes(Progress.TexturePath(), red.EncodeToPNG());
        Progress.id = 1;
        // Slot 1 is saved with food type 1 and is expected to get a plant mouth, while slot 0
        // keeps the default and gets a meat mouth.
        SaveCreature(foodType: 1);
        Load(SceneName.Menu);
        Assert.False(Menu.eggAnimation.IsPlaying("birth"));
        var (meat, plant) = (Saved("0"), Saved("1"));
        Assert.Equal(2, Object.FindObjectsOfType<Enemy>().Length);
        Assert.Equal(1.4f, meat.head.parent.GetChild(5).localScale.x);
        Assert.StartsWith("MeatMouth", meat.head.GetChild(0).GetChild(0).name);
        Assert.StartsWith("PlantMouth", plant.head.GetChild(0).GetChild(0).name);
        Assert.Equal(2, meat.model.Cast<Transform>().Count(t => t.name == "Normal"));
        var hands = meat.model.GetComponentsInChildren<Hand>();
        Assert.Equal(2, hands.Length);
        Assert.All(hands, h => Assert.Equal("Claw", h.parent.GetChild(0).name));
        Assert.Equal(new Color32(255, 0, 0, 255), ((Texture2D)meat.head.GetComponent<Renderer>().material.mainTexture).GetPixels32()[0]);
        // The creature must move within one second and still be inside the camera viewport (0 to 1
        // on both axes) after 60 more seconds of wandering.
        var start = meat.GetPosition();
        User.Wait(1);
        Assert.NotEqual(start, meat.GetPosition());
        User.Wait(60);
        foreach (var viewport in new[] { meat, plant }.Select(e => Camera.main.WorldToViewportPoint(e.GetPosition())))
            Assert.True(viewport.x is > 0 and < 1 && viewport.y is > 0 and < 1, "out of view at " + viewport);
        NoErrors();
    }

    [Fact]
    public void M3_TapEggStartsNewGameInNextFreeSlot()
    {
        // Slot 0 is occupied, so tapping the egg must start the new game in slot 1 with fresh
        // points and colours.
        SaveCreature();
        Load(SceneName.Menu);
        User.Tap(User.ScreenPoint(Scenes.egg.transform.position));
        Assert.True(Menu.eggAnimation.IsPlaying("birth"));
        Assert.Equal((1, 5), (Progress.id, Progress.points));
        Assert.Equal(new Color32[] { Color.white, Color.black }, Progress.LoadColors());
        User.Wait(2);
        Assert.Equal(SceneName.BodyShapeEditor, Scene.current);
        NoErrors();
    }

    [Fact]
    public void M4_TapSavedCreatureOpensItInEditor()
    {
        // Slot 0 is saved at mission 2 and slot 1 at mission 0. Tapping creature 0 must reload its
        // id and mission rather than keep the current values.
        Progress.mission = 2;
        SaveCreature();
        Progress.id = 1;
        Progress.mission = 0;
        SaveCreature();
        Load(SceneName.Menu);
        var loading = Menu.windowLoading;
        User.Tap(User.ScreenPoint(Collider(Saved("0")).transform.position));
        Assert.Equal((0, 2), (Progress.id, Progress.mission));
        Assert.True(loading.activeSelf);
        Assert.Equal(SceneName.CreatureEditor, Scene.current);
        Assert.True(Scenes.editor);
        NoErrors();
    }

    [Fact]
    public void M5_ControlIsStoredAndUsedAtNextStart()
    {
        Load(SceneName.Menu);
        Menu.WindowShow(Window("Options"));
        // Picking a control type saves it as the first options digit and returns to the main
        // window. Resetting `controlType` and reloading proves the value is read back at start.
        Menu.Control(1);
        Assert.Equal(1, Info.controlType);
        Assert.Equal("1", PlayerPrefs.GetString("Options"));
        Assert.True(Window("Main").activeSelf);
        Assert.False(Window("Options").activeSelf);
        Info.controlType = 0;
        Load(SceneName.Menu);
        Assert.Equal(1, Info.controlType);
        NoErrors();
    }

    [Fact]
    public void M6_WindowsGoBackAndEscapeQuits()
    {
        SaveCreature();
        Load(SceneName.Menu);
        Menu.WindowShow(Window("Options"));
        Menu.WindowShow(Window("Credits"));
        Assert.Equal((false, false, true), (Window("Main").activeSelf, Window("Options").activeSelf, Window("Credits").activeSelf));
        // A scrollbar at 0.5 is expected to put the credits text at y = 1050.
        Menu.scrollbar.value = 0.5f;
        Menu.MoveText();
        Assert.Equal(new Vector3(0, 1050), Menu.creditText.localPosition);
        // `Return` goes back one window, from Credits to Options. Escape from Options returns to
        // Main, and only a second Escape, from Main, quits.
        Menu.Return();
        Assert.Equal((true, false), (Window("Options").activeSelf, Window("Credits").activeSelf));
        User.Press(KeyCode.Escape);
        Assert.Equal((true, false), (Window("Main").activeSelf, Window("Options").activeSelf));
        Assert.False(Application.quitting);
        User.Press(KeyCode.Escape);
        Assert.True(Application.quitting);
        Menu.WindowShow(Window("Game"));
        // The thanks window replaces the Game window and hides Main.
        Menu.WindowThanks();
        Assert.Equal((false, false, true), (Window("Main").activeSelf, Window("Game").activeSelf, Window("Thanks").activeSelf));
        NoErrors();
    }

    [Fact]
    public void Options_ToggleSetDigitAndControl()
    {
        Load(SceneName.Menu);
        // With no value, `OptionChange` toggles the digit between 0 and 1: 0 becomes 1, then 0
        // again. A number or a digit character sets it directly, so 7 is stored, toggling 7 gives
        // 0, and '3' becomes 3 and is saved as "3".
        Assert.Equal(1, Menu.OptionChange(0));
        Assert.Equal(0, Menu.OptionChange(0));
        Assert.Equal("0", PlayerPrefs.GetString("Options"));
        Assert.Equal(7, Menu.OptionChange(0, 7));
        Assert.Equal(7, Menu.OptionGet(0));
        Assert.Equal(0, Menu.OptionChange(0));
        Assert.Equal(3, Menu.OptionChange(0, '3'));
        Assert.Equal("3", PlayerPrefs.GetString("Options"));
        Menu.Control(2);
        Assert.Equal((2, 2), (Info.controlType, Menu.OptionGet(0)));
        Assert.True(Window("Main").activeSelf);
    }

    [Fact]
    public void B1_StartWritesDefaultTextureAndOneSliderPerBone()
    {
        // Corrupt bytes in the texture file are replaced by the editor's beginning texture on
        // start.
        File.WriteAllBytes(Progress.TexturePath(), new byte[] { 1, 2, 3 });
        Load(SceneName.BodyShapeEditor);
        Assert.Equal(Scenes.bodyShape.beginningTexture.EncodeToPNG(), File.ReadAllBytes(Progress.TexturePath()));
        var sliders = Sliders();
        Assert.Equal(9, sliders.Length);
        for (int i = 0; i < 9; i++)
        {
            // Each slider is placed at its bone's world height times 1.2. All nine start at value
            // 1.
            Assert.Equal(Scenes.bodyShape.skeleton[i].position.y * 1.2f, sliders[i].transform.localPosition.y, 4);
            Assert.Equal(1, sliders[i].value);
        }
        NoErrors();
    }

    [Fact]
    public void B2_SliderSetsBoneWidthAndRestoreDefault()
    {
        Load(SceneName.BodyShapeEditor);
        var sliders = Sliders();
        // A 0.3 offset yields 1.1, and the bone's x and z scale equal the value when it is at
        // least 1. An offset of 5 stops at the upper limit of 1.5.
        Slide(sliders[2], 0.3f);
        Assert.Equal(1.1f, sliders[2].value, 4);
        Assert.Equal(new Vector3(1.1f, 1, 1.1f), Scenes.bodyShape.skeleton[2].localScale);
        Slide(sliders[6], 5);
        Assert.Equal(1.5f, Scenes.bodyShape.skeleton[6].localScale.x, 4);
        Scenes.bodyShape.RestoreDefault();
        Assert.All(sliders, s => Assert.Equal(1, s.value));
        Assert.All(Scenes.bodyShape.skeleton, b => Assert.Equal(Vector3.one, b.localScale));
        NoErrors();
    }

    [Fact]
    public void B3_FoodTypeAndApplyChangesSaveAndOpenEditor()
    {
        Load(SceneName.BodyShapeEditor);
        // A drag of 2 stops at 1.5, which `ApplyChanges` stores under "0bs1". Choosing Plant
        // stores 1 under "0ft", and the scene switch is expected after one player-loop step.
        Slide(Sliders()[1], 2);
        var plant = Scenes.bodyShape.selectionOfFoodType.parent.Find("Plant");
        Scenes.bodyShape.ChangeFoodType(plant);
        Assert.Equal(plant.position, Scenes.bodyShape.selectionOfFoodType.position);
        Scenes.bodyShape.ApplyChanges();
        Assert.Equal(1.5f, PlayerPrefs.GetFloat("0bs1"), 4);
        Assert.Equal(1, PlayerPrefs.GetInt("0ft"));
        PlayerLoop.Step();
        Assert.Equal(SceneName.CreatureEditor, Scene.current);
        Assert.True(Scenes.editor);
        NoErrors();
    }

    [Fact]
    public void BodyShape_UnderOneMovesHalfwaySameStepChangesNothingNonPlantIsMeat()
    {
        Load(SceneName.BodyShapeEditor);
        var slider = Sliders()[0];
        var bone = Scenes.bodyShape.skeleton[0];
        // Below 1, the bone moves only halfway toward the value. Value 0.5 (the lower limit) gives
        // 1 − 0.5/2 = 0.75 with the knob at x = −2, and value 0.9 gives 0.95.
        Slide(slider, -5);
        Assert.Equal(0.5f, slider.value, 4);
        Assert.Equal(new Vector3(0.75f, 1, 0.75f), bone.localScale);
        Assert.Equal(-2, slider.transform.GetChild(0).localPosition.x, 4);
        Slide(slider, -0.5f);
        Assert.Equal(0.9f, slider.value, 4);
        Assert.Equal(0.95f, bone.localScale.x, 4);
        // The bone is scaled to 2 by hand and then dragged to the same 0.9 value. The bone must
        // stay at 2, showing that an unchanged value applies nothing.
        bone.localScale = Vector3.one * 2;
        Slide(slider, -0.45f);
        Assert.Equal(0.9f, slider.value, 4);
        Assert.Equal(Vector3.one * 2, bone.localScale);
        // Any food choice other than Plant saves food type 0.
        Scenes.bodyShape.ChangeFoodType(Scenes.bodyShape.selectionOfFoodType.parent.Find("Meat"));
        Scenes.bodyShape.ApplyChanges();
        Assert.Equal(0, PlayerPrefs.GetInt("0ft"));
    }

    [Fact]
    public void O1_AdsShowWithInternetAndPauseAudio()
    {
        Load(SceneName.Menu);
        var plug = Library.plug;
        Assert.True(plug);
        Assert.Equal("YOUR_ADMOB_APP_ID", MobileAds.appId);
        var (ad, shown) = (RewardBasedVideoAd.Instance, InterstitialAd.shown);
        // `paused` stays null unless an ad opens. It records whether audio was paused at the
        // moment the reward video opened.
        bool? paused = null;
        EventHandler opened = (s, e) => paused = AudioListener.pause;
        ad.OnAdOpening += opened;
        // With no connection, neither the interstitial count nor the opening handler may change.
        Application.internetReachability = NetworkReachability.NotReachable;
        plug.Interstital();
        plug.RewardVideo();
        User.Wait(0.2f);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Assert.Equal((shown, null), (InterstitialAd.shown, paused));
        plug.Interstital();
        plug.RewardVideo();
        // Removing and re-adding the handler after `RewardVideo` puts it last in the event's
        // invocation list. It therefore sees the pause state after any handler subscribed during
        // that call.
        ad.OnAdOpening -= opened;
        ad.OnAdOpening += opened;
        User.Wait(0.1f);
        ad.OnAdOpening -= opened;
        Assert.Equal(shown + 1, InterstitialAd.shown);
        // Audio is paused while the ad opens and is no longer paused two seconds of waiting later.
        Assert.True(paused);
        Assert.False(AudioListener.pause);
        User.Wait(2);
        // Reloading the menu must keep the same plug and no second `Plug` object.
        Load(SceneName.Menu);
        Assert.Equal(plug, Library.plug);
        Assert.Single(Object.FindObjectsOfType<Plug>());
        NoErrors();
    }

    [Fact]
    public void O2_MusicPlaysTheSceneKindsTrack()
    {
        SaveCreature();
        Load(SceneName.Menu);
        // The same `Music` object persists across scenes. The body-shape editor keeps the "Menu"
        // clip, and the Game scene switches to the "Game" clip and keeps playing.
        var music = Library.music;
        Assert.Equal(("Menu", true), (music.audioSource.clip.name, music.audioSource.isPlaying));
        Load(SceneName.BodyShapeEditor);
        Assert.Equal(music, Library.music);
        Assert.Single(Object.FindObjectsOfType<Music>());
        Assert.Equal("Menu", music.audioSource.clip.name);
        Load(SceneName.Game);
        Assert.Equal(("Game", true), (music.audioSource.clip.name, music.audioSource.isPlaying));
        NoErrors();
    }
}
