/*
 * Touch steering for control type 1. While a touch is held outside any UI element, the player
 * moves in the direction from the screen centre to the touch. Otherwise the player gets a zero
 * direction and stops.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchPoint : MonoBehaviour {
    private void Start() {
        if (Info.controlType != 1) {
            Destroy(this);
            return;
        }
        player = Library.player;
    }
    Player player;
    void Update() {
        var direction = Vector2.zero;

        if (Input.touchCount > 0 && !UI()) {
            direction = (Input.mousePosition - new Vector3(Screen.width, Screen.height) * 0.5f).normalized;
        }

        player.Move(direction);
    }

    private bool UI() {
        PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
        pointerEventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

        List<RaycastResult> raycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerEventData, raycastResults);

        // True when any raycaster hits something under the pointer.
        return raycastResults.Count > 0;
    }
}
