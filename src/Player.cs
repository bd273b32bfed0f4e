/*
 * The player's creature. Its movement drives the camera and the creature controller, which track
 * its model, and it also drives leg animation and pushes health, stamina and DNA changes to the
 * UI. Begin must run before any UI update, because it caches the UI.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class Player : Creature {
    [Header("Requirement")]
    public AudioSource audioSource;
    public CameraController cameraController;
    public CreatureController creatureController;
    UI ui;

    public void Begin() {
        ui = Library.ui;
        CreatureLoader.Fill(this, true);
    }
    public void Move(Vector2 direction) {
        base.Move(direction);
        cameraController.SetPosition(model.position);
        creatureController.SetPosition(model.position);

        // Legs animate only when no movement ability controls them and the creature is not
        // swimming; a zero direction stops them.
        if (movementAbility == null || !movementAbility.IsControllingLegs())
            if (!swimming)
                if (currentDirection.magnitude == 0)
                    StopLegsAnimation();
                else
                    StartLegsAnimation();
    }

    public override void PlaySound() => audioSource.Play();
    public override void Eat(Food food, float size) {
        base.Eat(food, size);
        // The DNA gained is proportional to the size of what was eaten.
        Library.controller.SetDNA(Engine.dnaPerUnit * size);
        ui.UpdateDnaBar();
    }
    public override void Death() => Library.controller.Defeat();
    public override void SetHealth(float value) {
        base.SetHealth(value);
        ui.UpdateHealthBar();
    }

    public override void SetStamina(float value) {
        base.SetStamina(value);
        ui.UpdateStaminaBar();
    }
}
