/*
 * Keeps a UI element drawn over a world-space target by recomputing its position in LateUpdate,
 * after the target has moved for the frame. While a battle is active it projects through the
 * battle manager's camera, otherwise through the main camera. It then converts the screen point
 * into the parent RectTransform's local space. Start caches both cameras and both rect transforms,
 * so this object must sit under a RectTransform parent.
 */
using Components.Battle.Scripts;
using UnityEngine;
using UnityEngine.UI;

namespace Assets
{
    public class WorldTargetBinder : MonoBehaviour
    {
        private RectTransform _uiRectTransform;
        /// <summary>
        /// World-space shift added before projection; (0, 2, 0) places the UI two units above the
        /// target.
        /// </summary>
        public Vector3 Offset;
        private RectTransform _parent;
        public Transform TargetTransform;

        
        private Camera _mainCamera;
        private Camera _battleCamera;
        private void Awake()
        {
          
        }

        private void Start()
        {
            _mainCamera=Camera.main;
            // Read once here, so a camera assigned to BattleManager later is not picked up.
            _battleCamera = BattleManager.Instance.BattleCamera;

            _uiRectTransform = GetComponent<RectTransform>();
            _parent = transform.parent.GetComponent<RectTransform>();
        }

        private Vector3 lastPosition = Vector3.zero;

        private void LateUpdate()
        {
            lastPosition = TargetTransform.position;

            if (BattleManager.IsBattleActive)
            {
                // With a battle active but no battle camera, the UI keeps its last position
                // instead of falling back to the main camera.
                if (_battleCamera != null)
                {
                    // 计算屏幕坐标
                    Vector3 screenPos = _battleCamera.WorldToScreenPoint(TargetTransform.position + Offset);

                    // 转换至Canvas本地坐标
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(
                        _parent,
                        screenPos,
                        null,
                        out Vector2 localPoint
                    );

                    // 设置UI位置
                    _uiRectTransform.anchoredPosition = localPoint;
                    return;
                }
            }
            else if (_mainCamera != null)
            {
                // 计算屏幕坐标
                Vector3 screenPos = _mainCamera.WorldToScreenPoint(TargetTransform.position + Offset);

                // 转换至Canvas本地坐标
                RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    _parent,
                    screenPos,
                    null,
                    out Vector2 localPoint
                );

                // 设置UI位置
                _uiRectTransform.anchoredPosition = localPoint;
            }
        }
    }
}
