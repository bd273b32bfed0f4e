/*
 * Base edible plant. Grow hides the plant at zero scale, waits, plays its grow animation, and only
 * then enables its collider. Eat runs the subclass's OnEnd and then returns the food.
 */
using System.Collections;
using UnityEngine;

public class Plant : MonoBehaviour, IFood {
    [Header("Data")]
    public Food food;
    [Header("Requirement")]
    public new Animation animation;
    public Collider2D collider;
    public new Transform transform;

    protected IEnumerator Grow() {
        collider.enabled = false;
        transform.localScale = Vector3.zero;
        yield return Engine.growingTime;

        animation.Play();
        // Waits for the length of the clip named "grow", so the animation must have a clip with
        // that name.
        yield return new WaitForSeconds(animation["grow"].length);

        collider.enabled = true;
    }

    #region IFood
    public Food Eat() {
        OnEnd();
        return food;
    }
    public bool IsDangerous(Creature creature) => false;
    public bool IsEatable(Creature creature) => true;
    public Vector2 GetPosition() => transform.position;
    public float GetSize() => 1;

    #endregion
    protected virtual void OnEnd() { }
}
