/*
 * Checks three scene helpers. A binding sample registers itself on Start, and a guidance mask lets
 * clicks through only over its target. A binder places a UI element over a world target through
 * the main camera, or through the battle camera once a battle starts.
 */
using Assets;
using Components.Battle.Scripts;
using Components.Guidance;
using Peppermint.DataBinding;
using UnityEngine;
using Xunit;

public class GroundTests : SceneTest
{
    [Fact]
    public void TestBindRegistersItsSampleValues()
    {
        new GameObject("TestBind").AddComponent<TestBind>();
        PlayerLoop.RunFrame();

        var bind = (TestBind)BindingHelper.Sources["TestBind"];
        Assert.Equal("aaa", bind.PlayerName);
        Assert.Equal("东方剑客", bind.ModelName);
        Assert.Equal("斧头帮帮主", Assert.Single(bind.ViewModelList).MmoTitle);
    }

    [Fact]
    public void GuidanceLetsClicksThroughOnlyOverItsTarget()
    {
        // Centred on 300,200, the 100×40 button spans x 250 to 350 and y 180 to 220, so 340,215
        // falls inside and 360,200 outside.
        var button = new GameObject("Button", typeof(RectTransform));
        button.transform.position = new Vector3(300, 200, 0);
        ((RectTransform)button.transform).sizeDelta = new Vector2(100, 40);
        var mask = new GameObject("Mask", typeof(RectTransform));
        var penetrate = mask.AddComponent<GuidanceEventPenetrate>();
        mask.AddComponent<RectGuidanceController>();
        var debuger = new GameObject("Debuger").AddComponent<debuger>();

        // With no target the mask takes every raycast; false means the point passes through to
        // what lies under the mask.
        Assert.True(penetrate.IsRaycastLocationValid(new Vector2(300, 200), null));
        RectGuidanceController.Instance.SetTarget((RectTransform)button.transform);
        Assert.False(penetrate.IsRaycastLocationValid(new Vector2(340, 215), null));
        Assert.True(penetrate.IsRaycastLocationValid(new Vector2(360, 200), null));

        // This debug button leaves the mask catching clicks over the old target again.
        debuger.OnClickButton2();
        Assert.True(penetrate.IsRaycastLocationValid(new Vector2(300, 200), null));
    }

    /// <summary>A main camera at 0, a battle camera at x 100, and a UI element bound to a world target.</summary>
    static (Transform Target, RectTransform Element) BoundElement()
    {
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var battleCamera = new GameObject("Battle Camera").AddComponent<Camera>();
        battleCamera.transform.position = new Vector3(100, 0, 0);
        new GameObject("BattleManager").AddComponent<BattleManager>().BattleCamera = battleCamera;
        var canvas = new GameObject("Canvas", typeof(RectTransform));
        canvas.transform.position = new Vector3(960, 540, 0);
        var target = new GameObject("Target");
        var element = new GameObject("Element", typeof(RectTransform));
        element.transform.parent = canvas.transform;
        element.AddComponent<WorldTargetBinder>().TargetTransform = target.transform;
        return (target.transform, (RectTransform)element.transform);
    }

    [Fact]
    public void WorldTargetBinderFollowsItsTargetThroughTheMainCamera()
    {
        var (target, element) = BoundElement();
        target.position = new Vector3(2, 1, 0);
        PlayerLoop.RunFrame();
        // Each world unit relative to the camera maps to 108 canvas units: (2, 1) gives (216,
        // 108).
        Assert.Equal(new Vector2(216, 108), element.anchoredPosition);

        target.position = new Vector3(-1, 0, 0);
        PlayerLoop.RunFrame();
        Assert.Equal(new Vector2(-108, 0), element.anchoredPosition);
    }

    [Fact]
    public void WorldTargetBinderFollowsItsTargetThroughTheBattleCameraInBattle()
    {
        var (target, element) = BoundElement();
        Host.HostScene.View<战斗界面>("战斗", "战斗界面");
        target.position = new Vector3(101, 1, 0);
        Push(Hope.Common.Code.SubEventCode.战斗_开始);
        // Starting the battle switches to the battle camera at once, without a frame: (101, 1) is
        // (1, 1) from it, giving (108, 108).
        Assert.Equal(new Vector2(108, 108), element.anchoredPosition);
    }
}
