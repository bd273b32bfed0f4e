using UnityEngine;

/// <summary>
/// Gives info to enemy what is in the range, and he reacts by changing direction
/// </summary>
public class Sensor : MonoBehaviour
{
    /// <summary>
    /// Trigger collider on an enemy that makes it flee danger or head for closer food.
    /// </summary>
    [Header("Requirement")]
    public Enemy enemy;


    void OnTriggerEnter2D(Collider2D collision)
    {
        React(collision);
    }

    void React(Collider2D collision)
    {
        var food = collision.GetComponent<IFood>();
        if (food == null) return;

        // Danger is checked before food, so something both dangerous and eatable always makes the
        // enemy run away.
        if (food.IsDangerous(enemy))
        {
            enemy.RunAway(food);
        }
        else if (food.IsEatable(enemy))
        {
            // Switches to new food only when there is no target yet or the new food is nearer than
            // the current one.
            if (enemy.target == null ||
                Vector2.Distance(food.GetPosition(), enemy.rigidbody.position) < Vector2.Distance(enemy.target.GetPosition(), enemy.rigidbody.position))
            {
                enemy.GoEat(food);
            }
        }
    }
}
