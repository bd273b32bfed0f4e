/*
 * Only holds a child and a parent Transform set in the inspector.
 */
using UnityEngine;

public class Hand : MonoBehaviour
{
    //State
    [Header("State")]
    public Transform child;
    //Requirement
    [Header("Requirement")]
    public Transform parent;
    
}
