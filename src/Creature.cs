using Script;
using Script.Library.Ability;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Creatures are elements of the scene that fulfill the defined behavior.
/// They by themselves only can move with using legs. There is not limitation in altering with it.
/// You can make it the player character, NPC or pack of monsters.
/// </summary>
public class Creature : MonoBehaviour
{
    //Data
    [Header("Data")]
    public float maxHealth;
    //State
    [Header("State")] 
    public float health;
    public bool meatEater;
    public float size;
    [System.NonSerialized]
    public float speed = 10;
    public bool rotationBlock;
    public int startSize;
    public float speedController = 1;
    public bool swim;
    public float stamina = 100; 
    public bool untouchable = false;
    public bool webWalker = false;
    //Requirement
    [Header("Requirement")]
    public new CapsuleCollider2D capsuleCollider;
    public Carrion carrion;
    public GameObject body;
    public new Transform transform;
    public Transform model;
    public new Rigidbody2D rigidbody;
    public Transform root;
    //Body parts
    [Header("Body Parts")]
    public Transform head;
    //Animation
    public Animation headAnimation;
    public Animation[] legsAnimation;
    public Animation mouthAnimation;
    //Ability's controller
    public Ability[] abilities;
    public Ability ability;
    public MovementAbility movementAbility;
    private bool isAbilityLocked;
    //Others
    private Collider2D[] allColliders;
    [HideInInspector]
    public Vector2 currentDirection;
    private int defaultLayer;
    private int pertitentSize;
    private Vector2 lastAbilityPosition;
    //Enumerator controller
    private bool staminaCharging;
    private bool isPlayingLegsAnimation;
    protected bool swimming;
    //Other
    private float posZ;
    private float animateHeight = Engine.beginningHeight;
    protected Transform healthBarParent;
    public static GameObject poisonEffect;
    [HideInInspector]
    public float poisonResistence = 1;
    private int poisoningSeverity = -1;
    private uint animateHeightId;

    /// <summary>
    /// This method is executed during the first frame
    /// </summary>
    private void Start()
    {
        // Passing zero recomputes pertitentSize, posZ and both scales from the serialized size and
        // startSize before maxHealth reads GetSize.
        SetSize(0);
        //Settings of creature (center of size, default layer, list of all colliders)
        maxHealth = 100 + Engine.healthPerSize * GetSize();
        health = maxHealth;
        defaultLayer = body.layer;
        List<Collider2D> colliders = new List<Collider2D>();
        transform.GetComponentsInChildren(colliders);
        // Drops the first collider found, which is taken to be the creature's own root collider,
        // so EnableAllColliders leaves that one untouched.
        colliders.RemoveAt(0);
        allColliders = colliders.ToArray();
        //Update position
        SetPosition(GetPosition());
    }

    /// <summary>
    /// It starts chosen ability
    /// </summary>
    /// <param name="ability"></param>
    public void ActiveAbility(Ability ability)
    {
        // A second activation of an ability already in use is a request to cancel it; it ends only
        // if Cancel agrees.
        if (ability.IsInUse())
        {
            if (ability.Cancel())
                EndAbility(ability);
        }
        else if (!isAbilityLocked || ability.priority == 0)
        {
            if (ability.Check())
            {
                // Stored so that Drown can put the creature back where its last ability started.
                lastAbilityPosition = GetPosition();
                ability.Begin();
            }
        }
    }

    /// <summary>
    /// It starts ability that has asigned ID.
    /// </summary>
    /// <param name="id">ID of the ability to active</param>
    public void ActiveAbility(int id)
    {
        ActiveAbility(abilities[id]);
    }

    /// <summary>
    /// Lock all inputs to the ability's control
    /// </summary>
    public void LockAbilities()
    {
        isAbilityLocked = true;
        // Toggles the current ability: an ability in use is offered a cancel, an idle one may
        // start if its priority is 0.
        if (ability != null)
            ActiveAbility(ability);
    }

    /// <summary>
    /// It ends a selected ability
    /// </summary>
    /// <param name="ability">Ability to end</param>
    public void EndAbility(Ability ability)
    {
        ability.End();
    }

    /// <summary>
    /// Unlock all inputs to the ability's control
    /// </summary>
    public void UnlockAbilities()
    {
        isAbilityLocked = false;
    }

    /// <summary>
    /// Assigns values so that the legs alternate properly
    /// </summary>
    private void AssignLegsAnimation()
    {
        // Offsets half of the legs by half a walk cycle so neighbouring legs alternate. The index
        // runs 1, 2, 5, 6, 9... as step swaps between 1 and 3.
        int half = legsAnimation.Length / 2;
        float big = legsAnimation[0]["walk"].length;
        float small = big / 2;
        
        int step = 1;
        int index = 1;
        for (int i = 0; i < half; i++)
        {
            AnimationState animationState = legsAnimation[index]["walk"];
            animationState.time = small;
            index += step;
            step = (step + 2) % 4;
        }
    }

    /// <summary>
    /// Changes speed of the walking animation
    /// </summary>
    /// <param name="speed"></param>
    public void ChangeLegsAnimationSpeed(float speed)
    {
        // Makes sure the legs are playing before their speed is set; this does nothing if they
        // already are.
        StartLegsAnimation();
        foreach (var leg in legsAnimation)
        {
            leg["walk"].speed = speed;
        }
    }

    /// <summary>
    /// Stop - play in the animation.
    /// </summary>
    /// <param name="animation"></param>
    public void OverwriteAnimation(Animation animation)
    {
        animation.Stop();
        animation.Play();
    }

    /// <summary>
    /// Starts an animation of the legs for moving
    /// </summary>
    public void StartLegsAnimation()
    {
        if (isPlayingLegsAnimation)
            return;
        isPlayingLegsAnimation = true;
        AssignLegsAnimation();
        foreach (var leg in legsAnimation)
        {
            leg.Play();
        }
    }

    /// <summary>
    /// Starts an animation of the legs for moving
    /// </summary>
    public void StartLegsAnimation(string name)
    {
        foreach (var leg in legsAnimation)
        {
            if (leg[name])
                leg.Play(name);
            else
                leg.Stop();
        }
        // Clearing the flag lets the next StartLegsAnimation call restart the walk cycle after
        // this named animation.
        isPlayingLegsAnimation = false;
    }

    /// <summary>
    /// Stops the animation of the legs
    /// </summary>
    public void StopLegsAnimation()
    {
        if (!isPlayingLegsAnimation)
            return;
        isPlayingLegsAnimation = false;
        foreach (var leg in legsAnimation)
        {
            leg.Stop();
        }
    }

    /// <summary>
    /// Plays a sound that has been defined in specific class
    /// </summary>
    public virtual void PlaySound()
    {

    }

    /// <summary>
    /// Turns the visibility of creature off
    /// </summary>
    public void HideBody()
    {
        SetVisibilityOfBody(false);
    }

    /// <summary>
    /// Smoothly lifts the body of the creature
    /// </summary>
    /// <param name="height">Target height to lift</param>
    /// <param name="ability">Ability, the animation is connected to, that will be end after the aniamtion.</param>
    public void LiftBody(float height, Ability ability = null)
    {
        StartCoroutine(AnimateLiftingOfTheBody(height, ability));
    }

    /// <summary>
    /// Smoothly update the height of the creature's body
    /// </summary>
    /// <param name="height">Target height</param>
    /// <returns></returns>
    private IEnumerator AnimateLiftingOfTheBody(float height, Ability ability)
    {
        // Each lift gets a new id; an older coroutine sees a newer id after its yield and stops,
        // so only the latest lift moves the body.
        uint id = ++animateHeightId;
        float diffrence = height - animateHeight;
        // The body moves at 4 units per second, so going from -0.8 to 0.3 takes 1.1 / 4 = 0.275 s.
        // When the height is unchanged the duration is zero and the loop is skipped.
        float duration = diffrence.Abs() / Engine.liftSpeed;
        float stage = duration;
        while (stage > 0)
        {
            stage -= Time.deltaTime;
            // The height goes from the old value to the target as stage falls from duration to
            // zero.
            animateHeight = height - diffrence * (stage / duration);
            GetLiftingEffect(root);
            yield return Info.wait;
            if (id != animateHeightId)
                yield break;
        }
        animateHeight = height;
        GetLiftingEffect(root);
        // The tied ability ends only when the lift finishes; a lift cut short by a newer one never
        // ends it.
        if (ability != null)
            EndAbility(ability);
    }

    private void GetLiftingEffect(Transform transform)
    {
        Vector3 position = transform.localPosition;
        position.z = animateHeight;
        transform.localPosition = position;
    }

    /// <summary>
    /// Changes visibility of the model
    /// </summary>
    /// <param name="visible">The value of the model's activation.</param>
    private void SetVisibilityOfBody(bool visible)
    {
        model.gameObject.SetActive(visible);
    }

    /// <summary>
    /// Turns visibility of the model on
    /// </summary>
    public void ShowBody()
    {
        SetVisibilityOfBody(true);
        StartLegsAnimation();
    }

    /// <summary>
    /// Moves character in selected direction
    /// </summary>
    /// <param name="direction">Direction for the character to move</param>
    public void Move(Vector2 direction)
    {
        currentDirection = direction;
        // The movement ability may rewrite currentDirection, which is why direction is read back
        // from it afterwards.
        if (movementAbility != null)
        {
            if (movementAbility.IsMovementAvailable() == true)
            {
                movementAbility.Movement();
            }
        }
        direction = currentDirection;
        rigidbody.velocity = direction * (speed * speedController);
        // The model follows the physics transform a quarter of the way each call, which smooths
        // its motion.
        Vector3 position = Vector3.Lerp(model.position, transform.position, 0.25f);
        model.position = position;
        model.rotation = Quaternion.Lerp(model.rotation, transform.rotation, 0.25f);
        if (healthBarParent)
        {
            // Puts the health bar one unit lower in z than the model.
            position.z--;
            healthBarParent.position = position;
        }
        // A zero direction skips rotation, so an idle creature keeps its heading.
        if (rotationBlock || direction.magnitude == 0)
            return;
        Rotate(direction);
    }

    /// <summary>
    /// Turns a rigidbody and a model towards, where the creature is moving
    /// </summary>
    /// <param name="direction">Direction, to the where the creature has to rotate</param>
    private void Rotate(Vector2 direction)
    {
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        // The +90 offset lines the sprite up with the movement angle; 0.15 is how far it turns
        // toward that angle each call.
        rigidbody.rotation = Mathf.LerpAngle(rigidbody.rotation, angle + 90, 0.15f);
    }

    /// <summary>
    /// It's overwritten below for specific classes
    /// </summary>
    /// <param name="food"></param>
    /// <param name="size"></param>
    public virtual void Eat(Food food, float size)
    {
        // Compared after healing to see whether eating changed the integer size, so aggressors can
        // be told.
        int size_before = pertitentSize;
        SetHealth(Engine.healthPerUnit * size);
        if(food.poison)
        {
            Poison(Engine.durationOfFoodPoisoning);
        }
        if (size_before != pertitentSize)
        {
            CreatureController.SendInformationToAggressors(carrion);
        }
        PlaySound();
    }

    public void RestoreDefaultLayer()
    {
        body.layer = defaultLayer;
    }

    /// <summary>
    /// It's called on death that generates meat elements around the point of the body
    /// </summary>
    private void CreateRemains()
    {
        // A creature of size 2 drops 5 pieces of meat.
        int n = GetSize() + 3;
        Vector3 position = GetPosition();
        position.z = 0;
        for (int i = 0; i < n; i++)
        {
            GameObject meat = Instantiate(Info.meat, position, Quaternion.identity);
            meat.GetComponent<Rigidbody2D>().velocity = Main.RandomNormalizedVector2() * 10;
        }
    }

    /// <summary>
    /// Destroys the model after death
    /// </summary>
    public virtual void Death()
    {
        Destroy(body);
    }

    /// <summary>
    /// Does damage to creature. If it's dead, calls the "Death" method
    /// </summary>
    /// <param name="value">Amount of damage that is going to be done.</param>
    public virtual void SetHealth(float value)
    {
        health += value;
        // Damage or healing also shrinks or grows the body by one hundredth of the value. For
        // example, -10 health gives -0.1 size.
        SetSize(value * Engine.sizePerUnit);
        if (health <= 0)
        {
            // Only enemies leave meat when they die.
            if (IsEnemy())
                CreateRemains();
            Death();
        }
        else if (health > maxHealth)
            health = maxHealth;
    }

    /// <summary>
    /// Stops the creature from moving parts. The body is going to be static.
    /// </summary>
    public void BeginBlockingMovement()
    {
        speedController = 0;
        rotationBlock = true;
        rigidbody.bodyType = RigidbodyType2D.Kinematic;
    }

    /// <summary>
    /// Unlocks the creature's movement
    /// </summary>
    public void EndBlockingMovement()
    {
        speedController = 1;
        rotationBlock = false;
        rigidbody.bodyType = RigidbodyType2D.Dynamic;
    }

    /// <summary>
    /// Applies the poison to creature
    /// </summary>
    private IEnumerator BeginPoisoning(int duration)
    {
        // With resistance 1 the poison runs 6 ticks. A poison of length d starts severity at 6 -
        // d, so 6 ticks of -10 health are counted up from there to 6.
        int fullDuration = (int)(6 * poisonResistence);
        int startValue = fullDuration - duration;
        duration = fullDuration;
        WaitForSeconds wait = new WaitForSeconds(1);
        // Marks the creature's carrion as poisonous while the poison lasts, so whatever eats it
        // gets poisoned too.
        carrion.food.poison = true;
        GameObject effect = Instantiate(poisonEffect, model);

        poisoningSeverity = startValue;
        while (poisoningSeverity < duration)
        {
            yield return wait;
            SetHealth(-10f);
            poisoningSeverity++;
        }
        carrion.food.poison = false;
        poisoningSeverity = -1;

        effect.GetComponent<ParticleSystem>().Stop();
        Destroy(effect, 2);
    }

    public bool IsResistantToPoison(Food food)
    {
        return food.poison == false || poisonResistence == 0;
    }

    /// <summary>
    /// Tries to apply the poison to creature. Things can change with the immunity.
    /// </summary>
    public void Poison(int duration)
    {
        // A resistance of zero means full immunity.
        if (poisonResistence == 0)
            return;
        duration = (int)(duration * poisonResistence);
        if (poisoningSeverity < 0)
        {
            StartCoroutine(BeginPoisoning(duration));
        }
        else
        {
            // Poisoning again while already poisoned lowers the severity, which adds ticks, but
            // never below 0. That caps the run at the full length.
            poisoningSeverity -= duration;
            if (poisoningSeverity < 0)
                poisoningSeverity = 0;
        }
    }

    /// <summary>
    /// Disables the main rigidbody
    /// </summary>
    public void DisableRigidbody()
    {
        SetRigidbodyState(false, 16);
    }

    public void EnableAllColliders(bool enable)
    {
        foreach (Collider2D collider in allColliders)
        {
            collider.enabled = enable;
        }
    }

    /// <summary>
    /// Enables the main rigidbody
    /// </summary>
    public void EnableRigidbody()
    {
        SetRigidbodyState(true, defaultLayer);
    }

    /// <summary>
    /// Changes the state of rigidbodies
    /// </summary>
    /// <param name="enable">Rigidbodies will be enabled</param>
    /// <param name="layer">Selected layer for the creature's main body</param>
    private void SetRigidbodyState(bool enable, int layer)
    {
        body.layer = layer;
        EnableAllColliders(enable);
    }

    /// <summary>
    /// Returns the size of the creature.
    /// </summary>
    /// <returns>Size of selected creature.</returns>
    public int GetSize()
    {
        return pertitentSize;
    }

    /// <summary>
    /// Changes the size of the body
    /// </summary>
    /// <param name="value">Value which is added to the size</param>
    private void SetSize(float value)
    {
        // The fraction stays within 0 to 1, so the integer size only ever goes from startSize to
        // startSize + 1.
        size = Mathf.Clamp01(size + value);
        pertitentSize = startSize + (int)size;

        float factor = size + startSize;
        // Negative factors are halved a second time. For example, size 0.5 with startSize 1 gives
        // factor 0.75, which means scale 1.75 and posZ of about -0.545.
        factor = 0.5f*(factor < 0 ? factor * 0.5f : factor);
        posZ = factor * -0.726f;
   
        transform.localScale = Vector3.one * (1 + factor);
        model.localScale = Vector3.one * (1 + factor);
    }

    /// <summary>
    /// Corutine. Charges a creature's stamina to value of max.
    /// </summary>
    private IEnumerator ChargeStamina()
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        // Starts above zero so the loop runs at least once.
        float diffrence = 100;
        staminaCharging = true;
        while (diffrence > 0)
        {
            yield return wait;
            diffrence = Engine.maxStamina - stamina;
            // Regains at most 5 stamina per second, and less when close to 100. It stops once
            // stamina reaches 100.
            if (diffrence > 5)
                diffrence = 5;
            SetStamina(diffrence * Time.deltaTime);
        }
        staminaCharging = false;
    }

    /// <summary>
    /// Restores the stamina. If it's necessary, executes the charge method.
    /// </summary>
    public virtual void SetStamina(float value)
    {
        stamina += value;
        if (staminaCharging == false && stamina < Engine.maxStamina)
            StartCoroutine(ChargeStamina());
    }

    /// <summary>
    /// Does damage if the creature is swimming.
    /// </summary>
    private void Drown()
    {
        SetHealth(-30);
        SetPosition(lastAbilityPosition);
    }

    public virtual void EnableSwimming(int level)
    {
        swim = true;
        // Also becomes the default layer, so RestoreDefaultLayer and EnableRigidbody keep the
        // swimming layer.
        this.defaultLayer = this.body.layer = Layer.GameObject.duck;
        // Swim speed factor: level 0 gives 0.7, level 1 gives 1.0.
        StartCoroutine(Swimming(0.7f + level * 0.3f));
    }

    /// <summary>
    /// Tests water and returns if the creature is swimming
    /// </summary>
    /// <returns></returns>
    private bool IsSwimming()
    {
        return Physics2D.OverlapCircle(GetPosition(), 0.4f, Layer.water);
    }

    /// <summary>
    /// Coroutine. Tests and does special actions if the creature is swiming
    /// </summary>
    /// <param name="speed"></param>
    private IEnumerator Swimming(float speed)
    {
        while (true)
        {
            yield return Engine.swimmingTester;
            // Entering water is not checked while a lift away from ground height is in progress or
            // finished; leaving water is always checked.
            if (animateHeight != Engine.beginningHeight && !swimming)
                continue;
            if (swimming != IsSwimming())
            {
                swimming = !swimming;
                if (swimming)
                {
                    LockAbilities();
                    LiftBody(0.3f);
                    this.speedController = speed;
                    StartLegsAnimation("swim");
                }
                else
                {
                    LiftBody(Engine.beginningHeight);
                    StartLegsAnimation();
                    speedController = 1;
                    UnlockAbilities();
                }
            }
        }
    }

    /// <summary>
    /// If it's neccesary, tries to drown the creature
    /// </summary>
    public void TryDrown()
    {
        if (swim == false && IsSwimming() == true)
        {
            Drown();
        }
    }

    /// <summary>
    /// It gets the length of the shaped body in the direction of the front of the creature
    /// </summary>
    /// <returns>Length of the creature's body</returns>
    public float GetHalfOfBodySize()
    {
        return capsuleCollider.size.y * 0.5f * model.localScale.x;
    }

    /// <summary>
    /// This method gets the direction, which the creature is oriented to.
    /// </summary>
    /// <returns>Normalized direction of the creature</returns>
    public Vector2 GetNormalizedDirection()
    {
        // Scaling by 1000 before normalizing keeps very small directions from normalizing to zero.
        // With no direction the creature faces opposite its model's up.
        return (currentDirection.magnitude == 0) ? -(Vector2)model.up : (currentDirection * 1000).normalized;
    }

    /// <summary>
    /// It returns the position of the model.
    /// </summary>
    /// <returns>Position of model.</returns>
    public Vector3 GetPosition()
    {
        return model.position;
    }

    /// <summary>
    /// It gets the point in the side where the creature is facing and is distant from the center of the model in size of the length of the size of the creature.
    /// </summary>
    /// <param name="bonus">It gets a bonus to the size of distance from the center. It's useful in web system.</param>
    /// <returns>It point in the direction of the front of the creature</returns>
    public Vector3 GetPositionOfTheEndOfTheBody(float bonus = 0)
    {
        return model.position + model.up * (GetHalfOfBodySize() + bonus);
    }

    /// <summary>
    /// It updates position of the creature
    /// </summary>
    /// <param name="position">Position to update</param>
    public void SetPosition(Vector3 position)
    {
        // Uses posZ from the last SetSize rather than the given z.
        var vector = new Vector3(position.x, position.y, posZ);
        model.localPosition = vector;
        transform.localPosition = vector;
    }

    /// <summary>
    /// Rotate the creature. 360 max and 0 min in degrees.
    /// </summary>
    /// <param name="z">New angle.</param>
    public void SetRotation(float z)
    {
        rigidbody.rotation = z;
        model.rotation = Quaternion.Euler(0, 0, z);
    }

    /// <summary>
    /// If the creature has died, it sends information about death to creature controller.
    /// </summary>
    private void OnDestroy()
    {
        // Runs on any destroy, not only death, so aggressors stop tracking this carrion.
        CreatureController.WipeAggressorsInformation(carrion);
    }

    public virtual bool IsEnemy()
    {
        return false;
    }
}
