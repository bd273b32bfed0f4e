using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared helpers: canvas children, random directions, tagged children and screen points.
/// </summary>
public static class Main
{
    /// <summary>
    /// Instantiates the prefab under the canvas parent, keeping the prefab's local placement.
    /// </summary>
    public static Transform CanvasChildNew(Transform parent, GameObject prefab) => Object.Instantiate(prefab, parent).transform;

    public static Transform CanvasChildNew(Transform parent, GameObject prefab, Vector2 localPosition)
    {
        Transform transform = CanvasChildNew(parent, prefab);
        transform.localPosition = localPosition;
        return transform;
    }

    public static Vector2 RandomNormalizedVector2() => RandomNormalizedVector3();

    /// <summary>
    /// A unit direction in the x-y plane; z is 0.
    /// </summary>
    public static Vector3 RandomNormalizedVector3()
    {
        float angle = Random.Range(0f, 2 * Mathf.PI);
        return new Vector3(Mathf.Cos(angle), Mathf.Sin(angle));
    }

    /// <summary>
    /// An x-y offset within plus or minus range on each axis; z is 0.
    /// </summary>
    public static Vector3 RandomVector3(float range) => new Vector3(Random.Range(-range, range), Random.Range(-range, range));

    /// <summary>
    /// The T of every object under parent, at any depth, that carries the tag.
    /// </summary>
    public static T[] GetAllChildrenWithTag<T>(Transform parent, string tag)
    {
        var found = new List<T>();
        foreach (Transform child in parent)
        {
            T component;
            if (child.tag == tag && (component = child.GetComponent<T>()) != null)
                found.Add(component);
            found.AddRange(GetAllChildrenWithTag<T>(child, tag));
        }
        return found.ToArray();
    }

    public static Vector3 GetMouseWorldPosition() => Camera.main.ScreenToWorldPoint(Input.mousePosition);

    /// <summary>
    /// The point on the 1920 x 1080 canvas centred on zero, mapped as TouchScreen maps the screen.
    /// </summary>
    public static Vector3 WorldToCanvasPosition(Vector3 position)
    {
        Vector3 viewport = Camera.main.WorldToViewportPoint(position);
        return new Vector3((viewport.x - 0.5f) * 1920, (viewport.y - 0.5f) * 1080);
    }

    /// <summary>
    /// The z angle in degrees whose -up is the direction; (0, -1) gives 0 and (1, 0) gives 90.
    /// </summary>
    public static float CalculateRotation(Vector2 direction) => Mathf.Atan2(direction.x, -direction.y) * Mathf.Rad2Deg;
}
