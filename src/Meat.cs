/*
 * Meat is edible food that is never dangerous and has size 1. Eating it destroys its object and
 * hands back its Food, and its destruction clears aggressor information.
 */
using UnityEngine;

public class Meat : MonoBehaviour, IFood
{
    //Data
    [Header("Data")]
    public Food food;
    //Requirement
    [Header("Requirement")]
    public new GameObject gameObject;

    public Food Eat()
    {
        // Destroy takes effect later in the frame, so food is still returned.
        Destroy(gameObject);
        return food;
    }

    public bool IsDangerous(Creature creature)
    {
        return false;
    }

    public bool IsEatable(Creature creature)
    {
        return true;
    }

    public Vector2 GetPosition()
    {
        return transform.position;
    }

    public float GetSize()
    {
        return 1;
    }

    private void OnDestroy()
    {
        CreatureController.WipeAggressorsInformation(this);
    }
}
