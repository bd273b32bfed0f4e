/*
 * Pairs a transform with an ArrayList of weights that starts empty.
 */
using System.Collections;
using UnityEngine;


class CWeightList {
    public Transform transform;
    public ArrayList weights;

    public CWeightList() {
        weights = new ArrayList();
    }
}
