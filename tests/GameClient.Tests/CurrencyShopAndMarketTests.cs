/*
 * Covers the currency shop, the power-up tips and the market relist view. The shop test opens a
 * shop after a target prop is pushed, checks its sorted list, selection, prices and purchase
 * limits, then reopens another shop. The relist test lists, resells and retrieves on-sale items
 * and checks that destroying the view drops its binding source.
 */
using System.Collections.Generic;
using System.Linq;
using Hope.Common.Code;
using Host;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;
using Xunit;

public class CurrencyShopAndMarketTests : SceneTest
{
    /// <summary>
    /// Every item costs 40 in the same currency and carries 3 and 2 under keys 7 and 8; only id,
    /// prop id, sort order and quota type vary.
    /// </summary>
    static Dictionary<byte, object> Item(short id, int propId, byte order, ShopQuotaType quota) =>
        D(1, id, 2, propId, 3, order, 4, 40, 5, CurrencyTypeCode.荣誉勋章, 6, quota, 7, 3, 8, 2);

    [Fact]
    public void CurrencyShopOpensListsSelectsAndBuys()
    {
        var shop = HostScene.View<视图_静态货币商店>("其他", "静态货币商店");
        PlayerLoop.RunFrame();
        // The target prop is pushed before the shop opens, so item 7 with prop 1002 comes up
        // selected once the list arrives.
        Push(SubEventCode.商店_选中目标道具, D(1, (short)1002));
        Push(SubEventCode.静态货币商店打开, D(1, "荣誉商店", 2, CurrencyTypeCode.荣誉勋章));
        Assert.True(shop.ShowOtherShopList);
        Assert.Equal(new[] { OperationEventCode.货币_获取数据, OperationEventCode.静态货币商店_获取列表V2 }, Ops.Select(o => o.Code));
        AssertLastOp(OperationEventCode.静态货币商店_获取列表V2, "荣誉商店");

        Push(SubEventCode.静态货币商店_获取列表V2, D(1, new List<object> { Item(7, 1002, 2, ShopQuotaType.Daily), Item(5, 1001, 1, ShopQuotaType.None) }));
        // Items are sorted by their order key, so 5 (order 1) comes before 7 (order 2), and only
        // the daily item shows a quota.
        Assert.Equal(new short[] { 5, 7 }, shop.ViewModelList.Select(v => v.Id));
        Assert.Equal(new[] { false, true }, shop.ViewModelList.Select(v => v.ShowQuota));
        Assert.Equal(new[] { false, true }, shop.ViewModelList.Select(v => v.Selected));
        Assert.Equal(("体力丹", "1", 40), (shop.PropName, shop.TotalAmount, shop.TotalPrice));

        Push(SubEventCode.货币_变动, D(1, 10, 2, 20, 6, 77));
        Assert.Equal(77, shop.CurrencyValue);
        Push(SubEventCode.静态货币商店_物品更新, D(1, 7, 2, 1));
        Assert.Equal(1, shop.ViewModelList[1].BuyAmount);

        // the daily quota had 2 left when the item was chosen: 3 is capped at 2
        shop.OnAmountValueChanged("3");
        shop.BuyCommand.Execute();
        AssertLastOp(OperationEventCode.商店_购买道具, (short)7, 2);

        // Clearing the amount falls back to 1.
        shop.OnAmountValueChanged("");
        Assert.Equal("1", shop.TotalAmount);
        PlayerLoop.RunFrame();
        Assert.True(shop.View.IsVisible);
        // Opening a second shop while the first is visible requests its list once.
        Push(SubEventCode.静态货币商店打开, D(1, "帮会商店", 2, CurrencyTypeCode.帮会贡献));
        AssertLastOp(OperationEventCode.静态货币商店_获取列表V2, "帮会商店");
        Assert.Single(Ops, o => o.Code == OperationEventCode.静态货币商店_获取列表V2 && (string)o.Args[0] == "帮会商店");
    }

    [Fact]
    public void PowerUpTipsOfferContactFromLevel30()
    {
        var hud = HostScene.View<视图_HUD>();
        var tips = HostScene.View<视图_我要变强>();
        PlayerLoop.RunFrame();
        // The level under key 1 decides the contact option each time the tips view is shown: 30
        // shows it, 29 hides it.
        Push(SubEventCode.玩家信息, D(1, 30));
        tips.View.Show(true);
        Assert.True(tips.ShowQQ);

        tips.View.Hide(true);
        Push(SubEventCode.玩家信息, D(1, 29));
        tips.View.Show(true);
        Assert.False(tips.ShowQQ);
    }

    [Fact]
    public void MarketRelistListsResellsAndRetrieves()
    {
        var relist = HostScene.View<重新上架视图>();
        relist._View = relist.GetComponent<Doozy.Engine.UI.UIView>();
        PlayerLoop.RunFrame();
        relist.打开重新上架页面();
        AssertLastOp(OperationEventCode.ListSellerOnSaleItems);

        ObjectId first = ObjectId.GenerateNewId(), second = ObjectId.GenerateNewId();
        Push(SubEventCode.ListSellerOnSaleItems, D(1, new List<object> { D(1, first, 2, 1003, 3, 8, 4, ObjectId.GenerateNewId()), D(1, second, 2, 1004, 3, 2, 4, ObjectId.GenerateNewId()) }));
        Assert.True(relist._View.IsVisible);
        Assert.Equal(new[] { "经验书", "加速令" }, relist.ViewModelList.Select(v => v.Name));
        // The sprite name is built from the prop id.
        Assert.Equal("prop_1004", relist.ViewModelList[1].Sprite);

        relist.ViewModelList[0].ClickCommand.Execute();
        Assert.Equal((8, first), (relist.SellAmount, relist.RightDetailViewModel.Id));
        relist.SellAmount = 5;
        relist.SellPrice = 120;
        relist.ReSellToMarket();
        AssertLastOp(OperationEventCode.ReSellToMarket, first, 5, 120);

        relist.RetrieveFromMarket();
        AssertLastOp(OperationEventCode.RetrieveFromMarket, first);
        // The retrieve reply removes the item and closes the detail, and a resell reply then
        // closes the view.
        Push(SubEventCode.RetrieveFromMarket, D(1, first));
        Assert.Equal(new[] { second }, relist.ViewModelList.Select(v => v.Id));
        Assert.False(relist.ShowRightDetail);

        Push(SubEventCode.ReSellToMarket, D(1, second));
        Assert.False(relist._View.IsVisible);

        Object.Destroy(relist.gameObject);
        Assert.False(BindingHelper.Sources.ContainsKey("ListSellerOnSaleItemsViewModel"));
    }
}
