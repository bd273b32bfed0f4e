/*
 * Drives the creature editor scene through the shared Session harness. Each test seeds saved
 * progress with SaveCreature or Progress fields, loads a scene, then acts through EditorController
 * methods or simulated drags from User. It then checks the improvement container, Progress state
 * and UI text. The helpers turn world points into screen points, build ImprovementInfo records and
 * wrap the choose, create and drag sequence that places a part. Each placed part shows in the
 * container as a main copy followed by its mirrored twin, so indexes into it step by two.
 */
using System.IO;
using System.Linq;
using Script.CreatureEditor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EditorTests : Session
{
    /// <summary>
    /// Read from Scenes on every access, so after a scene reload this refers to the newly loaded
    /// controller rather than a stale one.
    /// </summary>
    private static EditorController Editor => Scenes.editor;
    private static Transform Parts => Scenes.editor.improvementContainer;
    /// <summary>
    /// Enumerating the container yields only its direct children in sibling order, so comparing
    /// Names checks both which parts exist and the order of each pair.
    /// </summary>
    private static string[] Names() => Parts.Cast<Transform>().Select(t => t.name).ToArray();
    /// <summary>
    /// Lets drags be written in world units. The z of the world point is 0.
    /// </summary>
    private static Vector3 At(float x, float y) => User.ScreenPoint(new Vector3(x, y));
    /// <summary>
    /// Unity's Vector3 equality operator tolerates tiny floating differences, which exact
    /// Assert.Equal would not. The message prints both vectors when it fails.
    /// </summary>
    private static void Near(Vector3 expected, Vector3 actual) => Assert.True(expected == actual, expected + " != " + actual);

    /// <summary>
    /// copy defaults to true, so a saved part comes back as a visible pair; with copy false the
    /// twin is still created but inactive, as E1 shows for the eye. hand is set on a saved Hand
    /// that holds the claw saved after it.
    /// </summary>
    private static Progress.ImprovementInfo Part(string name, float x, float y, bool copy = true, bool hand = false) =>
        new Progress.ImprovementInfo(name, x, y, 0, 0, copy, 10, hand);

    /// <summary>
    /// Every ability made here starts at level 0.
    /// </summary>
    private static Progress.Ability[] Abilities(params string[] names) => names.Select(n => new Progress.Ability(n, 0)).ToArray();

    /// <summary>
    /// Points are set before saving so they are stored with the creature. The first SaveCreature
    /// argument is the food type, and 0 here keeps the default mouth.
    /// </summary>
    private static void Open(int points, Progress.Ability[] abilities, string passive, params Progress.ImprovementInfo[] parts)
    {
        Progress.points = points;
        SaveCreature(0, abilities, passive, parts);
        Load(SceneName.CreatureEditor);
    }

    /// <summary>A new game: the body shape editor's Apply opens the editor with 5 points and no parts.</summary>
    private static void NewCreature()
    {
        Progress.points = 5;
        Load(SceneName.BodyShapeEditor);
        // Applying the body shape moves on to the creature editor. The two steps let that scene
        // become current before Scenes.editor is used, as after every scene change in these tests.
        Scenes.bodyShape.ApplyChanges();
        PlayerLoop.Step();
        PlayerLoop.Step();
    }

    /// <summary>The part's button pressed, the mouse held over the world point and let go.</summary>
    private static void Place(string name, float x, float y)
    {
        // A part button must be chosen before CreateImprovement, which starts a drag of that part.
        Editor.ChooseImprovement(Scenes.buttons[name]);
        Editor.CreateImprovement();
        // Three equal points press, hold and release at one spot, so the part is dropped where it
        // is first grabbed.
        User.Drag(At(x, y), At(x, y), At(x, y));
    }

    /// <summary>
    /// Four points press at the start, move to the end, hold there for one step and release. Moving
    /// an existing part goes through the same drag path as placing a new one.
    /// </summary>
    private static void Move(float x0, float y0, float x1, float y1) => User.Drag(At(x0, y0), At(x1, y1), At(x1, y1), At(x1, y1));

    [Fact]
    public void E1_OpeningShowsTheSavedCreature()
    {
        // The points text later reads 15 for these 3 points. The editor shows five times
        // Progress.points, as E4 (1 gives "5") and E6 (4 gives "20") confirm.
        Progress.points = 3;
        SaveCreature(1, Abilities("Claw"), "Swimming",
            Part("Normal", 1, -1), Part("Hand", 1, 1, hand: true), Part("Claw", 1, 1), Part("Eye", 0, 2, copy: false));
        // The stored value 1.3 reappears as the x and z scale of the skeleton's fifth child.
        PlayerPrefs.SetFloat("0bs3", 1.3f);
        // A texture file must exist at the texture path before Progress.Load, because the editor
        // shows that file as its playerTexture.
        File.WriteAllBytes(Progress.TexturePath(), new Texture2D(512, 512).EncodeToPNG());
        Progress.Load();
        Load(SceneName.CreatureEditor);

        var skeleton = Editor.body.GetChild(0);
        Assert.Equal(new Vector3(1.3f, 1, 1.3f), skeleton.GetChild(4).localScale);
        // Food type 1 gives the creature the PlantMouth prefab under the skeleton.
        Assert.Equal("PlantMouth(Clone)", skeleton.GetChild(9).GetChild(0).GetChild(0).name);
        // Four saved records become eight children: each record expands into a main copy and a
        // twin, including the eye whose twin is hidden.
        Assert.Equal(new[] { "Normal", "Normal", "Hand", "Hand", "Claw", "Claw", "Eye", "Eye" }, Names());
        // The normal leg saved at x 1 stands at world x 3.5 and its twin at 5.5. The body's centre
        // line is therefore at x 4.5, and the twin is mirrored by a negative x scale.
        Near(new Vector3(3.5f, -1), Parts.GetChild(0).position);
        Near(new Vector3(5.5f, -1), Parts.GetChild(1).position);
        Assert.Equal(-1, Parts.GetChild(1).localScale.x);
        Assert.Equal(new[] { true, false }, new[] { 6, 7 }.Select(i => Parts.GetChild(i).gameObject.activeSelf));
        // Each hand holds the claw on its own side: the main hand holds the main claw and the twin
        // hand holds the twin claw.
        Assert.Same(Parts.GetChild(4), Parts.GetChild(2).GetComponentInChildren<Hand>().child);
        Assert.Same(Parts.GetChild(5), Parts.GetChild(3).GetComponentInChildren<Hand>().child);
        Assert.Equal("Szczypce", Editor.abilityImages[0].sprite.name);
        Assert.Equal("OdnozePlywanie", Editor.passiveAbilityImage.sprite.name);
        Assert.Equal(new[] { Color.white, Color.black }, Editor.colorContainers.Select(c => c.color));
        // Three points times five gives "15".
        Assert.Equal("15", Editor.pointsAmountText.text);
        // The renderer draws the editor's own playerTexture, which the colour and template changes
        // write into.
        Assert.Same(Editor.playerTexture, Editor.renderer.sharedMaterial.mainTexture);
        Assert.Equal(new Color32(), Editor.playerTexture.GetPixels32()[0]);
        NoErrors();
    }

    [Fact]
    public void E2_ChangeWindowAndChangeCategory()
    {
        SaveCreature();
        Load(SceneName.CreatureEditor);
        // The editor opens on the Improvement window with the Legs category.
        Assert.Equal(("Improvement", "Legs"), (Editor.windowText.text, Editor.categoryText.text));

        // Passing true steps to the next category, and only that category's part list stays
        // active.
        Editor.ChangeCategory(true);
        Assert.Equal("Arms", Editor.categoryText.text);
        Assert.Equal((false, true), (Editor.improvementParent.Find("Legs").gameObject.activeSelf, Editor.improvementParent.Find("Arms").gameObject.activeSelf));
        Editor.ChangeWindow();
        // Switching window moves to Appearance, whose first category is Colors.
        Assert.Equal(("Appearance", "Colors"), (Editor.windowText.text, Editor.categoryText.text));
        Assert.Equal((true, false), (Editor.appearanceWindow.activeSelf, Editor.improvementWindow.activeSelf));
        Editor.ChangeCategory(true);
        Assert.Equal("Textures", Editor.categoryText.text);
        // Appearance has only Colors and Textures, so stepping forward twice wraps back to Colors.
        Editor.ChangeCategory(true);
        Assert.Equal("Colors", Editor.categoryText.text);
        // Returning to Improvement restores Arms, the category left open there, not the first one.
        Editor.ChangeWindow();
        Assert.Equal(("Improvement", "Arms"), (Editor.windowText.text, Editor.categoryText.text));
        Assert.Equal((false, true), (Editor.appearanceWindow.activeSelf, Editor.improvementWindow.activeSelf));
        NoErrors();
    }

    [Fact]
    public void E3_ChooseImprovementShowsNameCostAndMarker()
    {
        SaveCreature();
        Load(SceneName.CreatureEditor);

        // Choosing a part shows its name and cost, and moves the selection marker onto its button.
        Editor.ChooseImprovement(Scenes.buttons["Wing"]);
        Assert.True(Editor.uiImprovementInfo.activeSelf);
        Assert.Equal(("Wing", "35"), (Editor.improvementName.text, Editor.improvementCost.text));
        Near(Scenes.buttons["Wing"].position, Editor.improvementChoiceEffect.position);
        // Unselecting hides the info and parks the marker at local (-10, -10) instead of hiding
        // it.
        Editor.UnselectImprovement();
        Assert.False(Editor.uiImprovementInfo.activeSelf);
        Near(new Vector3(-10, -10), Editor.improvementChoiceEffect.localPosition);
        NoErrors();
    }

    [Fact]
    public void E4_DraggedPartIsPlacedAsAMirroredPairAndPaid()
    {
        // The saved creature from SaveCreature with no parts still has one Normal leg pair, as
        // Names shows below.
        Open(10, null, "");
        Place("Running", 4.5f, -2.5f);
        Place("Swimming", 4.5f, 2);

        Assert.Equal(new[] { "Normal", "Normal", "Running", "Running", "Swimming", "Swimming" }, Names());
        Transform leg = Parts.GetChild(2), twin = Parts.GetChild(3);
        // A leg dropped on the centre line snaps 1.2 units from it: x 3.3 and 5.7 around 4.5, at
        // the drop height.
        Near(new Vector3(3.3f, -2.5f), leg.position);
        Near(new Vector3(5.7f, -2.5f), twin.position);
        // The twin's angle is 360 minus the main copy's angle, the z rotation mirrored.
        Assert.Equal((40.83, 319.17), (System.Math.Round(leg.eulerAngles.z, 2), System.Math.Round(twin.eulerAngles.z, 2)));
        Assert.True(twin.gameObject.activeSelf);
        // Running and Swimming together took 9 of the 10 points. The text reads 5, which is five
        // times the 1 point left.
        Assert.Equal(1, Progress.points);
        Assert.Equal("5", Editor.pointsAmountText.text);
        // Buying a part also grants its ability: Running becomes the only active ability and
        // Swimming the passive one.
        Assert.Equal("Running", Progress.abilities.Single().name);
        Assert.Equal("Swimming", Progress.passiveAbility.name);
        Assert.Equal("OdnozeBieganie", Editor.abilityImages[0].sprite.name);
        Assert.Equal("OdnozePlywanie", Editor.passiveAbilityImage.sprite.name);
        NoErrors();
    }

    [Fact]
    public void E5_ClawAttachesToAFreeHand()
    {
        // The saved hand has no hand flag, so it starts free.
        Open(10, null, "", Part("Normal", 1, -1), Part("Hand", 1, 1));
        // The drop at (2.8, 0.8) lies near the main hand, which stands at (3.5, 1).
        Place("Claw", 2.8f, 0.8f);

        Assert.Equal(new[] { "Normal", "Normal", "Hand", "Hand", "Claw", "Claw" }, Names());
        Hand hand = Parts.GetChild(2).GetComponentInChildren<Hand>(), twin = Parts.GetChild(3).GetComponentInChildren<Hand>();
        Assert.Same(Parts.GetChild(4), hand.child);
        Assert.Same(Parts.GetChild(5), twin.child);
        // The claw is moved onto the hand's parent point.
        Near(hand.parent.position, hand.child.position);
        // The claw pair cost 4 of the 10 points.
        Assert.Equal(6, Progress.points);
        Assert.Equal("Claw", Progress.abilities.Single().name);
        NoErrors();
    }

    [Fact]
    public void E6_PlacedPartIsMovedOrRemovedWithTheClawsItHolds()
    {
        Open(0, Abilities("Claw"), "", Part("Normal", 1, -1), Part("Hand", 1, 1, hand: true), Part("Claw", 1, 1));
        // The leg is grabbed at its main copy (3.5, -1) and snaps to 1.2 from the centre at the
        // new height. The points stay 0, so moving a part costs nothing.
        Move(3.5f, -1, 4.5f, -2);
        Near(new Vector3(3.3f, -2), Parts.GetChild(0).position);
        Near(new Vector3(5.7f, -2), Parts.GetChild(1).position);
        Assert.Equal(0, Progress.points);
        // the claw, paid for before, is moved with fewer points than it costs
        Move(3.5f, 1.2f, 3.5f, 1.2f);
        // The claw is still in place with all six children, so moving a paid part needs no points.
        Assert.Equal(6, Parts.childCount);
        Assert.Equal(0, Progress.points);

        // Dropping at x -5, on the left half, deletes the grabbed part together with the claw its
        // hand holds. Points rise from 0 to 4, and the text shows 20.
        Move(2.6f, 0.8f, -5, 0.8f);
        Assert.Equal(new[] { "Normal", "Normal" }, Names());
        Assert.Equal(4, Progress.points);
        Assert.Equal("20", Editor.pointsAmountText.text);
        NoErrors();
    }

    [Fact]
    public void E7_UpgradeWindowAndUpgrade()
    {
        Open(5, Abilities("Jumping"), "");
        // Index 0 selects the first active ability, Jumping.
        Editor.ShowUpgradeWindow(0);
        Assert.True(Editor.upgradeObject.activeSelf);
        Assert.Equal(("10", "Jump range"), (Editor.upgradeCostText.text, Editor.upgradeDescriptionText.text));

        // The upgrade text read 10, and points fall from 5 to 3: the shown cost is five times the
        // points taken. The window stays open showing the next level's cost, 20.
        Editor.UpgradeImprovement();
        Assert.Equal(1, Progress.abilities[0].level);
        Assert.Equal(3, Progress.points);
        Assert.Equal("Upgraded", Editor.communique.text);
        Assert.Equal(("20", "Targetting eatable things"), (Editor.upgradeCostText.text, Editor.upgradeDescriptionText.text));
        NoErrors();
    }

    [Fact]
    public void E8_PaletteColoursAndTemplatesRecolourTheCreature()
    {
        SaveCreature();
        Load(SceneName.CreatureEditor);
        // While the palette is open the editor component is disabled, so editor input is ignored.
        Scenes.palette.Show(0);
        PlayerLoop.Step();
        Assert.False(Editor.enabled);
        var hues = Scenes.palette.transform.GetChild(0);
        var blue = hues.GetChild(0).GetComponent<Image>();
        blue.color = new Color(0, 0, 1, 1);
        // The picked hue is copied into child 17 of the hue row.
        Scenes.palette.ChangeColor(blue);
        Assert.Equal(blue.color, hues.GetChild(17).GetComponent<Image>().color);

        // Tapping at world (1, 2) picks a colour and closes the palette. The editor is then
        // enabled again and colour 0 becomes (68, 68, 195).
        User.Tap(At(1, 2));
        var chosen = new Color32(68, 68, 195, 255);
        Assert.Equal((false, true), (Scenes.palette.gameObject.activeSelf, Editor.enabled));
        Assert.Equal(chosen, (Color32)Editor.colorContainers[0].color);
        // The chosen colour is written straight into the texture the creature is drawn with.
        Assert.Equal(chosen, Editor.playerTexture.GetPixels32()[0]);

        // A template whose red channel is 0 takes colour 1 everywhere.
        Editor.textures[1] = new Texture2D(512, 512);
        Editor.ChangeTexture(1);
        // Colour 1 is still the default black seen in E1.
        Assert.Equal(new Color32(0, 0, 0, 255), Editor.playerTexture.GetPixels32()[0]);
        NoErrors();
    }

    [Fact]
    public void E9_FinishNeedsLegsThenSavesTheCreatureAndOpensTheGame()
    {
        NewCreature();
        // A new creature has no legs, so Finish refuses with a message, writes no "0i" key and
        // stays in the editor.
        Editor.Finish();
        Assert.Equal("At least one pair of leg needed", Editor.communique.text);
        Assert.False(PlayerPrefs.HasKey("0i"));
        Assert.Equal(SceneName.CreatureEditor, Scene.current);

        var colour = new Color32(10, 20, 30, 255);
        Place("Running", 4.5f, -2.5f);
        Editor.ChangeTexture(1);
        Editor.ChooseColor(0, colour);
        // After a leg pair is bought and texture 1 and colour 0 are chosen, Finish saves
        // everything. Progress.Load then reads it back.
        Editor.Finish();
        Progress.Load();
        // The pair is stored as one record with copy true, not as two entries.
        Assert.Equal(("Running", true), (Progress.improvementInfos.Single().name, Progress.improvementInfos[0].copy));
        Assert.Equal(1, Progress.points);
        Assert.Equal("Running", Progress.abilities.Single().name);
        // The colour chosen for slot 0 is saved, and LoadOtherEditorChanges returns 1, the
        // template index picked.
        Assert.Equal(colour, Progress.LoadColors()[0]);
        Assert.Equal(1, Progress.LoadOtherEditorChanges());
        var png = new Texture2D(1, 1);
        // The texture file written on Finish already has the chosen colour in its first pixel.
        png.LoadImage(File.ReadAllBytes(Progress.TexturePath()));
        Assert.Equal(colour, png.GetPixels32()[0]);
        PlayerLoop.Step();
        // One step later the game scene is running with exactly one Initializer.
        Assert.Single(Object.FindObjectsOfType<Initializer>());
        NoErrors();
    }

    [Fact]
    public void EmptySlotEndsWithoutCreatingAnything_AndBuysAPartlessImprovement()
    {
        NewCreature();
        // CreateImprovement is called with no part chosen.
        Editor.CreateImprovement();
        // Only a press and a release, with nothing selected: nothing is created and no points are
        // spent.
        User.Drag(At(-4.5f, 0), At(-4.5f, 0));
        Assert.Equal(0, Parts.childCount);
        Assert.Equal(5, Progress.points);
        // an improvement with no part runs through the empty slot: bought, nothing created
        Place("Antidote", 4.5f, 0);
        Assert.Equal(0, Parts.childCount);
        // Antidote becomes the passive ability and costs 4 of the 5 points.
        Assert.Equal("Antidote", Progress.passiveAbility.name);
        Assert.Equal(1, Progress.points);
        NoErrors();
    }

    [Fact]
    public void PlacingIsRefusedWithoutPointsOrAFreeAbilitySlot()
    {
        // With four active abilities and a passive one, both ability lists are full.
        Open(4, Abilities("Jumping", "Digging", "Cobweb", "Sonar"), "Swimming");
        // Each refusal overwrites the shared communique text, so it is checked after every
        // attempt.
        Place("Running", 4.5f, 1.5f);
        Assert.Equal("Active abilities limit reached", Editor.communique.text);
        Place("Spider", 4.5f, 1.5f);
        // Spider is refused for points alone, because 4 is less than its cost.
        Assert.Equal("Not enough points", Editor.communique.text);
        Place("Antidote", 4.5f, 1.5f);
        Assert.Equal("Passive abilities limit reached", Editor.communique.text);

        // None of the refused drops changed the parts, points or abilities.
        Assert.Equal(new[] { "Normal", "Normal" }, Names());
        Assert.Equal(4, Progress.points);
        Assert.Equal(4, Progress.abilities.Length);
        Assert.Equal("Swimming", Progress.passiveAbility.name);
        NoErrors();
    }

    [Fact]
    public void PlacingDiscardsOverlapsDropsAboveTheBodyAndOnTheLeftHalf()
    {
        SaveCreature();
        Load(SceneName.CreatureEditor);
        // The default creature already has a Normal pair at y -1, so this drop overlaps it and is
        // thrown away.
        Place("Normal", 4.5f, -1);
        // A drop at y 3.5 lies above the body and is discarded.
        Place("Normal", 4.5f, 3.5f);
        Editor.ChooseImprovement(Scenes.buttons["Normal"]);
        Editor.CreateImprovement();
        // A part dragged from inside onto the left half at x -5 is discarded too, so only the
        // original pair remains.
        User.Drag(At(4.5f, 1), At(-5, 1), At(-5, 1));
        Assert.Equal(new[] { "Normal", "Normal" }, Names());

        // An eye on the centre line meets its own twin, which is hidden; the first eye stays.
        Place("Eye", 4.5f, 2);
        // The eye pair is indexes 2 and 3: the main eye stays visible and its overlapping twin is
        // hidden.
        Assert.Equal(new[] { true, false }, new[] { 2, 3 }.Select(i => Parts.GetChild(i).gameObject.activeSelf));
        NoErrors();
    }

    [Fact]
    public void ClawsAttachOnlyToAFreeHandAndMoveBetweenHands()
    {
        // The first Hand holds a claw. The second Hand, at x 1 and y 2.5, is free.
        Open(10, Abilities("Claw"), "", Part("Normal", 1, -1), Part("Hand", 1, 1, hand: true), Part("Claw", 1, 1),
            Part("Tail", 0.5f, 2), Part("Hand", 1, 2.5f));
        // These claw drops are all refused: one lies far from any hand, one lies on the occupied
        // hand and one lies on neither. The count stays at 10 children and the points at 10.
        Place("Claw", 4.5f, -2.5f);
        Place("Claw", 2.6f, 0.8f);
        Place("Claw", 4, 1.7f);
        Assert.Equal(10, Parts.childCount);
        Assert.Equal(10, Progress.points);

        // The claw is grabbed at (3.6, 1.5) and dropped near the free hand's main copy at (3.5,
        // 2.5). The claw pair is re-added after the hands at indexes 8 and 9.
        Move(3.6f, 1.5f, 2.8f, 2.3f);
        Assert.Equal(new[] { "Normal", "Normal", "Hand", "Hand", "Tail", "Tail", "Hand", "Hand", "Claw", "Claw" }, Names());
        // The hand the claw left now holds nothing.
        Assert.Null(Parts.GetChild(2).GetComponentInChildren<Hand>().child);
        Assert.Same(Parts.GetChild(8), Parts.GetChild(6).GetComponentInChildren<Hand>().child);
        Assert.Same(Parts.GetChild(9), Parts.GetChild(7).GetComponentInChildren<Hand>().child);
        Assert.Equal(10, Progress.points);
        NoErrors();
    }

    [Fact]
    public void PointsCostsAndRefunds()
    {
        // Running is already owned at level 0, and Claw is at level 4.
        Open(4, new[] { new Progress.Ability("Running", 0), new Progress.Ability("Claw", 4) }, "",
            Part("Normal", 1, -1), Part("Running", 1, -2.5f), Part("Hand", 1, 1, hand: true), Part("Claw", 1, 1));
        Editor.ChooseImprovement(Scenes.buttons["Running"]);
        // An ability the creature already owns costs 0 to place again.
        Assert.Equal("0", Editor.improvementCost.text);
        Place("Running", 4.5f, 2.5f);
        // A second Running pair adds two children but no new ability, and spends no points.
        Assert.Equal(10, Parts.childCount);
        Assert.Equal(2, Progress.abilities.Length);
        Assert.Equal(4, Progress.points);

        // Removing the new Running pair and the original Normal pair gives back no points.
        Move(3.3f, 2.5f, -5, 2.5f);
        Move(3.5f, -1, -5, -1);
        Assert.Equal(4, Progress.points);
        // Removing the claw raises the points from 4 to 8.
        Move(3.6f, 1.5f, -5, 1.5f);
        Assert.Equal(new[] { "Running", "Running", "Hand", "Hand" }, Names());
        Assert.Equal(8, Progress.points);

        Editor.ShowUpgradeWindow(1);
        // Claw's upgrade at level 4 shows 10, which is 2 points: 8 minus 2 gives 6.
        Assert.Equal("10", Editor.upgradeCostText.text);
        Editor.UpgradeImprovement();
        Assert.Equal((5, 6), (Progress.abilities[1].level, Progress.points));
        // Level 5 is the top level, so the window closes after this upgrade. Asking again only
        // shows the maxed-out message.
        Assert.False(Editor.upgradeObject.activeSelf);
        Editor.ShowUpgradeWindow(1);
        Assert.Equal("Ability maxed out", Editor.communique.text);
        Assert.False(Editor.upgradeObject.activeSelf);
        Editor.ShowUpgradeWindow(0);
        // Running from level 0 costs 2 points and then 4: 6, then 4, then 0. The third upgrade is
        // refused for lack of points and leaves level 2.
        Editor.UpgradeImprovement();
        Editor.UpgradeImprovement();
        Editor.UpgradeImprovement();
        Assert.Equal("Not enough points", Editor.communique.text);
        Assert.Equal((2, 0), (Progress.abilities[0].level, Progress.points));
        NoErrors();
    }

    [Fact]
    public void SetImprovementsNeedsLegsPutsThemFirstByHeightAndFlagsHoldingHands()
    {
        // None of these parts is a leg.
        Open(10, Abilities("Claw"), "", Part("Hand", 1, 1, hand: true), Part("Claw", 1, 1), Part("Tail", 0.5f, 2), Part("Eye", 0, 0, copy: false));
        var saved = Progress.improvementInfos;
        PlayerPrefs.DeleteKey("0i");
        // Without a leg pair SetImprovements returns false and keeps the earlier improvementInfos
        // array. No "0i" key is written.
        Assert.False(Progress.SetImprovements(Parts));
        Assert.Same(saved, Progress.improvementInfos);
        Assert.False(PlayerPrefs.HasKey("0i"));

        Place("Normal", 4.5f, -1);
        Place("Running", 4.5f, -2.5f);
        // Legs are saved first, lowest first: Running at y -2.5 comes before Normal at y -1. The
        // other parts follow in container order.
        Assert.True(Progress.SetImprovements(Parts));
        Progress.LoadImprovements();
        var infos = Progress.improvementInfos;
        Assert.Equal(new[] { "Running", "Normal", "Hand", "Claw", "Tail", "Eye" }, infos.Select(i => i.name));
        Assert.Equal(new[] { -2.5f, -1, 1, 1, 2, 0 }, infos.Select(i => (float)System.Math.Round(i.posY, 3)));
        // Dropped legs are saved 1.2 from the centre line. The eye keeps x 0 and copy false.
        Assert.Equal(new[] { 1.2f, 1.2f, 1, 1, 0.5f, 0 }, infos.Select(i => (float)System.Math.Round(i.posX, 3)));
        // Only the Hand that holds a claw gets the hand flag.
        Assert.Equal(new[] { false, false, true, false, false, false }, infos.Select(i => i.hand));
        Assert.Equal(new[] { true, true, true, true, true, false }, infos.Select(i => i.copy));

        // a part whose main copy is off is left out
        Parts.Cast<Transform>().First(t => t.name == "Eye").gameObject.SetActive(false);
        Assert.True(Progress.SetImprovements(Parts));
        Progress.LoadImprovements();
        Assert.Equal(new[] { "Running", "Normal", "Hand", "Claw", "Tail" }, Progress.improvementInfos.Select(i => i.name));
        NoErrors();
    }

    /// <summary>
    /// Builds two objects named name under container: the first at -x and the second at +x, each
    /// with a tagged child kept at its parent's origin. Returns the first one.
    /// </summary>
    private static Transform Pair(Transform container, string name, string tag, Vector3 position)
    {
        var pair = new Transform[2];
        for (int i = 0; i < 2; i++)
        {
            pair[i] = new GameObject(name).transform;
            pair[i].SetParent(container);
            // Only x is mirrored; y and z are the same for both copies.
            pair[i].localPosition = new Vector3(i == 0 ? -position.x : position.x, position.y, position.z);
            new GameObject(name) { tag = tag }.transform.SetParent(pair[i], false);
        }
        return pair[0];
    }

    [Fact]
    public void SavesACreatureToPlayerPrefsAndLoadsItBack()
    {
        // Saving under creature id 2 keeps the data apart from creature 0, which the other tests
        // use.
        Progress.id = 2;
        var skeleton = Enumerable.Range(0, 9).Select(i => new GameObject("Bone" + i).transform).ToArray();
        skeleton[3].localScale = new Vector3(1.3f, 1, 1.3f);
        // Body shape comes from the nine bone transforms. Bone 3's scale is read back as
        // bodyShape[3].
        Progress.SetBodyShape(skeleton);
        Progress.SetFoodType(1);
        Progress.abilities = new[] { new Progress.Ability("Running", 2), new Progress.Ability("Claw", 1) };
        Progress.passiveAbility = new Progress.Ability("Swimming", 1);
        Progress.SaveAbilities();
        var container = new GameObject("Improvements").transform;
        var hand = Pair(container, "Hand", "Untagged", new Vector3(0.5f, 1, 0));
        // A Hand component with a child on the first copy makes the saved record's hand flag true.
        hand.GetChild(0).gameObject.AddComponent<Hand>().child = hand;
        // The hidden second copy makes the hand record's copy flag false.
        container.GetChild(1).gameObject.SetActive(false);
        // The Normal pair is tagged Leg. It is saved before the Hand although it was added after
        // it, and its 30 degree rotation is kept.
        Pair(container, "Normal", "Leg", new Vector3(0.3f, -1, 0.2f)).localRotation = Quaternion.Euler(0, 0, 30);
        PlayerPrefs.SetFloat("2iz1", 9);
        Assert.True(Progress.SetImprovements(container));
        var colours = new Color32[] { new Color32(12, 200, 7, 255), Color.black };
        Progress.SaveColors(colours);
        Progress.points = 3;
        // SetPoints adds to the current points: 3 plus 2 gives the 5 loaded below.
        Progress.SetPoints(2);
        Progress.mission = 7;
        Progress.SaveMission();

        // Every in-memory field is cleared so the assertions can only pass if Load restores them
        // from PlayerPrefs.
        Progress.bodyShape = new float[9];
        Progress.abilities = new Progress.Ability[0];
        Progress.passiveAbility = new Progress.Ability("", 0);
        Progress.improvementInfos = new Progress.ImprovementInfo[0];
        Progress.points = Progress.mission = Progress.foodType = 0;
        Progress.Load();

        Assert.Equal(1.3f, Progress.bodyShape[3]);
        Assert.Equal(1, Progress.foodType);
        Assert.Equal(new[] { "Running:2", "Claw:1" }, Progress.abilities.Select(a => a.name + ":" + a.level));
        Assert.Equal(("Swimming", 1), (Progress.passiveAbility.name, Progress.passiveAbility.level));
        Assert.Equal(new[] { "Normal", "Hand" }, Progress.improvementInfos.Select(i => i.name));
        var leg = Progress.improvementInfos[0];
        // The first copy stands at local x -0.3, and the record keeps 0.3.
        Assert.Equal((0.3f, -1f, 0.2f, true, false), (leg.posX, leg.posY, leg.posZ, leg.copy, leg.hand));
        Assert.Equal(30, leg.rotZ, 3);
        var arm = Progress.improvementInfos[1];
        Assert.Equal((0f, false, true), (arm.posZ, arm.copy, arm.hand));
        Assert.Equal(colours, Progress.LoadColors());
        Assert.Equal((5, 7), (Progress.points, Progress.mission));
    }
}
