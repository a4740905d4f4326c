// Stand-ins for Unity's UI (UnityEngine.UI Text, Image, Button, Toggle, Dropdown) and event
// system (UnityEngine.EventSystems EventSystem, EventTrigger): they hold state; the host's `show`
// reads it and `send` plays the part of a click.

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : Behaviour
    {
        public void Select() => EventSystems.EventSystem.current?.SetSelectedGameObject(gameObject);
    }

    public class Button : Selectable { }

    public class Toggle : Selectable { }

    public class Dropdown : Selectable { }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject firstSelectedGameObject;
        [System.NonSerialized] GameObject selected;
        public GameObject currentSelectedGameObject => selected != null ? selected : null;

        public void SetSelectedGameObject(GameObject selection) => selected = selection;
        void OnEnable() => current = this;
        void OnDisable() { if (current == this) current = null; }
        void Start() { if (selected == null) selected = firstSelectedGameObject; }
    }

    public class EventTrigger : Behaviour { }
}
