using UnityEngine;

public class Carrion : MonoBehaviour, IFood
{
    [Header("Requirement")]
    public Creature creature;

    public Food food;

    public Food Eat()
    {
        // A player's carrion costs it 40 health instead of killing it.
        if (creature is Player)
            creature.SetHealth(-40);
        else
            creature.Death();
        return food;
    }

    public bool IsDangerous(Creature other) => creature.meatEater && other.GetSize() < creature.GetSize() && !creature.untouchable;

    public bool IsEatable(Creature other) => other.GetSize() > creature.GetSize() && !creature.untouchable && other.meatEater;

    public Vector2 GetPosition() => creature.rigidbody.position;

    /// <summary>
    /// Carrion reports 3 more than the creature's own size.
    /// </summary>
    public float GetSize() => creature.GetSize() + 3;

    /// <summary>
    /// Tells the meat eaters hunting this carrion to drop it, and to flee when it has become dangerous.
    /// </summary>
    public void SendInformationToAggressors() => CreatureController.SendInformationToAggressors(this);

    public void WipeAggressorsInformation() => CreatureController.WipeAggressorsInformation(this);
}
