// Stand-in for UnityEngine.EventSystems: UIBehaviour, EventSystem (raycasts find nothing), event data, handler interfaces.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;

        // The last enabled EventSystem, or one made on first use (a scene without one).
        public static EventSystem current
        {
            get
            {
                // Unlike Unity, where current is null while no EventSystem is enabled, this getter
                // creates a GameObject with one.
                if (s_Current == null)
                {
                    s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                }
                return s_Current;
            }
            set { s_Current = value; }
        }

        public GameObject currentSelectedGameObject { get; private set; }

        private void OnEnable()
        {
            s_Current = this;
        }

        private void OnDisable()
        {
            if (s_Current == this)
            {
                s_Current = null;
            }
        }

        /// <summary>
        /// Unlike Unity, which also sends deselect and select events to the old and new objects,
        /// this only stores the object.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }

        // Nothing is drawn, so a UI raycast never hits.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }
    }

    public abstract class AbstractEventData
    {
        public bool used { get; private set; }
        public virtual void Use() { used = true; }
    }

    public class BaseEventData : AbstractEventData
    {
        /// <summary>
        /// Unlike Unity, this constructor ignores the eventSystem argument and keeps no reference
        /// to it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public int pointerId { get; set; }
        public int clickCount { get; set; }
        public InputButton button { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
        public Vector2 screenPosition;
        public bool isValid { get { return gameObject != null; } }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
