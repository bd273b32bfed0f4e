/*
 * Maps keyboard and gamepad input to the player. The Horizontal and Vertical axes give a
 * normalized move direction, and either Q, 2, E, R or the buttons A, X, Y, B trigger ability slots
 * 0 to 3.
 */
using UnityEngine;


public class Keyboard : MonoBehaviour {
    private void Start() {
        Destroy(this);
        player = Library.player;
    }
    Player player;
    void Update() {
        if (Info.pause)
            return;

        // Normalizing makes diagonal input as fast as straight input, and zero input stays zero.
        player.Move(new Vector2(
            Input.GetAxis("Horizontal"),
            Input.GetAxis("Vertical")).normalized);

        if (Input.GetKeyDown(KeyCode.Q))
            player.ActiveAbility(0);
        if (Input.GetKeyDown(KeyCode.Alpha2))
            player.ActiveAbility(1);
        if (Input.GetKeyDown(KeyCode.E))
            player.ActiveAbility(2);
        if (Input.GetKeyDown(KeyCode.R))
            player.ActiveAbility(3);
        if (Input.GetButtonDown("A"))
            player.ActiveAbility(0);
        if (Input.GetButtonDown("X"))
            player.ActiveAbility(1);
        if (Input.GetButtonDown("Y"))
            player.ActiveAbility(2);
        if (Input.GetButtonDown("B"))
            player.ActiveAbility(3);
    }
}
