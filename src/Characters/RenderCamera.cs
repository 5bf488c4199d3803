/*
 * Orbits a camera around a target object on the vertical axis while the user drags horizontally.
 * Init resets the camera to a fixed start position. Each OnDrag turns it by the horizontal mouse
 * movement since the previous call, and OnEndDrag resets that reference point.
 */
using UnityEngine;

namespace Saga.Characters
{
    public class RenderCamera : MonoBehaviour
    {
        public GameObject lookTarget;
        public bool isDrag;

        private Vector3 defaultPosition;
        private Quaternion defaultRotation;

        private Vector2 dragDelta;
        private Vector2 prevPosition;
        private float backDistance;

        private void Awake()
        {
            this.defaultPosition = transform.position;
            this.defaultRotation = transform.rotation;
        }

        public void Init(GameObject _lookTarget)
        {
            this.lookTarget = _lookTarget;
            // Overwrites the position saved in Awake, so defaultPosition becomes this fixed point.
            transform.position = this.defaultPosition= new Vector3(0f, 0.8f, -6f);
            transform.rotation = this.defaultRotation;
        }

        public void OnCustomInitDrag()
        {
            this.prevPosition = Input.mousePosition;
            this.backDistance = 0f;
        }

        public void OnDrag()
        {
            if(lookTarget == null)
            {
                return;
            }

            if(backDistance != 0f)
            {
                return;
            }

            // When the stored position is zero, as after OnEndDrag, the delta is zero and no turn
            // happens.
            if(this.prevPosition == default(Vector2))
            {
                this.dragDelta = this.prevPosition;
            }
            else
            {
                this.dragDelta = new Vector2(Input.mousePosition.x - this.prevPosition.x,
                                              Input.mousePosition.y - this.prevPosition.y);
            }

            this.prevPosition = Input.mousePosition;

            isDrag = true;
            // Turns one degree per three pixels; a move of -30 pixels turns 10 degrees the
            // negative way.
            var rot = (dragDelta.x < 0f ? -1 : 1);
            this.gameObject.transform.RotateAround(this.lookTarget.transform.position, new Vector3(0,rot,0), Mathf.Abs(dragDelta.x) / 3f);
        }

        public void OnEndDrag()
        {
            isDrag = false;
            this.prevPosition = default(Vector2);
        }

        public void Drag()
        {

        }
    }
}
