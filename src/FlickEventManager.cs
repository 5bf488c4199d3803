using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Saga
{
    /// <summary>
    /// Detects a quick horizontal swipe between pointer down and up or exit.
    /// </summary>
    [RequireComponent(typeof(EventTrigger))]
    public class FlickEventManager : MonoBehaviour
    {
        public UnityEvent OnFlickLeftAction;
        public UnityEvent OnFlickRightAction;

        private bool isFlickable = false;
        private float touchDownTime = 0f;

        private Vector2 downPosition = Vector2.zero;
        private Vector2 upPosition = Vector2.zero;

        /// <summary>
        /// Runs when the component is added or reset in the editor, replacing all existing triggers
        /// with the three pointer entries.
        /// </summary>
        void Reset()
        {
            EventTrigger eventTrigger = GetComponent<EventTrigger>();

            eventTrigger.triggers.Clear();

            EventTrigger.Entry onPointerDown = new EventTrigger.Entry();
            onPointerDown.eventID = EventTriggerType.PointerDown;
#if UNITY_EDITOR
            UnityEditor.Events.UnityEventTools.AddPersistentListener(onPointerDown.callback, new UnityAction<BaseEventData>(OnPointerDown));
#else
            onPointerDown.callback.AddListener(new UnityAction<BaseEventData>(OnPointerDown));
#endif

            eventTrigger.triggers.Add(onPointerDown);

            EventTrigger.Entry onPointerUp = new EventTrigger.Entry();
            onPointerUp.eventID = EventTriggerType.PointerUp;
#if UNITY_EDITOR
            UnityEditor.Events.UnityEventTools.AddPersistentListener(onPointerUp.callback, new UnityAction<BaseEventData>(OnPointerUp));
#else
            onPointerUp.callback.AddListener(new UnityAction<BaseEventData>(OnPointerUp));
#endif

            eventTrigger.triggers.Add(onPointerUp);

            EventTrigger.Entry onPointerExit = new EventTrigger.Entry();
            onPointerExit.eventID = EventTriggerType.PointerExit;
#if UNITY_EDITOR
            UnityEditor.Events.UnityEventTools.AddPersistentListener(onPointerExit.callback, new UnityAction<BaseEventData>(OnPointerExit));
#else
            onPointerExit.callback.AddListener(new UnityAction<BaseEventData>(OnPointerExit));
#endif

            eventTrigger.triggers.Add(onPointerExit);
#if UNITY_EDITOR
            UnityEditor.EditorUtility.SetDirty(eventTrigger);
#endif
        }

        public void OnPointerDown(BaseEventData pointer)
        {
            isFlickable = true;
            downPosition = (pointer as PointerEventData).position;
            touchDownTime = Time.timeSinceLevelLoad;
        }

        public void OnPointerUp(BaseEventData pointer)
        {
            if (isFlickable)
            {
                isFlickable = false;
                upPosition = (pointer as PointerEventData).position;
                CheckFlick();
            }
        }

        public void OnPointerExit(BaseEventData pointer)
        {
            // Leaving the object ends the gesture as if released, so a swipe that leaves the area
            // still counts once.
            if (isFlickable)
            {
                isFlickable = false;
                upPosition = (pointer as PointerEventData).position;
                CheckFlick(); 
            }
        }

        private bool CheckFlick()
        {
            float touchUpTime = Time.timeSinceLevelLoad;
            float touchTime = touchUpTime - this.touchDownTime;
            // Only presses lasting 0.05 to 0.4 seconds count; longer is a hold, shorter is likely
            // a tap.
            if (touchTime > 0.4f || touchTime < 0.05f)
            {
                return false;
            }

            float x = (this.upPosition - this.downPosition).x;
            // Needs at least 50 pixels of horizontal travel; vertical movement is ignored.
            if (Mathf.Abs(x) < 50.0f)
            {
                return false;
            }

            if (x > 0)
            {
                OnFlickRightAction.Invoke();
            }
            else
            {
                OnFlickLeftAction.Invoke();
            }

            return true;
        }
    }
}
