/*
 * A plant that its tree places on a map point; when eaten, it frees that point, tells the tree,
 * and destroys itself.
 */
using UnityEngine;

public class Fruit : Plant {
    protected IFruitController fruitController;
    protected Vector2Int point;

    /// <summary>
    /// Call this right after instantiation; it claims the map point before growing starts.
    /// </summary>
    public void Begin(IFruitController fruitController, Vector2Int point) {
        this.fruitController = fruitController;
        this.point = point;
        Map.CreatePlant(point);
        transform.position = point.ToVector3();
        StartCoroutine(Grow());
    }

    protected override void OnEnd() {
        Map.DestroyPlant(point);
        fruitController.EatFruit();
        Destroy(gameObject);
    }
}
