/*
 * Builds the scene the host runs in, creating one GameObject per manager, camera and view and
 * setting the fields an inspector would set. Most screens come from View<T>, which adds a UIView
 * before the view model, so a BaseViewModel's Awake finds its view when HookView runs. Each
 * GameObject is named after its role or type, which lets Target and Convert find it by name. Build
 * is meant to run once before the first frame; a second call would add a second set of objects.
 */
using Assets;
using ByteDance.Union;
using Components.Battle.Scripts;
using Components.CommonUi.Scripts;
using Components.Guidance;
using Components.IPL.Scripts;
using Doozy.Engine.UI;
using UnityEngine;

namespace Host
{
    /// <summary>The scene a Unity build would load: one GameObject per manager and view, with the inspector fields set.</summary>
    public static class HostScene
    {
        public static void Build()
        {
            new GameObject("GameManager").AddComponent<GameManager>();
            new GameObject("NetworkFactory").AddComponent<NetworkFactory>();
            // The MainCamera tag is what Unity's Camera.main looks up.
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            var battleCamera = new GameObject("Battle Camera").AddComponent<Camera>();
            battleCamera.transform.position = new Vector3(100, 0, 0);
            new GameObject("BattleManager").AddComponent<BattleManager>().BattleCamera = battleCamera;

            var canvas = new GameObject("Canvas", typeof(RectTransform));
            // Centres the canvas on the screen, e.g. a 1920 by 1080 screen puts it at (960, 540).
            canvas.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            var worldTarget = new GameObject("WorldTarget");
            var nameplate = new GameObject("Nameplate", typeof(RectTransform));
            // The nameplate sits under the canvas, and its binder follows worldTarget with a lift
            // of 0.5 on y.
            nameplate.transform.parent = canvas.transform;
            var binder = nameplate.AddComponent<WorldTargetBinder>();
            binder.TargetTransform = worldTarget.transform;
            binder.Offset = new Vector3(0, 0.5f, 0);

            var guideButton = new GameObject("GuideButton", typeof(RectTransform));
            guideButton.transform.position = new Vector3(300, 200, 0);
            ((RectTransform)guideButton.transform).sizeDelta = new Vector2(160, 60);
            var guidance = new GameObject("GuidanceMask", typeof(RectTransform));
            guidance.AddComponent<GuidanceEventPenetrate>();
            // SetTarget fetches GuidanceEventPenetrate from its own GameObject, so both components
            // must share this object.
            guidance.AddComponent<RectGuidanceController>();
            new GameObject("Debuger").AddComponent<debuger>().Btn = (RectTransform)guideButton.transform;

            new GameObject("TestBind").AddComponent<TestBind>();
            View<视图_战斗_手动指令>("战斗", "手动指令");
            new GameObject("HeroManager").AddComponent<HeroManager>();
            // BattleManager shows and hides this view through its Instance, so it must exist
            // before a battle starts.
            View<战斗界面>("战斗", "战斗界面");
            new GameObject("视图_战斗_自动指令").AddComponent<视图_战斗_自动指令>();
            View<视图_商城>("其他", "商城");
            View<视图_成长基金>("福利", "成长基金");
            View<视图_成就面板>("其他", "成就");
            View<视图_天梯赛>("天梯", "天梯赛");
            View<视图_排位赛>("联赛", "排位赛");
            View<TopMessageViewModel>("通用", "顶部消息");
            View<视图_道具静态详情>("通用", "道具静态详情");
            View<视图_HUD>("主界面", "HUD");
            View<视图_充值>("其他", "充值");
            View<视图_静态货币商店>("其他", "静态货币商店");
            View<视图_我要变强>("其他", "我要变强");
            var relist = View<重新上架视图>("交易行", "重新上架");
            // View<T> returns only the view model, so the UIView it added is fetched from the same
            // GameObject and assigned here.
            relist._View = relist.GetComponent<UIView>();
            View<视图_冒泡消息>("通用", "冒泡消息");
            View<视图_Dock>("主界面", "Dock");
            // The login view is the only view that Build itself shows.
            View<视图_用户登录>("登录", "用户登录").View.Show(true);
            View<视图_主页默认界面>("主界面", "主页默认界面");
            var taptap = new GameObject("TaptapManager").AddComponent<TaptapManager>();
            taptap.AppId = "100001";
            taptap.ClientId = "hope-client";
            // Shares the instance GameManager.Settings loads on first read, so both objects see
            // the same settings.
            taptap.LocalSettings = GameManager.Settings;
            new GameObject("VoiceManager").AddComponent<VoiceManager>();
            View<视图_语音消息>("聊天", "语音消息");
            View<TTGameManager>("小游戏", "排行榜");
            View<ToastManager>("通用", "Toast");
            View<视图_礼物提示框>("通用", "礼物提示框");
            new GameObject("TTTapManager").AddComponent<TTTapManager>();
            new GameObject("AdFunctionScript").AddComponent<AdFunctionScript>();
            var ads = new GameObject("TTAdManager").AddComponent<TTAdManager>();
            ads.UnitId1 = "945000001";
            ads.UnitId2 = "945000002";
            ads.UnitId3 = "945000003";
            ads.WaitSecond = 30;
            View<视图_皇城争夺战>("皇城争夺战", "皇城争夺战");
            View<视图_攻城战_城池详情>("攻城战", "城池详情");
        }

        /// <summary>A view's GameObject: its UIView first, then its view model, as the scene lays them.</summary>
        public static T View<T>(string category = "", string name = "") where T : Component
        {
            // Named after the class, so a command can pass this view's GameObject or component by
            // class name.
            var gameObject = new GameObject(typeof(T).Name, typeof(RectTransform));
            var view = gameObject.AddComponent<UIView>();
            // GraphNodeLoader finds a view by this category and name pair.
            view.ViewCategory = category;
            view.ViewName = name;
            return gameObject.AddComponent<T>();
        }
    }
}
