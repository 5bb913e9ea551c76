// Stand-in for UnityEngine.EventSystems: the current EventSystem and the selected object.
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        internal static bool pointerOver;
        GameObject selected;

        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get { return selected; } }
        public bool alreadySelecting { get { return false; } }
        public void SetSelectedGameObject(GameObject selected) { this.selected = selected; }
        /// True only on the frame of a click on a widget.
        public bool IsPointerOverGameObject() { return pointerOver; }

        void OnEnable() { current = this; }
        void OnDisable() { if (current == this) current = null; }
    }
}
