/*
 * Runs each active and passive ability of the game's creature through real frames and checks
 * stamina, speed, damage and timing. Each test saves a creature with chosen parts, a passive and
 * leveled abilities, then loads the game scene through Stage, which clears every spawned creature
 * and stops new ones. Enemies are then placed by hand with Spawn, and movement comes from a faked
 * touch pad. Time passes only through PlayerLoop.Step and User.Wait, so every timing check
 * brackets the expected moment with a wait just before it and one just after.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AbilityTests : Session
{
    /// <summary>
    /// Shared part lists for the saved creature; legs is in every Holding list, and wing is added
    /// where a test needs the Wing ability.
    /// </summary>
    static readonly Progress.ImprovementInfo legs = new("Normal", 1, -1, 0, 20, true, 10, false), wing = new("Wing", 0.5f, 0.5f, 0, 0, true, 10, false);

    static Progress.ImprovementInfo[] Holding(string part, params Progress.ImprovementInfo[] more) =>
        new[] { legs, new("Hand", 1, 0.5f, 0, 0, true, 10, true), new(part, 1, 0.5f, 0, 0, true, 10, false) }.Concat(more).ToArray();

    /// <summary>
    /// A null parts list is saved as an empty array, and each (name, level) pair becomes one saved
    /// ability in the same order, so abilities[i] and ActiveAbility(i) refer to the i-th pair.
    /// </summary>
    static Player Play(Progress.ImprovementInfo[] parts, string passive, params (string name, int level)[] abilities)
    {
        SaveCreature(0, abilities.Select(a => new Progress.Ability(a.name, a.level)).ToArray(), passive, parts ?? new Progress.ImprovementInfo[0]);
        return Stage();
    }

    /// <summary>Stage 1 with the saved creature as the player; no enemy spawns by itself.</summary>
    static Player Stage()
    {
        Load(SceneName.Game);
        // The creature controller is disabled so it spawns nothing, and every existing meat eater
        // and plant eater is destroyed, which leaves the enemies each test spawns as the only
        // ones.
        var area = Scenes.player.creatureController;
        area.enabled = false;
        // The two lists are joined and copied with ToList first, so the loop does not run over the
        // live lists while DestroyObject works on them.
        foreach (var e in CreatureController.meatEaters.Concat(CreatureController.plantEaters).ToList()) area.DestroyObject(e);
        PlayerLoop.Step();
        return Scenes.player;
    }

    /// <summary>An enemy made as CreatureController makes one, standing still.</summary>
    static Enemy Spawn(GameObject prefab, Vector3 at, int size)
    {
        var enemy = Object.Instantiate(prefab).GetComponent<Enemy>();
        // The direction is zeroed after Begin, and adding the enemy to the controller's own list
        // makes it count like a spawned creature even though the controller is off.
        enemy.startSize = size;
        enemy.Begin(at);
        enemy.direction = Vector2.zero;
        Scenes.player.creatureController.GetCreatureList(enemy).Add(enemy);
        return enemy;
    }

    /// <summary>A finger put on the touch pad, then held at (x, y) of its full reach from the next frame on.</summary>
    static void Pad(float x, float y)
    {
        // The Began touch and one Step set the pad's centre at (400, 400); the Moved touch then
        // sits 120*x, 120*y away, so Pad(1, 0) holds the finger at (520, 400). Input.touches keeps
        // that value, so the push lasts for every later frame.
        Input.touches = new[] { new Touch { position = new Vector2(400, 400), phase = TouchPhase.Began } };
        PlayerLoop.Step();
        Input.touches = new[] { new Touch { position = new Vector2(400 + 120 * x, 400 + 120 * y), phase = TouchPhase.Moved } };
    }

    static float Speed(Creature creature) => creature.rigidbody.velocity.magnitude;

    [Fact]
    public void G6_AbilitiesSpendStaminaThatRechargesTo100()
    {
        var p = Play(null, "", ("Running", 0));
        var bar = Scenes.initializer.ui.staminaBar.image;
        // Running at level 0 costs 10 stamina to start, so 100 drops to 90 and the bar shows 0.9.
        p.ActiveAbility(0);
        Assert.Equal(90, p.stamina);
        Assert.Equal(0.9f, bar.fillAmount, 4);
        User.Wait(1);
        // 15 a second spent running, 5 a second recharged
        Assert.Equal(80, p.stamina, 3);
        // A second call stops running; from 80 at 5 a second the stamina reaches 100 in 4 seconds,
        // well within the 10 waited.
        p.ActiveAbility(0);
        User.Wait(10);
        Assert.InRange(p.stamina, 99.99f, 100);
        Assert.Equal(p.stamina / 100, bar.fillAmount, 4);
        NoErrors();
    }

    [Fact]
    public void G7_AbilitiesWorkForPlayerAndEnemies()
    {
        var p = Play(Holding("Shooting"), "", ("Shooting", 0), ("Cobweb", 0), ("Running", 0));
        p.ActiveAbility(0);
        p.ActiveAbility(1);
        // All three abilities start in the same frame: shooting leaves two rounds, cobweb one web,
        // and running gives a speed of 18.
        p.ActiveAbility(2);
        PlayerLoop.Step();
        Assert.Equal(2, Object.FindObjectsOfType<Round>().Length);
        Assert.Single(Object.FindObjectsOfType<Spiderweb>());
        Assert.Equal(18, Speed(p), 3);
        p.ActiveAbility(2);
        Spawn(Prefabs.meatEnemies[1], p.GetPosition() + Vector3.right, 0);
        // The enemy placed one unit away does no harm in the first 3.9 seconds but has hurt the
        // player by 4.2.
        User.Wait(3.9f);
        Assert.Equal(100, p.health);
        User.Wait(0.3f);
        Assert.True(p.health < 100);
        NoErrors();
    }

    [Fact]
    public void Check_NeedsLowerPriorityAndTheStartCostWithSurplus()
    {
        var p = Play(null, "", ("Running", 0), ("Jumping", 0), ("Enticement", 0));
        p.ActiveAbility(0);
        // Jumping is refused while running is in use, and the refusal costs nothing, so stamina
        // stays at the 90 left after running started.
        p.ActiveAbility(1);
        Assert.Same(p.abilities[0], p.ability);
        Assert.False(p.abilities[1].IsInUse());
        Assert.Equal(90, p.stamina);
        // Enticement costs 30 to start but is refused at 39 and accepted at 40, leaving 10; it
        // runs beside running, which stays the current ability.
        p.stamina = 39;
        p.ActiveAbility(2);
        Assert.False(p.abilities[2].IsInUse());
        Assert.Equal(39, p.stamina);
        p.stamina = 40;
        p.ActiveAbility(2);
        Assert.True(p.abilities[2].IsInUse());
        Assert.Equal(10, p.stamina);
        Assert.Same(p.abilities[0], p.ability);
    }

    [Fact]
    public void WebTrap_LocksAllButPriorityZeroAbilities()
    {
        var p = Play(Holding("Claw"), "", ("Running", 0), ("Cobweb", 0), ("Claw", 0), ("Sonar", 0));
        p.ActiveAbility(0);
        p.ActiveAbility(1);
        Assert.True(p.abilities[0].IsInUse());
        var web = Object.FindObjectsOfType<Spiderweb>().Single();
        // One frame on the web stops running and sets speedController to 0.
        p.SetPosition(web.transform.position);
        PlayerLoop.Step();
        Assert.False(p.abilities[0].IsInUse());
        Assert.Equal(0, p.speedController);
        p.stamina = 100;
        // While trapped, running cannot start but claw and sonar can, and neither becomes the
        // current ability, which stays null.
        p.ActiveAbility(0);
        p.ActiveAbility(2);
        p.ActiveAbility(3);
        Assert.False(p.abilities[0].IsInUse());
        Assert.True(p.abilities[2].IsInUse() && p.abilities[3].IsInUse());
        Assert.Null(p.ability);
        // The trap ends between 3.9 and 4.1 seconds; by then the web is destroyed, so it converts
        // to false, and speedController is back to 1.
        User.Wait(3.9f);
        Assert.Equal(0, p.speedController);
        User.Wait(0.2f);
        Assert.False(web);
        Assert.Equal(1, p.speedController);
        // The claw is turned off first, and after that running can start again.
        p.ActiveAbility(2);
        p.ActiveAbility(0);
        Assert.True(p.abilities[0].IsInUse());
    }

    [Fact]
    public void MovementAbilities_SpendStaminaEachFrameAndEndWithoutIt()
    {
        var p = Play(Holding("Claw", wing), "", ("Running", 0), ("Claw", 0), ("Wing", 0), ("Digging", 0));
        p.stamina = 50;
        p.ActiveAbility(0);
        User.Wait(1);
        // Running: 10 to start, then 15 a second spent and 5 recharged, so 50 becomes 30 after one
        // second.
        Assert.Equal(40 - 15 + 5, p.stamina, 3);
        // 0.4 is less than one frame of running (15 / 30 = 0.5), so the next frame ends it and
        // restores speedController to 1.
        p.stamina = 0.4f;
        PlayerLoop.Step();
        Assert.False(p.abilities[0].IsInUse());
        Assert.Equal(1, p.speedController);
        p.stamina = 50;
        p.ActiveAbility(1);
        User.Wait(1);
        // The claw has no start cost and spends 10 a second; 0.3 is less than one frame's 10 / 30.
        Assert.Equal(50 - 10 + 5, p.stamina, 3);
        p.stamina = 0.3f;
        PlayerLoop.Step();
        Assert.False(p.abilities[1].IsInUse());
        p.stamina = 50;
        p.ActiveAbility(2);
        User.Wait(1);
        Assert.Equal(50 - 25 + 5, p.stamina, 3);
        // 0.8 is less than one frame of wings (25 / 30), yet the wing is still in use after that
        // frame and has ended one second later.
        p.stamina = 0.8f;
        PlayerLoop.Step();
        Assert.True(p.abilities[2].IsInUse());
        User.Wait(1);
        Assert.False(p.abilities[2].IsInUse());
        p.stamina = 50;
        // Digging takes 1.5 seconds to go underground before the pad moves the player at 5; when
        // stamina runs short the player stops but stays underground with the model hidden.
        p.ActiveAbility(3);
        User.Wait(1.5f);
        Pad(1, 0);
        PlayerLoop.Step();
        Assert.Equal(5, Speed(p), 3);
        p.stamina = 0.4f;
        PlayerLoop.Step();
        Assert.Equal(0, Speed(p));
        Assert.True(p.abilities[3].IsInUse());
        Assert.False(p.model.gameObject.activeSelf);
    }

    [Fact]
    public void Cancel_DiggingAtEitherPhase_WingsLandingOnly_NeverJumpingOrSonar()
    {
        var p = Play(new[] { legs, wing }, "", ("Digging", 0), ("Jumping", 0), ("Sonar", 0), ("Wing", 0));
        // A second call straight after the first cancels digging before it goes underground: after
        // 2 seconds it is over, the model is shown and speedController is 1.
        p.ActiveAbility(0);
        p.ActiveAbility(0);
        User.Wait(2);
        Assert.False(p.abilities[0].IsInUse());
        Assert.True(p.model.gameObject.activeSelf);
        Assert.Equal(1, p.speedController);
        p.ActiveAbility(0);
        User.Wait(2);
        Assert.False(p.model.gameObject.activeSelf);
        // Once underground, a further call also ends digging and shows the model at once.
        p.ActiveAbility(0);
        Assert.False(p.abilities[0].IsInUse());
        Assert.True(p.model.gameObject.activeSelf);
        p.stamina = 100;
        p.ActiveAbility(1);
        // Repeated calls do not cancel jumping or sonar.
        p.ActiveAbility(1);
        Assert.True(p.abilities[1].IsInUse());
        User.Wait(1);
        p.ActiveAbility(2);
        p.ActiveAbility(2);
        Assert.True(p.abilities[2].IsInUse());
        p.ActiveAbility(3);
        User.Wait(1);
        // After one second of flight, two more calls still leave the wing in use, and it has ended
        // one second later.
        p.ActiveAbility(3);
        p.ActiveAbility(3);
        Assert.True(p.abilities[3].IsInUse());
        User.Wait(1);
        Assert.False(p.abilities[3].IsInUse());
    }

    [Fact]
    public void Running_LevelSetsSpeedAgilityAndCost()
    {
        var p = Play(null, "", ("Running", 3));
        p.ActiveAbility(0);
        Pad(1, 0);
        User.Wait(1 / 3f);
        // At level 3, running reaches 20.5 and turns the velocity to 35 degrees within a third of
        // a second of pushing right.
        Assert.Equal(20.5f, Speed(p), 3);
        Assert.Equal(35, Main.CalculateRotation(p.rigidbody.velocity), 1);
        // 11 frames of running at 11 a second, recharging 5 a second
        Assert.Equal(90 - 11 * (11 - 5) / 30f, p.stamina, 3);
    }

    [Fact]
    public void Jumping_LevelSetsDurationAndTargeting()
    {
        var p = Play(null, "", ("Jumping", 5));
        var start = p.GetPosition();
        p.ActiveAbility(0);
        // Jumping at level 5 costs 20 to start and lasts between 0.9 and 1.1 seconds at speed 30;
        // with no food nearby it lands where it started along x.
        Assert.Equal(80, p.stamina);
        User.Wait(0.9f);
        Assert.True(p.abilities[0].IsInUse());
        Assert.Equal(30, Speed(p), 3);
        User.Wait(0.2f);
        Assert.False(p.abilities[0].IsInUse());
        Assert.Equal(start.x, p.GetPosition().x, 3);
        // With meat placed at (4, -12) from the player, the jump ends within 0.4 seconds and moves
        // the player more than 0.5 to the right.
        Object.Instantiate(Info.meat, p.GetPosition() + new Vector3(4, -12), Quaternion.identity);
        start = p.GetPosition();
        p.ActiveAbility(0);
        User.Wait(0.4f);
        Assert.False(p.abilities[0].IsInUse());
        Assert.True(p.GetPosition().x > start.x + 0.5f);
    }

    [Fact]
    public void Digging_LevelSetsDiggingTimeAndSpeed()
    {
        var p = Play(null, "", ("Digging", 3));
        p.ActiveAbility(0);
        // Digging at level 3 costs 20 to start, goes underground between 0.6 and 0.8 seconds, and
        // then moves at 7.
        Assert.Equal(80, p.stamina);
        User.Wait(0.6f);
        Assert.True(p.model.gameObject.activeSelf);
        User.Wait(0.2f);
        Assert.False(p.model.gameObject.activeSelf);
        Pad(1, 0);
        PlayerLoop.Step();
        Assert.Equal(7, Speed(p), 3);
    }

    [Fact]
    public void Claw_LevelSetsDamageAndRotationLock()
    {
        var p = Play(Holding("Claw"), "", ("Claw", 3));
        var prey = Spawn(Prefabs.meatEnemies[0], p.GetPosition(), 0);
        PlayerLoop.Step();
        p.ActiveAbility(0);
        User.Wait(0.1f);
        // one strike of both claws in three frames
        Assert.Equal(100 - 2 * 5.6f, prey.health, 3);
        Assert.Equal(99.07f, p.stamina, 2); // stamina still 10 a second, less only from level 4
        Pad(1, 0);
        User.Wait(0.5f);
        // While the claw is in use, pushing right for half a second leaves the model's rotation at
        // 0 and moves the player at 10.
        Assert.Equal(0, p.model.eulerAngles.z, 3);
        Assert.Equal(10, Speed(p), 3);
    }

    [Fact]
    public void Shooting_LevelSetsDamagePoisonAndSpeed()
    {
        var p = Play(Holding("Shooting"), "", ("Shooting", 4));
        p.SetRotation(90);
        var prey = Spawn(Prefabs.meatEnemies[0], p.GetPosition() + new Vector3(6, 0), 0);
        PlayerLoop.Step();
        p.ActiveAbility(0);
        // Shooting at level 4 costs 30 and fires a round that moves 56 / 30 in one frame.
        Assert.Equal(70, p.stamina);
        var round = Object.FindObjectsOfType<Round>()[0].transform;
        var from = round.position;
        PlayerLoop.Step();
        Assert.Equal(56 / 30f, Vector3.Distance(from, round.position), 3);
        User.Wait(0.2f);
        // Both rounds hit for 45 each, leaving 10 health; the meat is marked poisoned, and within
        // one more second the remaining 10 is gone.
        Assert.Equal(100 - 2 * 45, prey.health, 3);
        Assert.True(prey.carrion.food.poison);
        User.Wait(1);
        Assert.Equal(0, prey.health, 3);
        NoErrors();
    }

    [Fact]
    public void Cobweb_LevelSetsCostSizeDurationAndLife()
    {
        var p = Play(null, "", ("Cobweb", 4));
        p.stamina = 32;
        // Cobweb at level 4 costs exactly 32, leaving 0, and makes a web scaled 1.5.
        p.ActiveAbility(0);
        Assert.Equal(0, p.stamina);
        var web = Object.FindObjectsOfType<Spiderweb>().Single();
        Assert.Equal(Vector3.one * 1.5f, web.transform.localScale);
        p.SetPosition(web.transform.position);
        // The web holds the player between 5.9 and 6.1 seconds, and the web itself is destroyed
        // between 39.9 and 40.1 seconds after it is made.
        User.Wait(5.9f);
        Assert.Equal(0, p.speedController);
        User.Wait(0.2f);
        Assert.Equal(1, p.speedController);
        p.stamina = 100;
        p.ActiveAbility(0);
        web = Object.FindObjectsOfType<Spiderweb>().Single();
        User.Wait(39.9f);
        Assert.True(web);
        User.Wait(0.2f);
        Assert.False(web);
    }

    [Fact]
    public void Sonar_LevelSetsDurationCostAndFoodDetection()
    {
        var p = Play(null, "", ("Sonar", 4));
        Spawn(Prefabs.meatEnemies[0], new Vector3(24, 16), 0);
        Spawn(Prefabs.plantEnemies[0], new Vector3(16, 20), -1);
        p.ActiveAbility(0);
        // Sonar at level 4 costs 35 and lasts between 7.9 and 8.4 seconds; the icons are children
        // of the SonarController, one per creature spawned.
        Assert.Equal(65, p.stamina);
        User.Wait(7.9f);
        var sonar = Object.FindObjectsOfType<SonarController>().Single().transform;
        var icons = Enumerable.Range(0, sonar.childCount).Select(i => sonar.GetChild(i).GetComponent<UnityEngine.UI.Image>()).ToList();
        Assert.Equal(2, icons.Count);
        Assert.Contains(icons, i => i.sprite?.name == "Food" && i.color == Color.white);
        User.Wait(0.5f);
        Assert.False(p.abilities[0].IsInUse());
        // When sonar ends, its object is only deactivated, so the reference kept here still works
        // for the second use.
        Assert.False(sonar.gameObject.activeSelf);
        // a second use ends as well
        p.ActiveAbility(0);
        Assert.True(p.abilities[0].IsInUse());
        User.Wait(8.4f);
        Assert.False(p.abilities[0].IsInUse());
        Assert.False(sonar.gameObject.activeSelf);
    }

    [Fact]
    public void SonarIcons_HiddenOnesAreShownAgainWhenMoreComeBack()
    {
        static int Shown() => Object.FindObjectsOfType<SonarController>().Single().transform.Cast<Transform>().Count(t => t.gameObject.activeSelf);
        var p = Play(null, "", ("Sonar", 4));
        Spawn(Prefabs.meatEnemies[0], new Vector3(24, 16), 0);
        p.ActiveAbility(0);
        PlayerLoop.Step();
        // Destroying the only tracked enemy hides its icon; the two enemies spawned after it must
        // both show, so a hidden icon is shown again.
        p.creatureController.DestroyObject(CreatureController.meatEaters.Single());
        PlayerLoop.Step();
        Spawn(Prefabs.meatEnemies[0], new Vector3(24, 16), 0);
        Spawn(Prefabs.meatEnemies[0], new Vector3(8, 16), 0);
        PlayerLoop.Step();
        Assert.Equal(2, Shown());

        // a plant eater's sonar shows the plants around it: 4, none, then 5
        SaveCreature(1, new[] { new Progress.Ability("Sonar", 4) });
        p = Stage();
        p.ActiveAbility(0);
        foreach (var (at, plants) in new[] { (new Vector3(28, 4), 4), (new Vector3(0, 32), 0), (new Vector3(20, 4), 5) })
        {
            p.SetPosition(at);
            User.Wait(0.2f);
            Assert.Equal(plants, Shown());
        }
    }

    [Fact]
    public void Camouflage_LevelSetsSpeedAndCost_AndHidesThePlayer()
    {
        // Camouflage at level 3 clears the hunter's target at once and puts the material named
        // "Kamuflaz" on the head.
        var p = Play(null, "", ("Camouflage", 3));
        var hunter = Spawn(Prefabs.meatEnemies[0], p.GetPosition() + new Vector3(4, 0), 1);
        PlayerLoop.Step();
        Assert.Same(p.carrion, hunter.target);
        p.stamina = 50;
        p.ActiveAbility(0);
        Assert.Null(hunter.target);
        Assert.Equal("Kamuflaz", p.head.GetComponent<Renderer>().sharedMaterial.name);
        Pad(1, 0);
        PlayerLoop.Step();
        Assert.Equal(9, Speed(p), 3);
        // Two frames have passed since it started (the one in Pad and one more), at 10 spent and 5
        // recharged a second, with no start cost; the speed is 9.
        Assert.Equal(50 - 2 * (10 - 5) / 30f, p.stamina, 3);
        // A second call puts back the material named "Cialo" and leaves the player touchable.
        p.ActiveAbility(0);
        Assert.Equal("Cialo", p.head.GetComponent<Renderer>().sharedMaterial.name);
        Assert.False(p.untouchable);
    }

    [Fact]
    public void Wing_Level3HidesThePlayerFromEnemiesAround()
    {
        var p = Play(new[] { legs, wing }, "", ("Wing", 3));
        var hunter = Spawn(Prefabs.meatEnemies[0], p.GetPosition() + new Vector3(4, 0), 1);
        PlayerLoop.Step();
        Assert.Same(p.carrion, hunter.target);
        p.stamina = 50;
        p.ActiveAbility(0);
        User.Wait(1);
        // Wings at level 3 spend 15 a second with no start cost; the hunter is still alive but no
        // longer has the player as its target.
        Assert.Equal(50 - 15 + 5, p.stamina, 3);
        Assert.True(hunter);
        Assert.Null(hunter.target);
    }

    [Fact]
    public void PassiveAbilities_SwimmingSpiderAntidote()
    {
        SaveCreature(0, new[] { new Progress.Ability("Running", 0) }, "Swimming");
        Progress.passiveAbility.level = 1;
        var p = Stage();
        // At (24, 24) the player is in water: the legs play "swim", running is refused, and the
        // speed while swimming is 10.
        p.SetPosition(new Vector3(24, 24));
        User.Wait(0.2f);
        Assert.Equal("swim", p.legsAnimation[0].playing);
        p.ActiveAbility(0);
        Assert.False(p.abilities[0].IsInUse());
        Pad(1, 0);
        PlayerLoop.Step();
        Assert.Equal(10, Speed(p), 3);

        // With the Spider passive the player's own web neither traps it nor loses its collider.
        p = Play(null, "Spider", ("Cobweb", 0));
        p.ActiveAbility(0);
        var web = Object.FindObjectsOfType<Spiderweb>().Single();
        p.SetPosition(web.transform.position);
        User.Wait(0.2f);
        Assert.Equal(1, p.speedController);
        Assert.True(web.GetComponent<CircleCollider2D>());

        p = Play(null, "Antidote");
        // Poisoned meat put at the body's first child is eaten; with Antidote the player has lost
        // 30 health after 6.2 seconds.
        var meat = Object.Instantiate(Info.meat, p.body.transform.GetChild(0).position, Quaternion.identity);
        meat.GetComponent<Meat>().food.poison = true;
        User.Wait(6.2f);
        Assert.Equal(100 - 3 * 10, p.health, 3);
    }

    [Fact]
    public void Landing_InWaterDrownsANonSwimmer()
    {
        var p = Play(null, "", ("Jumping", 0));
        // Facing 180 from (24, 12), the jump ends in water: the player loses 30 health and ends
        // within one unit of where it jumped from.
        p.SetRotation(180);
        p.SetPosition(new Vector3(24, 12));
        p.ActiveAbility(0);
        User.Wait(1);
        Assert.Equal(70, p.health);
        Assert.InRange(Vector2.Distance(new Vector2(24, 12), p.GetPosition()), 0, 1);
    }
}
