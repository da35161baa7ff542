/*
 * Debug buttons; the second clears the current RectGuidanceController target.
 */
using UnityEngine;

public class debuger : MonoBehaviour
{
    public RectTransform Btn;
    public void OnClickButton1()
    {
    }
    public void OnClickButton2()
    {
        RectGuidanceController.Instance.ClearTarget();
    }

}
