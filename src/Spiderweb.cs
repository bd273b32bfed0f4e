/*
 * Begin scales a web from Data and places it just past a creature's front. The web removes itself
 * after data.timeOfLife unless it has caught something. The first creature without webWalker to
 * enter is locked for data.duration, then freed if it still exists, and the web is destroyed.
 */
using static Script.Library.Ability.Cobweb;
using System.Collections;
using UnityEngine;

public class Spiderweb : MonoBehaviour
{
    //Requirement
    [Header("Requirement")]
    public new GameObject gameObject;
    public new Transform transform;
    public CircleCollider2D circleCollider;
    private bool activated;
    private Data data;
    private const float posZ = 0.004f;

    public void Begin(Creature creature, Data data)
    {
        this.data = data;
        transform.localScale = data.scale;
        // The collider's x extent is the bonus, so the web sits that far beyond the body's front.
        Vector3 position = creature.GetPositionOfTheEndOfTheBody(circleCollider.bounds.extents.x);
        position.z = posZ;
        transform.position = position;
        Invoke(nameof(TryDestroy), data.timeOfLife);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!activated)
        {
            Creature creature = Info.GetCreatureFromMeat(collision);
            if (creature && !creature.webWalker)
            {
                StartCoroutine(Trap(creature));
            }
        }
    }

    private IEnumerator Trap(Creature creature)
    {
        activated = true;
        // activated blocks triggers until the deferred collider removal takes effect.
        Destroy(circleCollider);
        creature.LockAbilities();
        creature.BeginBlockingMovement();
        yield return new WaitForSeconds(data.duration);
        if (creature)
        {
            creature.UnlockAbilities();
            creature.EndBlockingMovement();
        }
        Destroy(gameObject);
    }

    private void TryDestroy()
    {
        // A trapped web is skipped because destroying it would stop Trap and leave the creature
        // locked.
        if (!activated)
            Destroy(gameObject);
    }
}
