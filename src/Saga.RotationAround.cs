/*
 * Orbits this object around a target. Each frame, a center point eases toward the target's
 * position at a fixed height, and the object is placed on a circle of the given radius around that
 * point. Motion can begin at once through isMove, or after moveDelay seconds count down.
 */
using UnityEngine;
namespace Saga
{
    public class RotationAround : UnityEngine.MonoBehaviour
    {
        [HideInInspector]
        public Vector3 destination = new Vector3(0, 0, 0);

        public bool isMove = false;

        public float moveDelay = 0;

        public UnityEngine.Transform target;
        public float radius = 1;
        public float angularVelocity = 480;
        public float height;
        public float angle;

        Vector3 position = new Vector3(0, 0.5f, 0);

        void Start()
        {
            SetPosition();
            // Starting the center at the destination skips any easing in on the first frame.
            position = destination;
        }

        void SetPosition()
        {
            if (target == null)
                return;

            // With no target, destination keeps its last value, so the orbit centers on wherever
            // it was last set.
            destination = target.gameObject.transform.position;
            destination.y = height;
        }

        void Update()
        {
            if (!isMove)
            {
                // Not moving with a zero delay means the object stays idle until isMove is set
                // from outside.
                if (moveDelay == 0)
                {
                    return;
                }
                else
                {
                    moveDelay -= Time.deltaTime;
                    if (moveDelay < 0)
                    {
                        moveDelay = 0;
                        // The move begins on the same frame the delay runs out. For example, a
                        // delay of 0.05 with 0.03 s frames starts moving on the second frame.
                        isMove = true;
                    }
                    else
                    {
                        return;
                    }
                }
            }
            SetPosition();
            // Each frame closes a tenth of the remaining distance, so the easing depends on frame
            // rate and never quite reaches the target.
            position += (destination - position)/10;

            angle += angularVelocity * Time.deltaTime;
            // Rotating (0, 0, radius) about Y by angle gives the offset; for example, angle 90
            // gives (radius, 0, 0), and the default angular velocity of 480 makes about 1.33 turns
            // per second.
            var direction = Quaternion.Euler(0f, angle, 0f) * new Vector3(0f, 0f, radius);
            this.transform.localPosition = position + direction;
        }
    }
}
