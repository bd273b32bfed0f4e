/*
 * Exposes the transform to animate and the length of its animation.
 */
using UnityEngine;

public interface IAnimationTrigger {
    Transform GetAnimatedTransform();
    int GetAnimationLength();
}
