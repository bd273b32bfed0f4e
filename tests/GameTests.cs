/*
 * Runs the game scene through the Session harness. Play saves a creature and loads the Game scene,
 * and Spawn adds enemies at chosen places. The tests step the PlayerLoop or wait simulated
 * seconds, then assert on creatures, food, Map cells, the game-over message, PlayerPrefs and
 * Time.timeScale. A few tests build AnimationController, EditorInfo and Map data directly, without
 * a scene. WithoutEnemies clears the field for rules that need many seconds of waiting.
 */
using System.Linq;
using GoogleMobileAds.Api;
using Script.Library.Ability;
using UnityEngine;
using Xunit;

public class GameTests : Session
{
    /// <summary>
    /// Passes no parts, so the creature is saved with the default set used across these tests.
    /// </summary>
    private static Player Play(int foodType = 0, Progress.Ability[] abilities = null, string passive = "")
    {
        SaveCreature(foodType, abilities, passive);
        Load(SceneName.Game);
        return Scenes.player;
    }

    /// <summary>
    /// A new array on each access, so no test can change another's abilities.
    /// </summary>
    private static Progress.Ability[] Running => new[] { new Progress.Ability("Running", 0) };

    /// <summary>Puts the creature where its mouth lies on the point.</summary>
    private static void MouthTo(Creature creature, Vector3 point) =>
        creature.SetPosition(point + creature.GetPosition() - creature.body.transform.GetChild(0).position);

    /// <summary>
    /// Drops a meat prefab at a world point, for example on the player's mouth so it is eaten the
    /// next step.
    /// </summary>
    private static Meat MeatAt(Vector3 point) => Object.Instantiate(Prefabs.meat, point, Quaternion.identity).GetComponent<Meat>();

    /// <summary>An enemy made and counted as CreatureController.CreateEnemy does, at a chosen place.</summary>
    private static Enemy Spawn(GameObject prefab, Vector3 position)
    {
        var enemy = Object.Instantiate(prefab).GetComponent<Enemy>();
        // The enemy is placed first and then added to its controller list and the enemy count, so
        // the counts match what CreateEnemy does.
        enemy.Begin(position);
        Scenes.player.creatureController.GetCreatureList(enemy).Add(enemy);
        Scenes.player.creatureController.amountOfEnemies++;
        // One step lets the new enemy run a frame before the test reads its direction or target.
        PlayerLoop.Step();
        return enemy;
    }

    /// <summary>Stops the spawning and removes the enemies, for rules that take many seconds.</summary>
    private static void WithoutEnemies()
    {
        Object.Destroy(Scenes.player.creatureController);
        foreach (var enemy in Object.FindObjectsOfType<Enemy>()) Object.Destroy(enemy.gameObject);
        // Unity destroys objects at the end of the frame, so one step is needed before the
        // controller and enemies are gone.
        PlayerLoop.Step();
    }

    /// <summary>
    /// Returns null while the game-over panel is hidden, so tests can assert that no message is
    /// shown.
    /// </summary>
    private static string Message() => Scenes.controller.gameOver.activeSelf ? Scenes.controller.gameOver.GetComponentInChildren<UnityEngine.UI.Text>().text : null;

    private class Trigger : IAnimationTrigger
    {
        /// <summary>
        /// The transform the controller scales. Its length is fixed at 10.
        /// </summary>
        public Transform transform = new GameObject("Animated").transform;
        public Transform GetAnimatedTransform() => transform;
        public int GetAnimationLength() => 10;
    }

    [Fact]
    public void G1_StageStartBuildsTheMissionsMapPlayerAndEnemies()
    {
        // The width is set before the scene loads so the canvas layout is computed for it.
        Screen.width = 1440;
        // Mission 9 is shown as "Stage 10".
        Progress.mission = 9;
        var player = Play(abilities: Running);
        var creator = Scenes.initializer.mapCreator;

        // Cells are 2 world units wide, so the 16 by 16 grid spans 32 units. The top bound sits at
        // y 32 and the player starts at (16, 16), the centre.
        Assert.Equal((16, 16), (Map.width, Map.height));
        // 256 ground tiles plus 13 objects placed on the map.
        Assert.Equal(256 + 13, creator.map.childCount);
        Assert.Equal(2, Map.grid[5, 3]);
        Assert.Equal(new Vector2(16, 32), creator.bound.top.offset);
        Assert.Same(Prefabs.lands[4].texture, creator.mapMaterial.GetTexture("_MainTex"));
        Assert.True(Library.music.audioSource.isPlaying);
        Assert.Equal("Game", Library.music.audioSource.clip.name);
        Assert.Equal(new Vector2(16, 16), (Vector2)player.GetPosition());
        Assert.IsType<Running>(Assert.Single(player.abilities));
        Assert.Equal(2, player.legsAnimation.Length);
        // This mission uses meat enemy prefabs 4 to 7, with start sizes -1 to 2, and plant prefabs
        // 2 and 3.
        Assert.Equal(Prefabs.meatEnemies.Skip(4).Take(4), player.creatureController.meatEnemies);
        Assert.Equal(new[] { -1, 0, 1, 2 }, player.creatureController.meatEnemies.Select(e => e.GetComponent<Creature>().startSize));
        Assert.Equal(Prefabs.plantEnemies.Skip(2).Take(2), player.creatureController.plantEnemies);
        Assert.Equal(new[] { 0, 2 }, player.creatureController.plantEnemies.Select(e => e.GetComponent<Creature>().startSize));
        Assert.Equal(0.75f, CreatureController.probabilityOfWeakPlantEater);
        Assert.Equal(1, Info.enemyAbilityLevel);
        Assert.Equal("Stage 10", Scenes.initializer.stageInfoText.text);
        Assert.True(Scenes.initializer.stageInfoAnimation.IsPlaying("show"));
        // At 4:3 a bar at y 500 moves up by (16/9 - 4/3) * 338.96 * 500 / 540.
        Assert.InRange(Scenes.initializer.canvas.Find("HealthBar").localPosition.y, 639, 640);
        // After 3.1 seconds the stage info animation has been destroyed.
        User.Wait(3.1f);
        Assert.True(Scenes.initializer.stageInfoAnimation == null);
        NoErrors();
    }

    [Fact]
    public void G2_TouchPadAndTouchPointMoveThePlayer()
    {
        var player = Play();
        // A swipe right from (400, 540) to (520, 540) held for 1 second moves the player 8 to 12
        // units right from x 16 and leaves y unchanged.
        User.Touch(new Vector2(400, 540), new Vector2(520, 540), 1);
        Assert.InRange(player.GetPosition().x, 24, 28);
        Assert.Equal(16, player.GetPosition().y, 1);
        Assert.Equal(new Vector3(18, 7, -10), Scenes.camera.transform.position);
        // The creature controller follows the player's position.
        Assert.Equal((Vector2)player.GetPosition(), (Vector2)player.creatureController.transform.position);
        // No Keyboard object is created for this control type.
        Assert.Empty(Object.FindObjectsOfType<Keyboard>());

        // Control type 1 steers towards the touched point instead of using a pad.
        Info.controlType = 1;
        SaveCreature(abilities: Running);
        Load(SceneName.Game);
        player = Scenes.player;
        // a finger on the ability button (canvas 750, -350) doesn't steer
        User.Touch(new Vector2(1710, 190), new Vector2(1710, 190), 0.5f);
        Assert.Equal(new Vector2(16, 16), (Vector2)player.GetPosition());
        // A held touch above the screen centre makes both legs walk, and the mouse position is set
        // to the same point.
        Input.touches = new[] { new Touch { position = new Vector2(960, 950), phase = TouchPhase.Stationary } };
        Input.mousePosition = new Vector2(960, 950);
        User.Wait(0.5f);
        Assert.True(player.legsAnimation.All(l => l.IsPlaying("walk")));
        Input.touches = new Touch[0];
        PlayerLoop.Step();
        // After release the player has moved 3 to 6 units up, x stays at 16 and the legs stop.
        Assert.InRange(player.GetPosition().y, 19, 22);
        Assert.Equal(16, player.GetPosition().x, 1);
        Assert.All(player.legsAnimation, l => Assert.False(l.isPlaying));
        NoErrors();
    }

    [Fact]
    public void G3_EnemiesSpawnWanderChaseFoodFleeAndLeave()
    {
        var player = Play();
        var first = Assert.Single(CreatureController.meatEaters.Concat(CreatureController.plantEaters));
        // The first enemy appears 14 units from the player, on a cell free of terrain.
        Assert.Equal(14, Vector2.Distance(first.GetPosition(), player.GetPosition()), 2);
        Assert.True(Map.IsEmpty(first.GetPosition(), GridType.Terrain));
        var start = first.GetPosition();

        var small = Spawn(Prefabs.meatEnemies[0], player.GetPosition() + new Vector3(4, 0));
        // A small meat enemy placed 4 units to the player's right heads away from it.
        Assert.True(small.direction.x > 0.9f);
        var hunter = Spawn(Prefabs.meatEnemies[1], new Vector3(26, 18));
        var meat = MeatAt(hunter.GetPosition() + new Vector3(3, 0));
        PlayerLoop.Step();
        // After one step the hunter has chosen the meat 3 units away as its target, and it eats it
        // within 1 second.
        Assert.Same(meat, hunter.target);
        User.Wait(1);
        Assert.True(meat == null);
        Assert.NotEqual(start, first.GetPosition());

        User.Wait(5);
        var enemies = CreatureController.meatEaters.Concat(CreatureController.plantEaters).ToList();
        // After 5 more seconds there are 11 enemies in total, and amountOfEnemies matches the two
        // lists.
        Assert.Equal(11, enemies.Count);
        Assert.Equal(enemies.Count, player.creatureController.amountOfEnemies);
        // Each enemy's textAbilities names exactly the types of the abilities it has.
        Assert.All(enemies, e => Assert.Equal(e.textAbilities, e.abilities.Select(a => a.GetType().Name)));

        var hurt = enemies[0];
        hurt.SetHealth(-hurt.maxHealth / 2);
        // At half health the health bar's fill is 1.6 wide.
        Assert.Equal(1.6f, hurt.root.Find("HealthBar(Clone)").GetChild(0).GetComponent<SpriteRenderer>().size.x, 3);
        // Back at full health, the bar is removed on the next step.
        hurt.SetHealth(hurt.maxHealth);
        PlayerLoop.Step();
        Assert.Null(hurt.root.Find("HealthBar(Clone)"));
        // An enemy 40 units from the player is destroyed and dropped from both lists.
        hurt.SetPosition(player.GetPosition() + new Vector3(40, 0));
        PlayerLoop.Step();
        Assert.True(hurt == null);
        Assert.DoesNotContain(hurt, CreatureController.meatEaters.Concat(CreatureController.plantEaters));
        NoErrors();
    }

    [Fact]
    public void G4_MouthEatsFoodAndCarrion()
    {
        var player = Play();
        var bush = Object.FindObjectsOfType<Bush>().First();
        MouthTo(player, bush.transform.position);
        PlayerLoop.Step();
        // Food type 0 can't eat a bush, so its collider stays enabled.
        Assert.True(bush.collider.enabled);
        player.SetPosition(new Vector3(16, 16));
        // The player drops from 100 to 50 health.
        player.SetHealth(-50);
        var meat = MeatAt(player.body.transform.GetChild(0).position);
        PlayerLoop.Step();
        Assert.True(meat == null);
        // One meat gives 5 health, 0.05 size and 0.025 DNA. The bars show 55 of 100 and 0.025.
        Assert.Equal(55, player.health);
        Assert.Equal(0.05f, player.size, 3);
        Assert.Equal(0.025f, Scenes.controller.DNA, 3);
        Assert.Equal(0.55f, Library.ui.healthBar.image.fillAmount, 3);
        Assert.Equal(0.025f, Library.ui.dnaBar.image.fillAmount, 3);

        MeatAt(player.body.transform.GetChild(0).position).food.poison = true;
        PlayerLoop.Step();
        // Eating poisoned meat makes the player's own carrion poisonous.
        Assert.True(player.carrion.food.poison);

        MouthTo(Spawn(Prefabs.meatEnemies[3], new Vector3(16, 6)), player.GetPosition());
        PlayerLoop.Step();
        // The size 2 meat eater's bite leaves the player at 20 health.
        Assert.Equal(20, player.health, 0);

        var prey = CreatureController.meatEaters.Concat(CreatureController.plantEaters).First();
        // A dying creature drops its size plus 3 meat pieces at once; in the Creature test a size
        // -1 enemy drops 2. Its body is gone after the next step.
        int meats = Object.FindObjectsOfType<Meat>().Length + prey.GetSize() + 3;
        prey.SetHealth(-1000);
        Assert.Equal(meats, Object.FindObjectsOfType<Meat>().Length);
        PlayerLoop.Step();
        Assert.True(prey.body == null);
        NoErrors();
    }

    [Fact]
    public void G5_FruitTreesAndBushesRegrow()
    {
        var player = Play(foodType: 1);
        WithoutEnemies();
        var fruits = Object.FindObjectsOfType<Fruit>();
        Assert.Equal(2, fruits.Length);
        // Both starting fruits sit on cells marked 1, found by halving their world position, and
        // they start with their colliders disabled.
        Assert.All(fruits, f => Assert.Equal(1, Map.grid[(int)f.transform.position.x / 2, (int)f.transform.position.y / 2]));
        Assert.All(fruits, f => Assert.False(f.collider.enabled));
        // After 16.1 seconds there are 4 fruits, and only the first 2 can be eaten.
        User.Wait(16.1f);
        fruits = Object.FindObjectsOfType<Fruit>();
        Assert.Equal(4, fruits.Length);
        Assert.Equal(2, fruits.Count(f => f.collider.enabled));

        var fruit = fruits.First(f => f.collider.enabled);
        var cell = fruit.transform.position / 2;
        MouthTo(player, fruit.transform.position);
        PlayerLoop.Step();
        Assert.True(fruit == null);
        // An eaten fruit clears its cell to 0 and leaves 3 fruits.
        Assert.Equal(0, Map.grid[(int)cell.x, (int)cell.y]);
        Assert.Equal(3, Object.FindObjectsOfType<Fruit>().Length);

        var bush = Object.FindObjectsOfType<Bush>().First();
        MouthTo(player, bush.transform.position);
        PlayerLoop.Step();
        // A bush that has been eaten disables its collider. It enables it again after 16.1
        // seconds, when the fruits are back to 4.
        Assert.False(bush.collider.enabled);
        player.SetPosition(new Vector3(16, 16));
        User.Wait(16.1f);
        Assert.True(bush.collider.enabled);
        Assert.Equal(4, Object.FindObjectsOfType<Fruit>().Length);
        NoErrors();
    }

    [Fact]
    public void G8_WinSavesTheNextMissionAndShowsAnAd()
    {
        Object.Instantiate(Prefabs.plug); // as the menu leaves it
        int shown = InterstitialAd.shown;
        var player = Play();
        // 0.98 DNA plus 0.025 from one meat is enough to win.
        Scenes.controller.DNA = 0.98f;
        // three pieces eaten in the winning frame win once
        for (int i = 0; i < 3; i++) MeatAt(player.body.transform.GetChild(0).position);
        // Two steps: one to eat and one for the win to be handled. Only one ad is shown.
        PlayerLoop.Step();
        PlayerLoop.Step();
        // Winning pauses time and sets both stored counters to 1.
        Assert.Equal("Stage Completed", Message());
        Assert.Equal(0, Time.timeScale);
        Assert.Equal((1, 1), (PlayerPrefs.GetInt("0ms"), PlayerPrefs.GetInt("0pt")));
        Assert.Equal(shown + 1, InterstitialAd.shown);

        // Restart after a win loads the next stage with time running.
        Scenes.controller.Restart();
        PlayerLoop.Step();
        PlayerLoop.Step();
        Assert.Equal("Stage 2", Scenes.initializer.stageInfoText.text);
        Assert.Equal(1, Time.timeScale);
        NoErrors();
    }

    [Fact]
    public void G9_DeathShowsGameOverAndRestartReloadsTheStage()
    {
        var player = Play();
        // Dropping from 100 by 100 kills the player: the game-over message shows, Info.gameOver is
        // set and time stops.
        player.SetHealth(-100);
        Assert.Equal("Game Over", Message());
        Assert.True(Info.gameOver);
        Assert.Equal(0, Time.timeScale);

        // Restart after a death reloads the same stage with full health and game over cleared.
        Scenes.controller.Restart();
        PlayerLoop.Step();
        PlayerLoop.Step();
        Assert.Equal(SceneName.Game, Scene.current);
        Assert.Equal("Stage 1", Scenes.initializer.stageInfoText.text);
        Assert.Equal(100, Scenes.player.health);
        Assert.False(Info.gameOver);
        Assert.Equal(1, Time.timeScale);
        NoErrors();
    }

    [Fact]
    public void G10_PauseResumeQuitAndEditor()
    {
        Play();
        // Escape toggles the pause menu and sets timeScale to 0 or 1.
        User.Press(KeyCode.Escape);
        Assert.True(Info.pause);
        Assert.True(Scenes.controller.menu.activeSelf);
        Assert.Equal(0, Time.timeScale);
        var position = CreatureController.meatEaters.Concat(CreatureController.plantEaters).First().GetPosition();
        User.Wait(1);
        // No enemy moves during a second of pause.
        Assert.Equal(position, CreatureController.meatEaters.Concat(CreatureController.plantEaters).First().GetPosition());
        User.Press(KeyCode.Escape);
        Assert.False(Info.pause);
        Assert.False(Scenes.controller.menu.activeSelf);
        Assert.Equal(1, Time.timeScale);

        Scenes.controller.Pause();
        // Leaving for the editor or the menu from a paused game clears the pause and resets
        // timeScale to 1 in the new scene.
        Scenes.controller.LoadEditorScene();
        PlayerLoop.Step();
        PlayerLoop.Step();
        Assert.Equal(SceneName.CreatureEditor, Scene.current);
        Assert.True(Scenes.editor != null);
        Assert.Equal((false, 1f), (Info.pause, Time.timeScale));

        Load(SceneName.Game);
        Scenes.controller.Pause();
        Scenes.controller.Quit();
        PlayerLoop.Step();
        PlayerLoop.Step();
        Assert.Equal(SceneName.Menu, Scene.current);
        Assert.True(Scenes.menu != null);
        Assert.Equal((false, 1f), (Info.pause, Time.timeScale));
        NoErrors();
    }

    [Fact]
    public void O3_AnimationControllerScalesFromTwoTowardsOne()
    {
        var controller = new GameObject("Animator").AddComponent<AnimationController>();
        var started = new Trigger();
        // Starting an animation sets the scale to 2, and one second later it reads 1.2.
        controller.StartAnimation(started);
        Assert.Equal(Vector3.one * 2, started.transform.localScale);
        PlayerLoop.Run(1);
        Assert.Equal(1.2f, started.transform.localScale.x, 3);

        var overwritten = new Trigger();
        // Overwriting the animation while it runs keeps scaling the same transform. A second
        // overwrite raises it back to 1.8 within 2/30 of a second.
        controller.OverwriteAnimation(overwritten);
        PlayerLoop.Run(0.2f);
        Assert.InRange(overwritten.transform.localScale.x, 1.3f, 1.5f);
        controller.OverwriteAnimation(overwritten);
        PlayerLoop.Run(2 / 30f);
        Assert.Equal(1.8f, overwritten.transform.localScale.x, 3);
        PlayerLoop.Run(1);
        Assert.Equal(1.1f, overwritten.transform.localScale.x, 3);
        NoErrors();
    }

    [Fact]
    public void O4_GetParentObjectReturnsTheDeepestFirstChild()
    {
        var info = new GameObject("Part").AddComponent<EditorInfo>();
        // With no children, GetParentObject returns the object itself.
        Assert.Same(info.transform, info.GetParentObject());
        var first = new GameObject("First").transform;
        first.SetParent(info.transform);
        new GameObject("Second").transform.SetParent(info.transform);
        var deepest = new GameObject("Deepest").transform;
        deepest.SetParent(first);
        // GetParentObject always follows the first child downward and ignores the second child.
        Assert.Same(deepest, info.GetParentObject());
    }

    [Fact]
    public void Map_FindNearlestEmptyPointAndIsEmpty()
    {
        (Map.width, Map.height, Map.grid) = (5, 4, new byte[5, 4]);
        // Cell values here: 2 counts as taken for both grid types, while 1 is free for Terrain but
        // taken for Soil.
        Map.grid[2, 2] = 2;
        Map.grid[2, 1] = 1;
        // World points are halved into cells and answers are returned as cell times 2. For
        // example, (4, 4) is cell (2, 2), which is taken. Its nearest Terrain-free cell is (2, 1),
        // returned as (4, 2), while for Soil it is (1, 2), returned as (2, 4).
        Assert.Equal(new Vector2Int(2, 0), Map.FindNearlestEmptyPoint(new Vector3(2.2f, 0.9f), GridType.Terrain));
        Assert.Equal(new Vector2Int(4, 2), Map.FindNearlestEmptyPoint(new Vector3(4, 4), GridType.Terrain));
        Assert.Equal(new Vector2Int(2, 4), Map.FindNearlestEmptyPoint(new Vector3(4, 4), GridType.Soil));
        // A point outside the map is clamped to cell (0, 0).
        Assert.Equal(new Vector2Int(0, 0), Map.FindNearlestEmptyPoint(new Vector3(-4, -4), GridType.Terrain));
        // (4.9, 2.2) falls in cell (2, 1), which holds 1, so it is free for Terrain.
        Assert.True(Map.IsEmpty(new Vector3(4.9f, 2.2f), GridType.Terrain));
        Assert.False(Map.IsEmpty(new Vector3(4, 2), GridType.Soil));
        Assert.False(Map.IsEmpty(new Vector3(4, 4), GridType.Terrain));
        // Points off the grid on either side are never empty.
        Assert.False(Map.IsEmpty(new Vector3(-2, 0), GridType.Terrain));
        Assert.False(Map.IsEmpty(new Vector3(10, 0), GridType.Terrain));
        for (int x = 0; x < 5; x++)
            for (int y = 0; y < 4; y++)
                Map.grid[x, y] = 2;
        // With no free cell at all, the start point (4, 4) comes back unchanged.
        Assert.Equal(new Vector2Int(4, 4), Map.FindNearlestEmptyPoint(new Vector3(4, 4), GridType.Terrain));
    }

    [Fact]
    public void MapCreator_ReadsPlayerCellSizeGroundAndGroups()
    {
        // Mission 1 yields a fixed layout, listed below cell by cell.
        Progress.mission = 1;
        var player = Play();
        var creator = Scenes.initializer.mapCreator;
        var map = creator.map.Cast<Transform>().ToList();
        Vector2[] At(string name) => map.Where(t => t.name == name + "(Clone)").Select(t => (Vector2)t.position).ToArray();
        Vector2[] Cells(params (int x, int y)[] cells) => cells.Select(c => new Vector2(c.x * 2, c.y * 2)).ToArray();

        Assert.Equal(new Vector2(16, 16), (Vector2)player.GetPosition());
        Assert.Equal((16, 16), (Map.width, Map.height));
        // 247 soil tiles: the 256 cells minus the 9 water cells.
        Assert.Equal(247, At("Soil").Length);
        Assert.Equal(Cells((11, 2), (11, 3), (11, 4), (12, 2), (12, 3), (12, 4), (13, 2), (13, 3), (13, 4)), At("Water"));
        Assert.Equal(Cells((10, 14), (13, 13), (2, 5), (2, 8)), At("Mountain"));
        Assert.Equal(Cells((13, 8), (8, 11), (7, 13), (4, 2), (8, 1)), At("Bush"));
        Assert.Equal(Cells((14, 7), (1, 12)), At("FruitTree"));
        Assert.Equal(Cells((8, 5), (12, 13), (4, 10)), At("Rock"));
        // Water, mountain, bush and rock cells are marked 2, and an open cell stays 0.
        Assert.Equal((2, 2, 2, 2, 0), (Map.grid[12, 3], Map.grid[10, 14], Map.grid[13, 8], Map.grid[8, 5], Map.grid[8, 8]));
        Assert.Equal((new Vector2(16, 0), new Vector2(32, 1)), (creator.bound.bottom.offset, creator.bound.bottom.size));
        Assert.Equal((new Vector2(32, 16), new Vector2(1, 32)), (creator.bound.left.offset, creator.bound.left.size));
        NoErrors();
    }

    [Fact]
    public void Creature_HealthSetsSizeAndDeathLeavesMeat()
    {
        var player = Play();
        Assert.Equal(100, player.maxHealth);
        // Healing past full health grows size instead: 50 extra on 100 max gives size 0.5 and
        // model scale 1.25.
        player.SetHealth(50);
        Assert.Equal((100f, 0.5f, 0), (player.health, player.size, player.GetSize()));
        Assert.Equal(1.25f, player.model.localScale.x, 3);
        player.SetHealth(60);
        // Size stops at 1, and the model scale is then 1.5.
        Assert.Equal((1f, 1), (player.size, player.GetSize()));
        Assert.Equal(1.5f, player.model.localScale.x, 3);
        // 30 damage lowers both health and size, to 70 and 0.7.
        player.SetHealth(-30);
        Assert.Equal((70f, 0), (player.health, player.GetSize()));
        Assert.Equal(0.7f, player.size, 3);

        var big = Spawn(Prefabs.meatEnemies[3], new Vector3(16, 6));
        // The size 2 enemy has 200 max health and scale 2. The size -1 enemy has 50 max health and
        // scale 0.75.
        Assert.Equal((200f, 2), (big.maxHealth, big.GetSize()));
        Assert.Equal(2, big.model.localScale.x, 3);
        var small = Spawn(Prefabs.meatEnemies[0], new Vector3(6, 26));
        Assert.Equal((50f, -1), (small.maxHealth, small.GetSize()));
        Assert.Equal(0.75f, small.model.localScale.x, 3);
        int meats = Object.FindObjectsOfType<Meat>().Length;
        small.SetHealth(-50);
        // The small enemy drops 2 meat pieces, its size plus 3, when killed.
        Assert.Equal(meats + 2, Object.FindObjectsOfType<Meat>().Length);
        PlayerLoop.Step();
        Assert.True(small.body == null);
        NoErrors();
    }

    [Fact]
    public void Creature_PoisonPoisonsCarrionRepeatsAndAntidoteResists()
    {
        var player = Play();
        WithoutEnemies();
        // Poison marks the creature's carrion as poisoned, and an unprotected player is not
        // resistant.
        player.Poison(6);
        Assert.True(player.carrion.food.poison);
        Assert.False(player.IsResistantToPoison(player.carrion.food));
        User.Wait(2.5f);
        // After 2.5 seconds health is 80.
        Assert.Equal(80, player.health);
        // Further poison extends the effect: 30 after 5 more seconds, and 20 after one more, when
        // the poison ends.
        player.Poison(4);
        User.Wait(5);
        Assert.Equal(30, player.health);
        Assert.True(player.carrion.food.poison);
        User.Wait(1);
        Assert.Equal(20, player.health);
        Assert.False(player.carrion.food.poison);

        player = Play(passive: "Antidote");
        WithoutEnemies();
        // Antidote at level 0 still takes damage, 70 after 3.5 seconds, but the poison is gone by
        // then.
        player.Poison(6);
        User.Wait(3.5f);
        Assert.Equal(70, player.health);
        Assert.False(player.carrion.food.poison);

        // At level 1, Antidote stops the poison entirely and resists poisoned food.
        Progress.passiveAbility.level = 1;
        Load(SceneName.Game);
        Scenes.player.Poison(6);
        Assert.False(Scenes.player.carrion.food.poison);
        Assert.True(Scenes.player.IsResistantToPoison(new Food { poison = true }));
        NoErrors();
    }

    [Fact]
    public void Creature_TryDrownOnlyNonSwimmersInWater_ASwimmerIsStillBitten()
    {
        var player = Play(abilities: Running);
        player.ActiveAbility(0);
        player.ActiveAbility(0);
        player.TryDrown();
        Assert.Equal(100, player.health);
        player.SetPosition(new Vector3(24, 24));
        // A non-swimmer in water loses 30 health and is put back at the map centre (16, 16).
        player.TryDrown();
        Assert.Equal(70, player.health);
        Assert.Equal(new Vector2(16, 16), (Vector2)player.GetPosition());

        player = Play(passive: "Swimming");
        player.SetPosition(new Vector3(24, 24));
        // A swimmer in water loses nothing.
        player.TryDrown();
        Assert.Equal(100, player.health);
        // a swimmer's body is on the duck layer, and a bigger meat eater still bites it
        Assert.Equal(Layer.GameObject.duck, player.body.layer);
        MouthTo(Spawn(Prefabs.meatEnemies[3], new Vector3(16, 6)), player.GetPosition());
        PlayerLoop.Step();
        Assert.True(player.health < 100);
        NoErrors();
    }

    [Fact]
    public void Controller_LastLevelDoesNotAdvanceAndRestartGoesToMenu()
    {
        Progress.mission = 39;
        Play();
        var controller = Scenes.controller;
        // SetDNA adds to the current DNA. The message appears once the total reaches 1: 0.6 alone
        // shows nothing.
        controller.SetDNA(0.6f);
        Assert.Null(Message());
        controller.SetDNA(0.4f);
        // On the last mission the win keeps the counters at 39 and 0, so the stage does not
        // advance.
        Assert.Equal("Last Level Reached", Message());
        Assert.Equal((39, 0), (PlayerPrefs.GetInt("0ms"), PlayerPrefs.GetInt("0pt")));
        // After game over Escape doesn't open the pause menu.
        User.Press(KeyCode.Escape);
        Assert.False(Info.pause);
        Assert.False(controller.menu.activeSelf);
        // Restart on the last level goes to the menu with time running.
        controller.Restart();
        PlayerLoop.Step();
        PlayerLoop.Step();
        Assert.Equal(SceneName.Menu, Scene.current);
        Assert.Equal(1, Time.timeScale);
        NoErrors();
    }
}
