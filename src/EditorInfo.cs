/*
 * Follows each first child down from this object and returns the deepest one.
 */
using UnityEngine;

public class EditorInfo : MonoBehaviour
{
    public GameObject child;

    public Transform GetParentObject()
    {
        Transform t = transform;
        while (t.childCount > 0) t = t.GetChild(0);
        return t;
    }
}
