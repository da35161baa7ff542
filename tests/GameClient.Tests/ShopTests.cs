/*
 * Tests the shop view, loaded from the host scene under the 其他 and 商城 path. ShowWithThreeItems
 * shows the view and pushes three items out of their order keys. The tests then check sorting,
 * selection, quantity limits, the buy operation that is sent, the bought count written back, and
 * how an item with an unknown prop is handled.
 */
using System.Collections.Generic;
using System.Linq;
using Hope.Common.Code;
using Host;
using UnityEngine;
using Xunit;

public class ShopTests : SceneTest
{
    readonly 视图_商城 shop;

    public ShopTests()
    {
        shop = HostScene.View<视图_商城>("其他", "商城");
        PlayerLoop.RunFrame();
    }

    /// <summary>
    /// Keys: 1 item id, 2 prop id, 3 display order, 4 price.
    /// </summary>
    static Dictionary<byte, object> Item(short id, int propId, byte order, int price) => D(1, id, 2, propId, 3, order, 4, price);

    void ShowWithThreeItems()
    {
        shop.View.Show(true);
        // Pushed in the order ids 3, 1, 2 with order values 2, 1, 3.
        Push((SubEventCode)3810, D(1, new List<object> { Item(3, 1003, 2, 50), Item(1, 1001, 1, 10), Item(2, 1002, 3, 20) }));
    }

    [Fact]
    public void ShopListsItemsByOrderAndBuysTheChosenQuantity()
    {
        ShowWithThreeItems();
        AssertLastOp((OperationEventCode)3810);
        Assert.False(shop.ShowRightDetail);
        // Sorted by order the rows become ids 1, 3 and 2, which gives props 1001, 1003 and 1002.
        Assert.Equal(new[] { "元宝袋", "经验书", "体力丹" }, shop.ViewModelList.Select(v => v.Name));
        Assert.Equal("打开获得100元宝", shop.ViewModelList[0].Desc);
        Assert.Equal("prop_1001", shop.ViewModelList[0].Sprite);

        // The second row is item 3, priced 50. Selecting it sets the quantity to 1 and the total
        // to 50. Entering "5" gives 5 × 50 = 250, and the add button raises it to 6 before buying.
        shop.ViewModelList[1].ClickCommand.Execute();
        Assert.Equal(new[] { false, true, false }, shop.ViewModelList.Select(v => v.Selected));
        Assert.Equal(("1", "50", 50), (shop.TotalAmount, shop.SinglePrice, shop.TotalPrice));
        shop.OnAmountValueChanged("5");
        Assert.Equal(250, shop.TotalPrice);
        shop.AddAmountCommand.Execute();
        shop.BuyCommand.Execute();
        AssertLastOp((OperationEventCode)3801, (short)3, 6);

        // Key 1 picks the item id and key 2 the bought count, so only item 3's row changes.
        Push((SubEventCode)3802, D(1, 3, 2, 7));
        Assert.Equal(7, shop.ViewModelList[1].BuyAmount);
        Assert.Equal(0, shop.ViewModelList[0].BuyAmount);
    }

    [Fact]
    public void QuantityStaysBetweenOneAndTheCap()
    {
        ShowWithThreeItems();
        shop.ViewModelList[0].ClickCommand.Execute();
        shop.ReduceAmountCommand.Execute();
        Assert.Equal("1", shop.TotalAmount);
        // Empty input and "0" both fall back to 1, and 100000 is capped at 99999, where the add
        // button can't go higher.
        shop.OnAmountValueChanged("");
        Assert.Equal("1", shop.TotalAmount);
        shop.OnAmountValueChanged("0");
        Assert.Equal("1", shop.TotalAmount);
        shop.OnAmountValueChanged("100000");
        Assert.Equal("99999", shop.TotalAmount);
        shop.AddAmountCommand.Execute();
        Assert.Equal("99999", shop.TotalAmount);
    }

    [Fact]
    public void AnItemWhosePropIsUnknownKeepsNoPrice()
    {
        // Prop 4242 has no entry, so the row keeps price 0 instead of 30 and has no name.
        Push((SubEventCode)3810, D(1, new List<object> { Item(9, 4242, 1, 30) }));
        Assert.Equal(0, shop.ViewModelList[0].Price);
        Assert.Null(shop.ViewModelList[0].Name);
    }
}
