using UnityEngine;

/// <summary>
/// Holds the interactive objects of the current land, set by MapCreator.
/// </summary>
public class MushroomController : MonoBehaviour
{
    public static GameObject[] mushrooms;
}
