/*
 * Grows fruit around the tree until it holds two, spawning each fruit on the nearest empty soil
 * point near a random offset from the tree. Fruits report back through EatFruit, which lowers the
 * count and restarts growth if it has stopped.
 */
using System.Collections;
using UnityEngine;

public class FruitTree : MonoBehaviour, IFruitController {
    [Header("State")]
    public byte amountOfFruits;
    [Header("Requirement")]
    public GameObject fruit;

    private bool isGrowingFruits;
    private Vector3 position;

    // Event
    private void Start() {
        position = transform.position;
        StartCoroutine(GrowFruit());
    }
    #region Growing
    private IEnumerator GrowFruit() {
        isGrowingFruits = true;

        // Starting from zero, this runs as fruit, wait, count 1; then fruit, wait, count 2, stop.
        do {
            CreateFruit();
            yield return Engine.growingTime;
        } while (++amountOfFruits < 2);

        isGrowingFruits = false;
    }

    private void CreateFruit() {
        var o = Instantiate(fruit);
        var point = Map.FindNearlestEmptyPoint(position + Main.RandomVector3(2), GridType.Soil);
        o.GetComponent<Fruit>().Begin(this, point);
    }
    #endregion
    public void EatFruit() {
        amountOfFruits--;

        // If the loop is still running, the lower count already keeps it going.
        if (!isGrowingFruits)
            StartCoroutine(GrowFruit());
    }
}
