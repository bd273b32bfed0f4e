/*
 * Global static state shared by other scripts: body-part prefabs, shared transforms, game
 * settings, pause and game-over flags, and cached yield instructions.
 */
using UnityEngine;
using System.Collections.Generic;

public class Info {
    public static class Body {
        public static Dictionary<string, GameObject> allParts;
        public static GameObject[] mouth;
    }
    public static Transform canvas, emptyTransform;
    public static GameObject meat;

    public static string path;
    public static int enemyAbilityLevel, controlType;

    public static bool pause, gameOver;

    public static int textureHeight = 512;

    /// <summary>
    /// Coroutines reuse these, so a yield does not allocate a new instruction each time.
    /// </summary>
    public static WaitForEndOfFrame wait = new WaitForEndOfFrame();
    public static WaitForFixedUpdate waitFixed = new WaitForFixedUpdate();

    public static Creature GetCreatureFromMeat(Collider2D collider) {
        var meat = collider.GetComponent<Carrion>();
        // Returns null when the collider has no Carrion component.
        return meat ? meat.creature : null;
    }


}
