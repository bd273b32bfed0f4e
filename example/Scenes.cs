// Unity's part, for this project: the project settings and, for each scene's build index, the
// objects that the scene's scripts read, with the inspector values they need. No Unity scene files
// exist; these builders stand for them. The last built scene's main objects are kept in public
// fields for the session and the tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Script.CreatureEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Prefabs;

public static class Scenes
{
    /// <summary>The stage maps, copied from src/Maps beside the program.</summary>
    public static readonly string mapsFolder = Path.Combine(AppContext.BaseDirectory, "Maps");

    /// <summary>
    /// Each scene builder overwrites the fields it fills. They always point at the objects of the
    /// scene built last.
    /// </summary>
    public static Camera camera;
    public static MainMenu menu;
    public static GameObject egg;
    public static BodyShapeController bodyShape;
    public static EditorController editor;
    public static ColorPalette palette;
    public static Dictionary<string, Transform> buttons;
    public static Initializer initializer;
    public static Controller controller;
    public static Player player;
    public static TouchScreen touchScreen;

    /// <summary>The project settings: screen, data folder, the 2D layer matrix; then the builders.</summary>
    public static void Setup(string dataFolder)
    {
        // The loop is reset before any setting, so a second Setup starts from a clean state.
        PlayerLoop.Reset();
        Screen.width = 1920;
        Screen.height = 1080;
        Application.persistentDataPath = dataFolder;
        // Physics queries then skip trigger colliders.
        Physics2D.queriesHitTriggers = false;
        // All 32 × 32 = 1,024 layer pairs are first set to ignore each other. Only the pairs
        // re-enabled below can collide.
        for (int a = 0; a < 32; a++)
            for (int b = 0; b < 32; b++)
                Physics2D.IgnoreLayerCollision(a, b);
        // Mouths and sensors meet the food of their kind (a plant eater's sensor also sees carrion
        // that may hunt it), the enemy area creatures and meat, attacks creatures. A swimmer's or
        // jumper's carrion lies on the duck layer, which meets all that meat meets.
        Physics2D.IgnoreLayerCollision(Layer.GameObject.plant, Layer.GameObject.plantMouth, false);
        Physics2D.IgnoreLayerCollision(Layer.GameObject.plant, plantSensorLayer, false);
        // Two food layers times five layers gives ten pairs re-enabled here.
        foreach (var food in new[] { Layer.GameObject.meat, Layer.GameObject.duck })
            foreach (var layer in new[] { Layer.GameObject.meatMouth, meatSensorLayer, plantSensorLayer, areaLayer, attackLayer })
                Physics2D.IgnoreLayerCollision(food, layer, false);
        // From here on, loading a scene calls Build with that scene's build index.
        PlayerLoop.sceneBuilder = Build;
        // After the first Setup, this call returns at once, because the prefab root survives scene
        // loads.
        Prefabs.Build();
    }

    public static void Build(int index)
    {
        // A build index not listed here builds nothing.
        switch ((SceneName)index)
        {
            case SceneName.Menu: Menu(); break;
            case SceneName.BodyShapeEditor: BodyShapeEditor(); break;
            case SceneName.CreatureEditor: CreatureEditor(); break;
            case SceneName.Game: Game(); break;
        }
    }

    /// <summary>What every scene holds: its Music and General (each keeps only the first), camera, event system.</summary>
    private static void Common(float cameraSize)
    {
        // Music, General, the camera and the event system are created with no parent, at the scene
        // root.
        var music = Obj("Music", null).AddComponent<Music>();
        music.audioSource = music.gameObject.AddComponent<AudioSource>();
        music.clips = Prefabs.music;
        var general = Obj("General", null).AddComponent<General>();
        (general.cobweb, general.meat, general.round, general.sonarController, general.clawColliderObject) =
            (cobweb, meat, round, sonarController, clawCollider);
        (general.camouflageMaterial, general.poisonEffect, general.healthBar) = (new Material("Kamuflaz"), poisonEffect, healthBar);
        (general.mouth, general.legs, general.hands, general.bodyParts) = (mouths, legs, hands, bodyParts);
        // The "MainCamera" tag is what Camera.main looks for. The orthographic size is set per
        // scene: 8 for the menu, 5 for both editors, 12 for the game.
        camera = Obj("Main Camera", null, new Vector3(0, 0, -10), tag: "MainCamera").AddComponent<Camera>();
        camera.orthographicSize = cameraSize;
        Obj("EventSystem", null).AddComponent<EventSystem>();
    }

    /// <summary>
    /// The canvas matches the 1920 × 1080 screen set in Setup.
    /// </summary>
    private static Transform Canvas() => Ui("Canvas", null, width: 1920, height: 1080).transform;

    /// <summary>
    /// The active state is set before the component is added. A widget created inactive does not
    /// wake its component until the object is switched on.
    /// </summary>
    private static T Widget<T>(string name, Transform parent, Vector2 position = default, bool active = true) where T : Component
    {
        var go = Ui(name, parent, position);
        go.SetActive(active);
        return go.AddComponent<T>();
    }

    public static void Menu()
    {
        Common(8);
        var canvas = Canvas();
        var windows = new[] { "Main", "Game", "Options", "Credits", "Thanks", "Loading" }
            .ToDictionary(n => n, n => Widget<Image>(n, canvas, active: n == "Main").gameObject);
        egg = Obj("Jajo", null, new Vector3(0, -5));
        // The egg gets a 3D box of the same size as its renderer's bounds.
        egg.AddComponent<BoxCollider>().size = new Vector3(2.5f, 3, 2);
        Draw<Renderer>(egg, part, new Vector3(2.5f, 3, 2));
        // Static walls just outside the view, on layer 0, which Enemy turns away from.
        var walls = Obj("Walls", null);
        // With orthographic size 8, the view reaches y = ±8 and x = ±8·1920/1080 ≈ ±14.2. The
        // walls' inner edges lie at y = ±8 and x = ±14.2, so the walls start exactly at the view's
        // edge. All four colliders sit on the one Walls object.
        foreach (var (offset, size) in new[] { (new Vector2(0, 9), new Vector2(32, 2)), (new Vector2(0, -9), new Vector2(32, 2)),
            (new Vector2(15.2f, 0), new Vector2(2, 16)), (new Vector2(-15.2f, 0), new Vector2(2, 16)) })
        {
            var wall = walls.AddComponent<BoxCollider2D>();
            (wall.offset, wall.size) = (offset, size);
        }
        menu = Obj("MainMenu", null).AddComponent<MainMenu>();
        // The list starts empty, never null.
        menu.activity = new List<GameObject>();
        menu.colorSelect = Color.red;
        menu.canvas = canvas;
        menu.controllerAnimation = Anim(Obj("MenuController", null), ("start", 1));
        menu.eggAnimation = Anim(egg, ("birth", 2));
        (menu.creatureCollider, menu.emptyCreature, menu.plug) = (creatureCollider, emptyCreature, plug);
        // The scrollbar and the credit text both live in the Credits window.
        menu.scrollbar = Widget<Scrollbar>("Scrollbar", windows["Credits"].transform, new Vector2(900, 0));
        menu.creditText = Widget<Text>("CreditText", windows["Credits"].transform, new Vector2(0, 450)).transform;
        (menu.windowMain, menu.windowGame, menu.windowLoading) = (windows["Main"], windows["Game"], windows["Loading"]);
    }

    public static void BodyShapeEditor()
    {
        Common(5);
        bodyShape = Obj("BodyShapeController", null).AddComponent<BodyShapeController>();
        var body = Obj("Body", null, new Vector3(-3, 0)).transform;
        // Bone i sits at y = 4 − 0.8·i, so the nine bones run from 3.2 down to −3.2.
        bodyShape.skeleton = Enumerable.Range(1, 9).Select(i =>
        {
            var bone = Obj("Bone" + i, body, new Vector3(0, 4 - i * 0.8f));
            Draw<Renderer>(bone, Prefabs.body, new Vector3(1.5f, 0.8f, 1));
            return bone.transform;
        }).ToArray();
        bodyShape.beginningTexture = White();
        var canvas = Canvas();
        // The sliders and buttons lie in world units, as the sliders read the mouse's world point.
        bodyShape.slidersParent = Ui("Sliders", canvas, new Vector2(4, 0)).transform;
        bodyShape.sliderPrefab = slider;
        // FoodSelection, Plant and Meat are siblings under the canvas. Program reaches Meat
        // through selectionOfFoodType.parent.
        bodyShape.selectionOfFoodType = Ui("FoodSelection", canvas, new Vector2(-7, 4), 1, 1).transform;
        Ui("Plant", canvas, new Vector2(-7, 2), 1, 1);
        Ui("Meat", canvas, new Vector2(-7, 0), 1, 1);
    }

    public static void CreatureEditor()
    {
        Common(5);
        var body = Obj("Body", null, new Vector3(4.5f, 0));
        // The collider has the same size as the renderer's bounds set below.
        body.AddComponent<BoxCollider>().size = new Vector3(2.4f, 6, 2);
        var skeleton = Obj("Skeleton", body.transform).transform;
        Obj("Spine", skeleton);
        // Bone i sits at y = 3 − 0.6·i, from 2.4 down to −1.8. The head follows at −2.6.
        for (int i = 1; i <= 8; i++) Obj("Bone" + i, skeleton, new Vector3(0, 3 - i * 0.6f));
        Obj("MouthPoint", Obj("Head", skeleton, new Vector3(0, -2.6f)).transform);
        var canvas = Canvas();
        editor = Obj("EditorController", null).AddComponent<EditorController>();
        editor.body = body.transform;
        editor.renderer = Draw<Renderer>(body, new Material("Cialo"), new Vector3(2.4f, 6, 2));
        editor.bodyBounds = new Vector2(-3, 3);
        editor.improvementContainer = Obj("Improvements", null).transform;
        editor.categoryText = Widget<Text>("Category", canvas, new Vector2(-600, 480));
        editor.windowText = Widget<Text>("Window", canvas, new Vector2(-600, 420));
        editor.abilityImages = Enumerable.Range(0, 4).Select(i => Widget<Image>("Ability" + i, canvas, new Vector2(-900 + 120 * i, -480))).ToArray();
        editor.passiveAbilityImage = Widget<Image>("Passive", canvas, new Vector2(-420, -480));
        editor.improvementWindow = Ui("ImprovementWindow", canvas);
        editor.improvementParent = Ui("Categories", editor.improvementWindow.transform).transform;
        buttons = new Dictionary<string, Transform>();
        // Every button name below must be a key of this dictionary, or the lookup at its sprite
        // throws KeyNotFoundException.
        var info = EditorImprovement.Get();
        // Legs lists the six leg prefabs by name. The other categories name their parts directly.
        foreach (var (category, names) in new[]
        {
            ("Legs", legs.Select(l => l.name)), ("Arms", new[] { "Hand", "Tail", "Claw", "Shooting" }),
            ("Eyes", new[] { "Eye", "Fly Eye", "Snake Eye", "Spider Eye" }), ("Other", new[] { "Cobweb", "Wing", "Sonar", "Antidote", "Camouflage" })
        })
        {
            var parent = Ui(category, editor.improvementParent);
            // Every category starts hidden.
            parent.SetActive(false);
            foreach (var name in names)
            {
                // x = −850 + 130 · (buttons.Count % 6). The count runs across all categories, so
                // it wraps every six buttons. Legs fill counts 0 to 5, so Arms' first button is
                // count 6 and starts again at −850.
                var button = Widget<Image>(name, parent.transform, new Vector2(-850 + 130 * (buttons.Count % 6), -300));
                // An entry without a sprite name gets no sprite rather than a failed lookup.
                button.sprite = info[name].spriteName == null ? null : Icon(info[name].spriteName);
                buttons[name] = button.transform;
            }
        }
        editor.appearanceWindow = Ui("AppearanceWindow", canvas);
        editor.appearanceParent = Ui("Categories", editor.appearanceWindow.transform).transform;
        var colors = Ui("Colors", editor.appearanceParent);
        Ui("Textures", editor.appearanceParent).SetActive(false);
        // The Colors category is switched off only after its parent reference is taken, and the
        // color containers are still added inside it.
        colors.SetActive(false);
        editor.colorContainers = new[] { Widget<Image>("Color0", colors.transform), Widget<Image>("Color1", colors.transform) };
        editor.improvementChoiceEffect = Ui("ChoiceEffect", canvas).transform;
        editor.improvementIcons = icons;
        editor.uiImprovementInfo = Ui("ImprovementInfo", canvas);
        editor.improvementName = Widget<Text>("Name", editor.uiImprovementInfo.transform);
        editor.improvementCost = Widget<Text>("Cost", editor.uiImprovementInfo.transform);
        editor.upgradeObject = Ui("Upgrade", canvas);
        editor.upgradeCostText = Widget<Text>("Cost", editor.upgradeObject.transform);
        editor.upgradeDescriptionText = Widget<Text>("Description", editor.upgradeObject.transform);
        editor.upgradeObject.SetActive(false);
        editor.pointsAmountText = Widget<Text>("Points", canvas, new Vector2(800, 480));
        editor.communique = Widget<Text>("Communique", canvas);
        editor.communiqueGroup = editor.communique.gameObject.AddComponent<CanvasGroup>();
        editor.textures = new[] { White(), White() };
        var paletteObject = Ui("ColorPalette", canvas);
        var hues = Ui("Hues", paletteObject.transform).transform;
        // That makes eighteen hue widgets, Hue0 to Hue17.
        for (int i = 0; i < 18; i++) Widget<Image>("Hue" + i, hues);
        Widget<Image>("Stamp", Ui("Palette", paletteObject.transform).transform);
        palette = paletteObject.AddComponent<ColorPalette>();
        palette.editorController = editor;
        // The palette is built complete and then hidden.
        paletteObject.SetActive(false);
    }

    public static void Game()
    {
        Common(12);
        var canvas = Canvas();
        // Widget creates the bar under the canvas, and canvas.Find gets back the same object by
        // name. This holds because the three bar names are distinct.
        UI.Bar Bar(string name, Vector2 position) =>
            new UI.Bar { image = Widget<Image>(name, canvas, position), rectTransform = (RectTransform)canvas.Find(name) };
        var ui = Obj("UI", null).AddComponent<UI>();
        (ui.healthBar, ui.staminaBar, ui.dnaBar) = (Bar("HealthBar", new Vector2(-700, 500)), Bar("StaminaBar", new Vector2(-700, 450)), Bar("DnaBar", new Vector2(0, 500)));
        var pad = Ui("Pad", canvas, width: 240, height: 240);
        Ui("PadBackground", pad.transform);
        var buttonsParent = Ui("AbilityButtons", canvas, new Vector2(750, -350)).transform;
        for (int i = 0; i < 4; i++) Widget<Image>("Ability" + i, buttonsParent, new Vector2(0, 130 * i));
        touchScreen = Obj("TouchScreen", null).AddComponent<TouchScreen>();
        (touchScreen.pad, touchScreen.buttonsParent) = (Ui("PadKnob", pad.transform).transform, buttonsParent);
        // The pad is switched off only after its background and knob have been added.
        pad.SetActive(false);
        // These sprites are named by each ability's name, not its sprite name, and one is made for
        // every entry that IsAbility accepts.
        touchScreen.sprites = EditorImprovement.Get().Values.Where(i => i.IsAbility()).Select(i => new Sprite { name = i.name }).ToArray();
        Obj("TouchPoint", null).AddComponent<TouchPoint>();
        Obj("Keyboard", null).AddComponent<Keyboard>();
        controller = Obj("Controller", null).AddComponent<Controller>();
        controller.enemySound = enemySound;
        controller.menu = Ui("PauseMenu", canvas);
        controller.menu.SetActive(false);
        controller.gameOver = Ui("GameOver", canvas);
        Widget<Text>("Message", controller.gameOver.transform);
        controller.gameOver.SetActive(false);
        var mapCreator = Obj("MapCreator", null).AddComponent<MapCreator>();
        mapCreator.lands = lands;
        mapCreator.map = Obj("Map", null).transform;
        mapCreator.mapMaterial = new Material("Mapa");
        var bounds = Obj("Bounds", null);
        mapCreator.bound = new MapCreator.Bound
        {
            bottom = bounds.AddComponent<CapsuleCollider2D>(), top = bounds.AddComponent<CapsuleCollider2D>(),
            right = bounds.AddComponent<CapsuleCollider2D>(), left = bounds.AddComponent<CapsuleCollider2D>()
        };
        // Passing an area of 24 puts the player's physics on areaLayer, with a trigger circle of
        // that radius. The player has no sensor.
        player = Creature<Player>("Player", null, true, false, 24);
        player.audioSource = player.gameObject.AddComponent<AudioSource>();
        player.cameraController = camera.gameObject.AddComponent<CameraController>();
        player.cameraController.transform = camera.transform;
        player.creatureController = player.transform.gameObject.AddComponent<CreatureController>();
        // The enemy area centre is a child of the player's physics object, so it follows the
        // player.
        player.creatureController.transform = Obj("EnemyAreaCentre", player.transform).transform;
        initializer = Obj("Initializer", null).AddComponent<Initializer>();
        (initializer.controller, initializer.mapCreator, initializer.player, initializer.ui) = (controller, mapCreator, player, ui);
        (initializer.meatEnemies, initializer.plantEnemies, initializer.canvas) = (meatEnemies, plantEnemies, canvas);
        // The stage files are numbered with two digits, from Stage01.txt up to
        // Engine.amountOfLevels. A missing file makes ReadAllText throw while the scene is being
        // built.
        initializer.textMaps = Enumerable.Range(1, Engine.amountOfLevels)
            .Select(i => new TextAsset(File.ReadAllText(Path.Combine(mapsFolder, $"Stage{i:00}.txt")))).ToArray();
        var stage = Ui("StageInfo", canvas, new Vector2(0, 300), 800, 100);
        // The stage info runs a three-second "show" clip.
        initializer.stageInfoAnimation = Anim(stage, ("show", 3));
        initializer.stageInfoText = Widget<Text>("Text", stage.transform);
    }
}
