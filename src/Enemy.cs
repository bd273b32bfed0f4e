/*
 * Drives an enemy creature each frame. It moves along a stored direction and raycasts ahead; when
 * blocked, it tries the sides and forward in random order. It steers toward food or away from
 * danger when GoEat or RunAway is called. Begin places and faces the enemy, picks its first
 * direction, and builds its abilities through CreatureLoader by pointing that class's static
 * creature, claws and spikes at this enemy. Health changes create, resize or remove a bar shown
 * under root.
 */
using System.Collections.Generic;
using UnityEngine;
using Script.Library.Ability;

/// <summary>
/// Used to control enemies
/// </summary>
public class Enemy : Creature
{
    [Header("Enemy - State")]
    public Vector2 direction;
    public IFood target;

    public string[] textAbilities;
    public string textPassiveAbility;
    public List<Hand> claws;
    public List<Hand> spikes;


    // health bar
    Transform healthBar;
    SpriteRenderer spriteRenderer;

    /// <summary>
    /// The normal look-ahead is 4; GoEat shortens it to 2 and EndEat restores it.
    /// </summary>
    const int constRayDistance = 4;
    int rayDistance = constRayDistance;
    /// <summary>
    /// EnableSwimming changes this to the ground layer, so swimming enemies test against ground
    /// instead of terrain.
    /// </summary>
    int layer = Layer.terrain;

    /// <summary>
    /// A prefab shared by all enemies. It must be assigned before any enemy first loses health.
    /// </summary>
    public static GameObject healthBarObject;


    public void Begin(Vector3 position)
    {
        SetPosition(position);

        var rot = 0f;
        // In the game scene the enemy faces the player. Example: a player straight to the right
        // gives atan2 0°, so rot is 90.
        if (Scene.current == SceneName.Game)
        {
            Vector3 track = Library.player.GetPosition() - position;
            rot = Mathf.Atan2(track.y, track.x) * Mathf.Rad2Deg + 90;
        }
        else rot = Random.Range(0, 360);
        SetRotation(rot);

        Transform t = Info.emptyTransform;
        // The shared Info.emptyTransform is used only as a scratch rotation.
        t.rotation = Quaternion.Euler(0, 0, rot - 135);
        float rand = Random.value;
        // t.right points at rot - 135° and t.up at rot - 45°, so the blend lies within the 90°
        // wedge centred on rot - 90, which is the direction to the player in the game scene. The
        // result is not normalised: rand 0.5 gives a length of about 0.71.
        direction = rand * t.right + (1 - rand) * t.up;

        int count = textAbilities.Length;
        // The passive starts at level 0; active abilities use Info.enemyAbilityLevel.
        Progress.Ability passiveAbility = new Progress.Ability(textPassiveAbility, 0);
        Progress.Ability[] abilities = new Progress.Ability[count];
        for (int i = 0; i < count; i++)
            abilities[i] = new Progress.Ability(textAbilities[i], Info.enemyAbilityLevel);

        // im not sure if i should add "this" parameter or creature should be "static" too...
        CreatureLoader.claws = claws;
        CreatureLoader.spikes = spikes;

        // ApplyAbilities reads and fills CreatureLoader.creature.abilities, so this enemy must be
        // set as the loader's creature first.
        CreatureLoader.creature = this;
        CreatureLoader.ApplyAbilities(abilities, passiveAbility);

        // ApplyAbilities leaves one ability per name in textAbilities, in the same order.
        for (int i = 0; i < count; i++)
            this.abilities[i].AssignEnemyAbility(this);


        // Each call to Begin multiplies speed again.
        speed *= Engine.enemySlowdown;
        StartLegsAnimation();
    }


    void Update()
    {
        // While paused, nothing is chased, tested or moved.
        if (Info.pause) return; // ??? don't know why, but it's necesary

        // Only meat eaters keep a target, so only they re-aim each frame at food that moves.
        // Others follow the direction GoEat set once.
        if (meatEater && target != null)
        {
            SetFollowingDirection();
        }

        // If every direction is blocked, GetNewDirection leaves direction unchanged and the enemy
        // still moves along it.
        if (CastRay(direction))
            GetNewDirection();

        Move(direction);
    }

    public override void PlaySound()
    {
        if (meatEater) Library.controller.PlayEnemySound(GetPosition());
    }


    /// <summary>
    /// The ray grows with scale: at localScale.x 0.5 the normal look-ahead is 2 units.
    /// </summary>
    bool CastRay(Vector2 direction) => 
        Physics2D.Raycast(rigidbody.position, direction, rayDistance * transform.localScale.x, layer);


    /// <summary>
    /// Randomize new direction if the enemy is on collision with something
    /// </summary>
    void GetNewDirection()
    {
        // The candidates are right, left and forward relative to the current facing, never
        // backward.
        Vector2[] actions = new Vector2[]
        {
            transform.right,
            -transform.right,
            transform.up
        };
        // Shuffling makes the first free candidate a random choice.
        actions.Shuffle();

        for (int i = 0; i < 3; i++)
        {
            if (IsDirectionAvailable(actions[i]))
                return;
        }
    }
    bool IsDirectionAvailable(Vector2 direction)
    {
        if (CastRay(direction)) return false;

        this.direction = direction;
        // Turning away drops any target and restores the normal look-ahead.
        EndEat();
        return true;
    }


    /// <summary>
    /// Changes moving direction away from the target
    /// </summary>
    public void RunAway(IFood target)
    {
        // target is kept, so a meat eater that still has one is turned back toward it on the next
        // Update.
        direction = (rigidbody.position - target.GetPosition()).normalized;
    }

    public override void Eat(Food food, float size)
    {
        base.Eat(food, size);
        EndEat();
    }

    public void EndEat()
    {
        target = null;
        rayDistance = constRayDistance;
    }

    /// <summary>
    /// Changes moving direction towards the target
    /// </summary>
    public void GoEat(IFood target)
    {
        // Plant eaters do not store the target, but they still get the shorter look-ahead and one
        // turn toward the food.
        if (meatEater) this.target = target;
        rayDistance = 2;
        SetFollowingDirection(target);
    }
    void SetFollowingDirection() => SetFollowingDirection(target);
    void SetFollowingDirection(IFood target)
    {
        direction = (target.GetPosition() - rigidbody.position).normalized;
    }


    public override void SetHealth(float value)
    {
        base.SetHealth(value);
        // A damaged enemy creates its bar once and resizes it on each change; full health destroys
        // the bar. The destroyed bar tests false, so the next damage creates it again.
        if (health < maxHealth)
        {
            if (!healthBar) CreateHealthBar();
            UpdateHealthBar();
        }
        else if (healthBar) Destroy(healthBarParent.gameObject);
    }

    void CreateHealthBar()
    {
        healthBarParent = Instantiate(healthBarObject, root).transform;
        healthBar = healthBarParent.GetChild(0);
        spriteRenderer = healthBar.GetComponent<SpriteRenderer>();
    }

    void UpdateHealthBar()
    {
        float percentage = health / maxHealth;
        // Example at 50% health: the width is 1.6 and the bar moves to x = -0.8, so its left edge
        // stays where a full bar starts.
        spriteRenderer.size = new Vector2(3.2f * percentage, spriteRenderer.size.y);
        healthBar.localPosition = new Vector3(-3.2f * (1 - percentage) * 0.5f, 0);
    }

    /// <summary>
    /// Enemies ignore stamina changes.
    /// </summary>
    public override void SetStamina(float value)
    {

    }

    public override void EnableSwimming(int level)
    {
        base.EnableSwimming(level);
        // The ray layer follows the swimming setting (see the layer field).
        layer = Layer.ground;
    }

    public override bool IsEnemy() => true;
}
