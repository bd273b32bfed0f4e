/*
 * A projectile that Begin arms with its shooter, Data and velocity. It hurts, and may poison, the
 * first other creature it touches, then destroys itself; otherwise it is removed after five
 * seconds.
 */
using static Script.Library.Ability.Shooting;
using UnityEngine;

public class Round : MonoBehaviour
{
    public new GameObject gameObject;
    public new Transform transform;
    private Creature creature;
    private Data data;
    private Vector3 direction;
    private const int lifeTime = 5;

    public void Begin(Creature creature, Data data, Vector3 direction)
    {
        this.data = data;
        this.creature = creature;
        this.direction = direction;
        Destroy(gameObject, lifeTime);
    }

    private void Update()
    {
        // direction is not normalised, so its length is the speed in units per second.
        transform.position += direction * Time.deltaTime;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        Creature creature = Info.GetCreatureFromMeat(collision);
        // Colliders with no creature, and the shooter itself, are passed through.
        if(creature == null || this.creature == creature)
        {
            return;
        }
        creature.SetHealth(-data.damage);
        if(data.poison)
        {
            creature.Poison(Engine.durationOfSpikePoisoning);
        }
        Destroy(gameObject);
    }
}
