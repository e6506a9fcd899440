// Stand-in for the Unity engine's UI: images, texts, buttons, input fields and the event system.
// UI objects sit on a RectTransform whose position is in screen pixels; nothing is drawn.

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
    }

    public sealed class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1;
    }

    public sealed class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public sealed class Button : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public sealed class InputField : Behaviour
    {
        public string text { get; set; } = "";
    }
}

namespace UnityEngine.EventSystems
{
    // Always there, not an object of the scene. The finger is over UI while it is down on a UI
    // element (Engine.FingerDown with onUI), up to the frame it lifts.
    public sealed class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();

        public bool IsPointerOverGameObject() => Input.overUI;
        public bool IsPointerOverGameObject(int pointerId) => pointerId == 0 && Input.overUI;
    }
}
