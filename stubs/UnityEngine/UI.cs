// Stand-in for the Unity engine, written for this project: the UI types (plain, holding values)
// and the event system, whose raycast finds the active graphics under the pointer from their
// RectTransforms on the root canvas, which spans the screen.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; private set; }

        private void OnEnable() => current = this;

        public void RaycastAll(PointerEventData eventDataPointer, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var graphic in FindObjectsOfType<UI.Graphic>())
                if (graphic.enabled && graphic.transform is RectTransform rect && rect.root is RectTransform canvas && Under(rect, canvas, eventDataPointer.position))
                    raycastResults.Add(new RaycastResult { gameObject = graphic.gameObject });
        }

        /// <summary>Whether the screen point, put on the canvas centred on zero, lies in the rect.</summary>
        private static bool Under(RectTransform rect, RectTransform canvas, Vector2 screen)
        {
            var onCanvas = new Vector3((screen.x / Screen.width - 0.5f) * canvas.sizeDelta.x, (screen.y / Screen.height - 0.5f) * canvas.sizeDelta.y);
            var local = rect.InverseTransformPoint(canvas.TransformPoint(onCanvas));
            return Mathf.Abs(local.x) <= rect.sizeDelta.x / 2 && Mathf.Abs(local.y) <= rect.sizeDelta.y / 2;
        }
    }

    public abstract class AbstractEventData { }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        private Color graphicColor = Color.white;
        public virtual Color color { get => graphicColor; set => graphicColor = value; }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Text : MaskableGraphic
    {
        private string content = "";
        public virtual string text { get => content; set => content = value; }
    }

    public class Selectable : EventSystems.UIBehaviour { }

    public class Scrollbar : Selectable
    {
        public float value;
    }
}
