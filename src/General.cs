/*
 * Copies prefab and material references set in the inspector into static fields used by abilities,
 * creatures, enemies and Info, then removes its own object.
 */
using System.Linq;
using UnityEngine;

public class General : MonoBehaviour {
    public GameObject cobweb;
    public GameObject meat;
    public GameObject round;
    public GameObject sonarController;
    public GameObject clawColliderObject;
    public Material camouflageMaterial;
    public GameObject poisonEffect;
    public GameObject healthBar;
    public GameObject[] mouth;
    public GameObject[] legs;
    public GameObject[] hands;
    public GameObject[] bodyParts;

    private void Awake() {
        // Destroy is deferred, so the rest of Awake still runs.
        Destroy(gameObject);

        // Once a cobweb is stored, later instances leave the existing references untouched.
        if (Script.Library.Ability.Cobweb.cobweb)
            return;

        Script.Library.Ability.Cobweb.cobweb = cobweb;
        Script.Library.Ability.Shooting.spine = round;
        Script.Library.Ability.Sonar.sonarController = sonarController;
        Script.Library.Ability.Claw.colliderObject = clawColliderObject;
        Script.Library.Ability.Camouflage.material = camouflageMaterial;
        Creature.poisonEffect = poisonEffect;
        Enemy.healthBarObject = healthBar;
        Info.meat = meat;
        Info.Body.mouth = mouth;
        var objects = legs.Concat(hands).Concat(bodyParts).ToArray();
        // Parts are keyed by object name, so two objects with the same name make ToDictionary
        // throw.
        Info.Body.allParts = objects.ToDictionary(o => o.name);
    }
}
