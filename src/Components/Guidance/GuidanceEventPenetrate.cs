using UnityEngine;
using UnityEngine.EventSystems;
namespace Components.Guidance
{
    /// <summary>
    /// Clicks pass through only over the target rect. Elsewhere, or when no target is set, this
    /// graphic blocks them.
    /// </summary>
    public class GuidanceEventPenetrate : MonoBehaviour, ICanvasRaycastFilter
    {
        RectTransform mTagrget;
        public void SetTarget(RectTransform target)
        {
            mTagrget = target;
        }

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            if (mTagrget == null) return true;
            return !RectTransformUtility.RectangleContainsScreenPoint(mTagrget, sp, eventCamera);
        }
    }
}
