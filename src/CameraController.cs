/*
 * Keeps the camera inside bounds derived from the map size, following a given point while holding
 * the depth it started at.
 */
using UnityEngine;


public class CameraController : MonoBehaviour {
    [Header("Requirement")]
    public new Transform transform;
    float z;

    void Start() {
        z = transform.position.z;

        // The bounds scale with the map size, so a width of 50 gives x from 12 to 86; Map sizes
        // must be set before Start runs.
        Limit.minX = 12;
        Limit.maxX = Map.width * 2 - 14;
        Limit.minY = -1;
        Limit.maxY = Map.height * 2 - 14;
    }

    static class Limit {
        public static int maxX, maxY, minX, minY;
    }

    public void SetPosition(Vector3 position) {
        // The target y is lowered by 9 before it is clamped.
        position.Set(Mathf.Clamp(position.x, Limit.minX, Limit.maxX),
                     Mathf.Clamp(position.y - 9, Limit.minY, Limit.maxY),
                     z);
        transform.position = position;
    }
}
