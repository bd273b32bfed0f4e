// Unity's part, for this project: the prefabs and assets that the scenes' scripts instantiate or
// look up, as a Unity project would hold them. Art is blank: white 512 x 512 textures, sprites named
// as the code looks them up, empty audio clips. Prefabs sit under an inactive root kept through
// scene loads, so they never run themselves.
using System.Collections.Generic;
using System.Linq;
using Script.CreatureEditor;
using Script.Map;
using UnityEngine;
using UnityEngine.UI;

public static class Prefabs
{
    /// <summary>Layers of the project besides those that Layer names.</summary>
    public const int meatSensorLayer = 12, creatureLayer = 13, areaLayer = 17, attackLayer = 18, plantSensorLayer = 19;

    private static GameObject root;
    public static Material body, part;
    public static GameObject meat, cobweb, round, sonarController, clawCollider, poisonEffect, healthBar, enemySound,
        plug, creatureCollider, emptyCreature, slider;
    public static GameObject[] mouths, legs, hands, bodyParts, meatEnemies, plantEnemies;
    public static Dictionary<string, GameObject> parts;
    public static Land[] lands;
    public static AudioClip[] music;
    public static Sprite[] icons;

    /// <summary>Builds the prefabs once for each fresh start of the engine.</summary>
    public static void Build()
    {
        // Unity's bool conversion on a GameObject is false while it is null or destroyed, so this
        // check builds everything once and turns every later call into a no-op, including the one
        // Scenes.Setup makes each time it runs.
        if (root) return;
        root = new GameObject("Prefabs");
        // The root is switched off before anything is added. Every prefab made below is created
        // under an inactive parent, and so is every copy that Enemy instantiates into a creature's
        // model.
        root.SetActive(false);
        Object.DontDestroyOnLoad(root);
        // The same two materials are shared by every renderer built here: body for a creature's
        // bones and head, part for everything else.
        body = new Material("Cialo");
        part = new Material("Czesc");
        // Scenes hands this array whole to each scene's Music component. Entry 0 is left null, and
        // the two named clips sit at indexes 1 and 2.
        music = new[] { null, new AudioClip { name = "Menu" }, new AudioClip { name = "Game" } };
        // Icon names come from each EditorImprovement entry plus "Danger" and "Food". Null names
        // are dropped, and Distinct leaves one sprite per name so that Icon's First lookup is
        // unambiguous.
        icons = EditorImprovement.Get().Values.Select(i => i.spriteName).Concat(new[] { "Danger", "Food" })
            .Where(n => n != null).Distinct().Select(n => new Sprite { name = n }).ToArray();
        BuildParts();
        BuildObjects();
        BuildLands();
        emptyCreature = Creature<Enemy>("Creature", root.transform, true, false).gameObject;
        // Each index goes to Enemy, whose modulo rules choose its ability and passive ability. The
        // same n gives the same enemy on every build.
        meatEnemies = Enumerable.Range(0, 23).Select(i => Enemy(i, true)).ToArray();
        plantEnemies = Enumerable.Range(0, 11).Select(i => Enemy(i, false)).ToArray();
    }

    // ---------- building blocks

    public static GameObject Obj(string name, Transform parent, Vector3 position = default, int layer = 0, string tag = "Untagged")
    {
        // Layer and tag are set in the initializer, before the object has a parent or any
        // component.
        var go = new GameObject(name) { layer = layer, tag = tag };
        // Passing false keeps the local values, so the position set next is relative to the
        // parent. A null parent leaves the object at the scene root.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    public static GameObject Ui(string name, Transform parent, Vector2 position = default, float width = 100, float height = 100)
    {
        // The RectTransform is requested at creation, which makes the cast below valid.
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
        return go;
    }

    public static Animation Anim(GameObject go, params (string name, float length)[] clips)
    {
        var animation = go.AddComponent<Animation>();
        // Each clip is registered under its own name, so it can be played by that name.
        foreach (var (name, length) in clips)
            animation.AddClip(new AnimationClip { name = name, length = length }, name);
        // The default clip is the first one the component lists, or null when no clips were given.
        animation.clip = animation.clips.FirstOrDefault();
        return animation;
    }

    public static T Draw<T>(GameObject go, Material material, Vector3 size) where T : Renderer
    {
        var renderer = go.AddComponent<T>();
        renderer.sharedMaterial = material;
        // The size is given as local bounds centred on the object's origin. For example, a bone's
        // (1.2, 0.4, 1) spans from -0.6 to 0.6 across.
        renderer.localBounds = new Bounds(Vector3.zero, size);
        return renderer;
    }

    public static CircleCollider2D Circle(GameObject go, float radius, bool trigger = false)
    {
        var collider = go.AddComponent<CircleCollider2D>();
        collider.radius = radius;
        collider.isTrigger = trigger;
        return collider;
    }

    /// <summary>The script T on a new circle collider of the object.</summary>
    public static T Circle<T>(GameObject go, float radius, bool trigger = false) where T : MonoBehaviour
    {
        // The collider goes on first. Callers that need it afterwards fetch it with GetComponent,
        // because only the script is returned.
        Circle(go, radius, trigger);
        return go.AddComponent<T>();
    }

    public static Texture2D White()
    {
        var texture = new Texture2D(512, 512);
        // That is 512 × 512 = 262,144 opaque white pixels, one for each texel.
        texture.SetPixels32(Enumerable.Repeat(new Color32(255, 255, 255, 255), 512 * 512).ToArray());
        return texture;
    }

    /// <summary>
    /// The name must be one of the sprites built in Build. First throws InvalidOperationException
    /// when none matches.
    /// </summary>
    public static Sprite Icon(string name) => icons.First(s => s.name == name);

    // ---------- creatures

    /// <summary>
    /// A creature as the scripts read it: the Creature on the root (which is lifted); "Physics" with
    /// the Rigidbody2D and the capsule found first; "Body" with the Carrion and, as child 0, the
    /// Mouth's trigger; an enemy's Sensor; "Model" with the skeleton root, whose last nine children
    /// are the bones and whose child 9 is the head.
    /// </summary>
    public static T Creature<T>(string name, Transform parent, bool meatEater, bool sensor, float area = 0) where T : Creature
    {
        // The top object sits at Engine.beginningHeight in z. Everything else hangs from it or
        // from its Physics child.
        var top = Obj(name, parent, new Vector3(0, 0, Engine.beginningHeight));
        var creature = top.AddComponent<T>();
        // With an area, the physics body goes on areaLayer instead of creatureLayer. Setup's
        // matrix lets areaLayer meet meat and duck carrion.
        var physics = Obj("Physics", top.transform, layer: area > 0 ? areaLayer : creatureLayer);
        // The creature's transform field points at Physics, not at the top object. Code that moves
        // the creature through this field moves the physics child, while root (set at the end)
        // keeps the top.
        creature.transform = physics.transform;
        creature.rigidbody = physics.AddComponent<Rigidbody2D>();
        // The player's enemy area is its body's first collider, which Creature.Start leaves out of
        // those that Jumping, Wing and Digging switch off; on the same body it never meets the player.
        if (area > 0) Circle(physics, area, true);
        creature.capsuleCollider = physics.AddComponent<CapsuleCollider2D>();
        creature.capsuleCollider.size = new Vector2(1.6f, 3);
        // Body lies on the meat layer, which Setup lets meat mouths, both sensors, the area and
        // attacks meet.
        creature.body = Obj("Body", physics.transform, layer: Layer.GameObject.meat);
        creature.carrion = Circle<Carrion>(creature.body, 1);
        creature.carrion.creature = creature;
        creature.carrion.food = new Food();
        // The mouth sits 1.2 below the body's centre. Its layer follows the diet, so only food of
        // that kind reaches its trigger.
        var mouth = Obj("Mouth", creature.body.transform, new Vector3(0, -1.2f), meatEater ? Layer.GameObject.meatMouth : Layer.GameObject.plantMouth);
        Circle<Mouth>(mouth, 0.6f, true).creature = creature;
        // The sensor's trigger radius is 6. The cast yields null when T is not Enemy, so a sensor
        // on any other creature has no enemy set.
        if (sensor) Circle<Sensor>(Obj("Sensor", physics.transform, layer: meatEater ? meatSensorLayer : plantSensorLayer), 6, true).enemy = creature as Enemy;
        creature.model = Obj("Model", top.transform).transform;
        var skeleton = Obj("Skeleton", creature.model).transform;
        Obj("Spine", skeleton);
        // Bone i sits at y = 1.4 − 0.32·i, so Bone1 is at 1.08 and Bone8 at −1.16. Spine is child
        // 0, the bones are children 1 to 8, and the head added next becomes child 9.
        for (int i = 1; i <= 8; i++)
            Draw<Renderer>(Obj("Bone" + i, skeleton, new Vector3(0, 1.4f - i * 0.32f)), body, new Vector3(1.2f, 0.4f, 1));
        // The head at −1.6 lies below Bone8 at −1.16.
        var head = Obj("Head", skeleton, new Vector3(0, -1.6f));
        Draw<Renderer>(head, body, new Vector3(1, 0.6f, 1));
        creature.head = head.transform;
        creature.headAnimation = Anim(head, ("eat", 0.3f));
        // MouthPoint is the head's only child, so it is the head.GetChild(0) into which Enemy
        // instantiates the mouth.
        Obj("MouthPoint", head.transform, new Vector3(0, -0.4f));
        creature.root = top.transform;
        creature.meatEater = meatEater;
        // Health starts full at 100.
        creature.maxHealth = creature.health = 100;
        return creature;
    }

    /// <summary>
    /// Enemy n of its kind: two legs, and by turns plain, with clawed hands, with spiked hands or
    /// with a web spinner; some swim, resist poison or walk on webs.
    /// </summary>
    private static GameObject Enemy(int n, bool meatEater)
    {
        // The name carries the index: for example, MeatEater5 or PlantEater3.
        var enemy = Creature<Enemy>((meatEater ? "MeatEater" : "PlantEater") + n, root.transform, meatEater, true);
        var model = enemy.model;
        // Both legs are copies of the Normal leg, placed at x = −0.9 and 0.9. Each returns the
        // Animation its prefab got in BuildParts.
        enemy.legsAnimation = new[] { -1, 1 }.Select(side => Part("Normal", model, new Vector3(side * 0.9f, 0)).GetComponent<Animation>()).ToArray();
        // The mouth is copied into MouthPoint. mouths holds the meat mouth at index 0 and the
        // plant mouth at index 1.
        enemy.mouthAnimation = Object.Instantiate(mouths[meatEater ? 0 : 1], enemy.head.GetChild(0)).GetComponent<Animation>();
        enemy.claws = new List<Hand>();
        enemy.spikes = new List<Hand>();
        // Meat eaters cycle through four cases by n % 4: 0 has no ability, 1 Claw, 2 Shooting, 3
        // Cobweb. For example, n = 5 gives Claw and n = 7 gives Cobweb. Plant eaters never get an
        // ability.
        string ability = meatEater ? new[] { null, "Claw", "Shooting", "Cobweb" }[n % 4] : null;
        if (ability == "Claw" || ability == "Shooting")
            foreach (int side in new[] { -1, 1 })
            {
                // Instantiate remaps the copied Hand's parent to the copy's own Grip. The ability
                // part therefore sits at that grip's origin, and each hand is listed under claws
                // or spikes.
                var hand = Part("Hand", model, new Vector3(side * 0.8f, 0.6f)).GetComponent<Hand>();
                hand.child = Part(ability, hand.parent, Vector3.zero).transform;
                (ability == "Claw" ? enemy.claws : enemy.spikes).Add(hand);
            }
        if (ability == "Cobweb") Part("Cobweb", model, new Vector3(0, 1.2f));
        // A creature without an ability gets an empty array, never null.
        enemy.textAbilities = ability == null ? new string[0] : new[] { ability };
        // The tests run in order, so Swimming wins. Any enemy with n % 5 == 4 swims, otherwise n %
        // 7 == 6 gives Antidote. For example, meat eater 13 (13 % 5 = 3, 13 % 7 = 6) gets
        // Antidote. Among the rest, only plant eaters can walk on webs: plant eater 5 (5 % 3 = 2)
        // gets Spider, and meat eaters get an empty string.
        enemy.textPassiveAbility = n % 5 == 4 ? "Swimming" : n % 7 == 6 ? "Antidote" : meatEater ? "" : n % 3 == 2 ? "Spider" : "";
        return enemy.gameObject;
    }

    private static GameObject Part(string name, Transform parent, Vector3 position)
    {
        // A name missing from parts throws KeyNotFoundException.
        var go = Object.Instantiate(parts[name], parent);
        // Resetting the name drops Unity's "(Clone)" suffix, so the copy answers to the same name
        // as its prefab.
        go.name = name;
        go.transform.localPosition = position;
        return go;
    }

    // ---------- body parts, objects and lands

    private static void BuildParts()
    {
        // The order here sets the indexes Enemy relies on: the meat mouth first, the plant mouth
        // second.
        mouths = new[] { "MeatMouth", "PlantMouth" }.Select(n =>
        {
            var mouth = Obj(n, root.transform);
            Draw<Renderer>(mouth, part, new Vector3(0.6f, 0.4f, 0.4f));
            Anim(mouth, ("eat", 0.3f));
            return mouth;
        }).ToArray();
        // Every leg, hand and body part shares one size and the part material. An Animation is
        // added only when clips are given.
        GameObject Make(string name, string tag, params (string, float)[] clips)
        {
            var go = Obj(name, root.transform, tag: tag);
            Draw<Renderer>(go, part, new Vector3(0.6f, 1, 0.4f));
            if (clips.Length > 0) Anim(go, clips);
            return go;
        }
        // All six legs carry the same four clips and the "Leg" tag.
        legs = new[] { "Normal", "Running", "Jumping", "Digging", "Spider", "Swimming" }
            .Select(n => Make(n, "Leg", ("walk", 1), ("swim", 1), ("dig", 0.7f), ("jump", 0.5f))).ToArray();
        hands = new[] { "Hand", "Tail" }.Select(n =>
        {
            var go = Make(n, "Untagged", ("stand", 1), ("meleeAttack", 0.5f), ("rangeAttack", 0.5f));
            // The Grip at y −0.5 is where Enemy attaches a hand's claw or spike.
            go.AddComponent<Hand>().parent = Obj("Grip", go.transform, new Vector3(0, -0.5f)).transform;
            return go;
        }).ToArray();
        bodyParts = new[]
        {
            Make("Claw", "Claw"), Make("Shooting", "Spike"), Make("Eye", "Eye"), Make("Fly Eye", "Eye"),
            Make("Snake Eye", "Eye"), Make("Spider Eye", "Eye"), Make("Cobweb", "Cobweb", ("spin", 0.5f)),
            Make("Wing", "Wing", ("fold", 1), ("fly", 1)), Make("Sonar", "Untagged")
        };
        // The keys are prefab names, so names must stay unique across legs, hands and body parts,
        // or ToDictionary throws on the duplicate.
        parts = legs.Concat(hands).Concat(bodyParts).ToDictionary(p => p.name);
    }

    private static void BuildObjects()
    {
        meat = Obj("Meat", root.transform, layer: Layer.GameObject.meat);
        // A solid circle, not a trigger, with radius 0.5, on the meat layer.
        var meatScript = Circle<Meat>(meat, 0.5f);
        meatScript.food = new Food();
        meatScript.gameObject = meat;
        // The drag of 4 slows the meat to a stop after it is pushed.
        meat.AddComponent<Rigidbody2D>().drag = 4;

        cobweb = Obj("Cobweb", root.transform, layer: attackLayer);
        var web = Circle<Spiderweb>(cobweb, 1.5f, true);
        (web.gameObject, web.transform, web.circleCollider) = (cobweb, cobweb.transform, cobweb.GetComponent<CircleCollider2D>());

        round = Obj("Round", root.transform, layer: attackLayer);
        var roundScript = Circle<Round>(round, 0.3f, true);
        (roundScript.gameObject, roundScript.transform) = (round, round.transform);

        clawCollider = Obj("ClawCollider", root.transform, layer: attackLayer);
        // The claw collider is a trigger of radius 0.6 and starts disabled.
        Circle(clawCollider, 0.6f, true).enabled = false;

        // The sonar covers the full 1920 × 1080 screen and starts inactive.
        sonarController = Ui("Sonar", root.transform, width: 1920, height: 1080);
        sonarController.SetActive(false);
        var sonar = sonarController.AddComponent<SonarController>();
        sonar.canvasGroup = sonarController.AddComponent<CanvasGroup>();
        sonar.iconPrefab = Ui("SonarIcon", root.transform, width: 40, height: 40);
        sonar.iconPrefab.AddComponent<Image>().sprite = Icon("Danger");
        sonar.transform = sonarController.transform;
        (sonar.dangerous, sonar.notDangerous) = (Icon("Danger"), Icon("Food"));

        poisonEffect = Obj("PoisonEffect", root.transform);
        poisonEffect.AddComponent<ParticleSystem>();
        healthBar = Obj("HealthBar", root.transform);
        // The fill is 3.2 wide and 0.3 high.
        Draw<SpriteRenderer>(Obj("Fill", healthBar.transform), part, Vector3.one).size = new Vector2(3.2f, 0.3f);
        enemySound = Obj("EnemySound", root.transform);
        enemySound.AddComponent<AudioSource>();
        plug = Obj("Plug", root.transform);
        plug.AddComponent<Plug>();
        creatureCollider = Obj("CreatureCollider", root.transform);
        // A 3D box, unlike the 2D colliders elsewhere, sized 3 × 4 × 4.
        creatureCollider.AddComponent<BoxCollider>().size = new Vector3(3, 4, 4);
        // The slider is only 4 wide, because the body shape editor places its sliders in world
        // units.
        slider = Ui("Slider", root.transform, width: 4, height: 0.4f);
        slider.AddComponent<MySlider>();
        Ui("Marker", slider.transform, width: 0.3f, height: 0.5f);
    }

    /// <summary>The five lands: soil and water tiles, a mountain, a bush and a fruit tree, a rock.</summary>
    private static void BuildLands()
    {
        var soil = Obj("Soil", root.transform);
        Draw<Renderer>(soil, part, new Vector3(2, 2, 0));
        var water = Obj("Water", root.transform, layer: Layer.GameObject.water);
        Draw<Renderer>(water, part, new Vector3(2, 2, 0));
        // Only water gets a collider, a 2 × 2 box matching its tile. Soil has only a renderer.
        water.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
        var mountain = Obj("Mountain", root.transform, layer: 15);
        Circle(mountain, 1);
        var rock = Obj("Rock", root.transform);
        Circle(rock, 0.8f);
        var bush = Plant<Bush>("Bush", 0.8f);
        // Fruit does not appear in any land's lists. It is reached only through the fruit tree's
        // fruit field.
        var fruit = Plant<Fruit>("Fruit", 0.5f);
        var tree = Obj("FruitTree", root.transform);
        Circle<FruitTree>(tree, 0.8f).fruit = fruit;
        var mushroom = Obj("Mushroom", root.transform);
        // All five lands share the same tile, mountain, food and object prefabs. Only the name and
        // a separate white texture differ between them.
        lands = new[] { "Meadow", "Forest", "Swamp", "Desert", "Tundra" }.Select(name => new Land
        {
            Name = name, texture = White(), grounds = new[] { soil, water }, mountain = mountain,
            food = new[] { bush, tree }, environment = new[] { rock }, interactiveObjects = new[] { mushroom }
        }).ToArray();
    }

    private static GameObject Plant<T>(string name, float radius) where T : Plant
    {
        // The plant layer is the one Setup lets plant mouths and plant sensors meet.
        var go = Obj(name, root.transform, layer: Layer.GameObject.plant);
        var plant = Circle<T>(go, radius, true);
        plant.food = new Food();
        plant.animation = Anim(go, ("grow", 1));
        // Circle<T> returns the script, so the trigger collider it added is fetched here.
        plant.collider = go.GetComponent<CircleCollider2D>();
        plant.transform = go.transform;
        return go;
    }
}
