/*
 * Holds one vertex index together with its local position and a blending weight.
 */
using UnityEngine;


class CVertexWeight {
    public int index;
    public Vector3 localPosition;
    public float weight;

    public CVertexWeight(int i, Vector3 p, float w) {
        index = i;
        localPosition = p;
        weight = w;
    }
}
