/*
 * Holds an axis, a curve and a duration for a tween, created as an asset from the editor's create
 * menu.
 */
using UnityEngine;

namespace Saga
{
    [CreateAssetMenu(menuName = "ScriptableObject/TweenAnimationCurve", fileName="TweenAnimationCurve")]
    public class TweenAnimationCurve : ScriptableObject
    {
        public SQTweenPosition.Axis Axis;
        public AnimationCurve Curve;
        public float AnimationTime;
    }
}
