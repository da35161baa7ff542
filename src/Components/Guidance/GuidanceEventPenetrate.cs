/*
 * Makes clicks fall through a chosen rectangle. As a canvas raycast filter, it rejects screen
 * points inside the target and accepts all other points.
 */
using UnityEngine;
using UnityEngine.EventSystems;
namespace Components.Guidance
{
    public class GuidanceEventPenetrate : MonoBehaviour, ICanvasRaycastFilter
    {
        RectTransform mTarget;
        public void SetTarget(RectTransform target)
        {
            mTarget = target;
        }

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            // With no target set, every point is accepted.
            if (mTarget == null) return true;
            return !RectTransformUtility.RectangleContainsScreenPoint(mTarget, sp, eventCamera);
        }
    }
}
