// Stand-in for the Unity engine, written for this project: the UI types (plain, holding values)
// and the event system, whose raycast finds no UI.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; private set; }

        private void OnEnable() => current = this;

        public void RaycastAll(PointerEventData eventDataPointer, List<RaycastResult> raycastResults) => raycastResults.Clear();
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
