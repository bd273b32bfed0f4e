/*
 * Feeds the owning creature from any IFood trigger it touches and replays the head and mouth
 * animations. When an enemy eats a Carrion, further eating pauses for one second.
 */
using System.Collections;
using UnityEngine;

public class Mouth : MonoBehaviour
{
    //Requirement
    [Header("Requirement")]
    public Creature creature;
    private bool @break;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        TryToEat(collision.GetComponent<IFood>());
    }

    private void TryToEat(IFood food)
    {
        if (food == null || !food.IsEatable(creature) || @break) return;
        creature.Eat(food.Eat(), food.GetSize());
        creature.OverwriteAnimation(creature.headAnimation);
        creature.OverwriteAnimation(creature.mouthAnimation);

        if (creature.IsEnemy() && food is Carrion)
        { 
            // While @break is set, TryToEat returns early; EndBreak clears it one second later.
            @break = true;
            StartCoroutine(EndBreak());
        }
    }

    private IEnumerator EndBreak()
    {
        yield return new WaitForSeconds(1);
        @break = false;
    }
}
