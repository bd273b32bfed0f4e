/*
 * Shrinks an animated transform from double size, one step per physics frame, inside coroutines.
 * StartAnimation starts a fresh, independent run on every call. OverwriteAnimation keeps one run
 * per trigger, and a repeat call only resets that run's shared counter, so the run starts over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimationController : MonoBehaviour
{
    /// <summary>
    /// Frame counter for each trigger in an overwrite run; an entry exists only while its coroutine
    /// runs.
    /// </summary>
    private Dictionary<IAnimationTrigger, int> animationProgress = new Dictionary<IAnimationTrigger, int>();
    private readonly WaitForFixedUpdate waitForFixedUpdate = new WaitForFixedUpdate();

    public void StartAnimation(IAnimationTrigger animationTrigger)
    {
        StartCoroutine(Animate(animationTrigger, false));
    }

    public void OverwriteAnimation(IAnimationTrigger animationTrigger)
    {
        if (animationProgress.ContainsKey(animationTrigger))
        {
            animationProgress[animationTrigger] = 0;
            return;
        }
        animationProgress.Add(animationTrigger, 0);
        StartCoroutine(Animate(animationTrigger, true));
    }

    private IEnumerator Animate(IAnimationTrigger animationTrigger, bool overwrite)
    {
        var transform = animationTrigger.GetAnimatedTransform();
        var length = animationTrigger.GetAnimationLength();
        for (float i = 0; i < length; i++)
        {
            transform.localScale = (2f - i / length) * Vector3.one;
            // Plain runs step i by two per frame after the first: with length 6 the scales are 2,
            // 1.67 and 1.33.
            i = 1 + (overwrite ? animationProgress[animationTrigger]++ : i);
            yield return waitForFixedUpdate;
        }
        if (overwrite)
            animationProgress.Remove(animationTrigger);
    }
}
