// The start: Unity's part, for this project. Sets the project up on a data folder (the first
// argument, else one under the user's local application data), loads the first scene and plays
// one short session as a user would, printing what each scene shows.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        // A data folder given on the command line overrides the default under local application
        // data.
        string folder = args.Length > 0 ? args[0]
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CreatureGame");
        Console.WriteLine("Data folder: " + folder);
        // Setup must come first, because it installs Scenes.Build as the scene builder and creates
        // the prefabs that scene builders read.
        Scenes.Setup(folder);
        PlayerLoop.LoadScene((int)SceneName.Menu);
        // These must run in this order. Each one reads the fields that Scenes keeps for the scene
        // it expects to be current after the previous step.
        Menu();
        BodyShapeEditor();
        CreatureEditor();
        Game();
        // The exit code is 0 only when the player loop recorded no errors.
        return PlayerLoop.errors.Count == 0 ? 0 : 1;
    }

    private static void Show(string text) => Console.WriteLine("  " + text);

    private static void Menu()
    {
        Console.WriteLine("Menu");
        PlayerLoop.Step();
        var creatures = UnityEngine.Object.FindObjectsOfType<Enemy>();
        // No Enemy objects in the menu scene means there is no saved creature to show.
        if (creatures.Length == 0)
        {
            Show("no saved creature: a new game begins by itself with " + Progress.points * 5 + " points");
        }
        else
        {
            // Start positions are taken before the one-second wait, so each line shows where that
            // creature moved.
            var start = creatures.Select(c => (Vector2)c.GetPosition()).ToArray();
            User.Wait(1);
            for (int i = 0; i < creatures.Length; i++)
                Show("saved creature " + creatures[i].model.GetComponentInChildren<BoxCollider>().name + " wanders from " + start[i] +
                     " to " + (Vector2)creatures[i].GetPosition());
            Show("the egg is tapped: a new game in slot " + Progress.id);
            // The egg's world position is turned into a screen point, and a tap is sent there as a
            // user would.
            User.Tap(User.ScreenPoint(Scenes.egg.transform.position));
        }
        Show("the egg plays \"" + Scenes.menu.eggAnimation.playing + "\"");
        // The wait of 2.1 seconds is just longer than the egg's two-second "birth" clip.
        User.Wait(2.1f);
    }

    private static void BodyShapeEditor()
    {
        Console.WriteLine("Body shape editor");
        PlayerLoop.Step();
        var sliders = Scenes.bodyShape.slidersParent.GetComponentsInChildren<MySlider>();
        Show(sliders.Length + " sliders, one for each bone");
        var slider = sliders[0];
        // BeginDrag comes first, then the mouse is moved two world units to the right of the
        // slider, and only then does Drag read the new mouse position.
        slider.BeginDrag();
        Input.mousePosition = User.ScreenPoint(slider.transform.position + new Vector3(2, 0));
        slider.Drag();
        Show("slider 1 dragged to " + slider.value + ": bone 1 is " + Scenes.bodyShape.skeleton[0].localScale.x + " wide");
        // "Meat" is found among the siblings of FoodSelection, under the same canvas.
        Scenes.bodyShape.ChangeFoodType(Scenes.bodyShape.selectionOfFoodType.parent.Find("Meat"));
        Show("food type Meat chosen; Apply");
        Scenes.bodyShape.ApplyChanges();
        PlayerLoop.Step();
    }

    private static void CreatureEditor()
    {
        Console.WriteLine("Creature editor");
        PlayerLoop.Step();
        var editor = Scenes.editor;
        Show(editor.windowText.text + " window, category " + editor.categoryText.text + ", points " + editor.pointsAmountText.text);
        editor.ChooseImprovement(Scenes.buttons["Normal"]);
        Show("chosen: " + editor.improvementName.text + ", cost " + editor.improvementCost.text);
        editor.CreateImprovement();
        // The drop point is 0.5 to the right of and 1.5 below the body's centre.
        var onBody = User.ScreenPoint(editor.body.position + new Vector3(0.5f, -1.5f));
        User.Drag(User.ScreenPoint(Vector3.zero), onBody, onBody, onBody);
        // Placing a pair of legs adds two children to the container, so the child count is halved
        // to count pairs.
        Show("a pair of legs dragged onto the body: " + editor.improvementContainer.childCount / 2 + " pair placed");
        editor.Finish();
        Show("Finish: " + Progress.improvementInfos.Length + " part saved, points " + Progress.points * 5);
        PlayerLoop.Step();
    }

    private static void Game()
    {
        Console.WriteLine("Game");
        PlayerLoop.Step();
        var player = Scenes.player;
        // MapCreator.landId indexes the lands that Prefabs built.
        Show(Scenes.initializer.stageInfoText.text + ", land " + Prefabs.lands[MapCreator.landId].Name + ", map " + Map.width + " x " + Map.height);
        User.Wait(1);
        Report(player);
        Show("the touch pad is held for two seconds");
        // The touch slides from (400, 300) to (480, 380) and is held for two seconds.
        User.Touch(new Vector2(400, 300), new Vector2(480, 380), 2);
        Report(player);
        Show("interstitial ads shown: " + GoogleMobileAds.Api.InterstitialAd.shown + "; errors: " + PlayerLoop.errors.Count);
    }

    /// <summary>
    /// The enemy count is the sum of both lists, meat eaters and plant eaters.
    /// </summary>
    private static void Report(Player player) =>
        Show("player at " + (Vector2)player.GetPosition() + ", health " + player.health + ", DNA " + Library.controller.DNA +
             ", enemies " + CreatureController.meatEaters.Concat(CreatureController.plantEaters).Count());
}
