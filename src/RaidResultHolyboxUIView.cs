/*
 * Fires named triggers on a serialized Animator, looking up each trigger's hash in a name-to-hash
 * cache filled on first use.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Saga
{
    public class RaidResultHolyboxUIView : MonoBehaviour
    {
        [SerializeField] Animator animator;

        Dictionary<string, int> animatorHash;

        public void SkipAnimation()
        {
            TriggerAnimation("End");
        }

        public void ResetAnimation()
        {
            TriggerAnimation("Wait");
        }

        public void SetInactiveComponent()
        {
            TriggerAnimation("Inactive");
        }

        public void TriggerAnimation(string anim)
        {
            // The cache is built on the first trigger from every Animator parameter, so the
            // Animator must be assigned by then.
            if (animatorHash == null)
            {
                animatorHash = new Dictionary<string, int>();
                foreach (var p in animator.parameters)
                {
                    animatorHash.Add(p.name, Animator.StringToHash(p.name));
                }
            }

            // A name that is not an Animator parameter throws KeyNotFoundException from this
            // dictionary lookup.
            animator.SetTrigger(animatorHash[anim]);
        }
    }
}
