using Components.Guidance;
using UnityEngine;

/// <summary>Tutorial guidance: points the click-through mask on its GameObject at one UI element.</summary>
public class RectGuidanceController : MonoBehaviour
{
    public static RectGuidanceController Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    public void SetTarget(RectTransform target)
    {
        GetComponent<GuidanceEventPenetrate>().SetTarget(target);
    }

    public void ClearTarget()
    {
        SetTarget(null);
    }
}
