/*
 * Checks the order form BidOrderlist.aspx: the prices and choices it shows, what a submit writes
 * to the store, the VIP discount and the stock check. Submit loads the form and then posts it back
 * with Button1's name and label added as a field, so the page sees a button click rather than an
 * event postback.
 */
using System.Text.RegularExpressions;
using Xunit;

[Collection("site")]
public class OrderTests
{
    readonly Site site;
    public OrderTests(Site site) { this.site = site; }

    /// <summary>Opens the order form for the competition and clicks Button1 with "changes" made to the fields.</summary>
    string Submit(string user, int compete, params string[] changes)
    {
        string url = "BidOrderlist.aspx?cid=" + compete + "&Type=2";
        // PostBack drops submit inputs, so the button's name and value are added as changes. The
        // target is empty, so __EVENTTARGET names no control.
        return site.Post(user, url, site.Get(user, url), "", changes.Concat(new[] { "Button1", "提交订单" }).ToArray());
    }

    [Fact]
    public void TheFormShowsThePriceTheDepositTheChoicesAndTheSavedAddresses()
    {
        int user = site.User("o1");
        site.Insert("PayPlat", "PayPlatName", "'o1pay'");
        // Two delivery rows with delitype 10 and 25, so switching between them shows a different
        // freight.
        int express = site.Insert("Delivier", "deliname, delitype", "'o1express', 10");
        int ems = site.Insert("Delivier", "deliname, delitype", "'o1ems', 25");
        // The address with isDefault 1 is expected to fill the form on load; the second is chosen
        // later through dddizhi.
        site.Insert("UserRecei", "UserID, ReceivName, Provinces, Street, phone, isDefault", user + ", '张三', '辽宁 大连', '中山路1号', '0411-1', 1");
        int second = site.Insert("UserRecei", "UserID, ReceivName, Provinces, Street, MobileNum, isDefault",
            user + ", '李四', '四川 成都', '人民路2号', '13900000000', 0");
        // Won form: three bids at DepVal 2 show 6 as lblbaodian, and InitPrice 120 is the price.
        // Lost form: four bids give 8, LinPrice 500 shows as lbllinkpri, and the price shown is
        // 496.
        int won = site.Compete("o1won", Site.Past, user, ", InitPrice, DepVal", ", 120, 2");
        int lost = site.Compete("o1lost", Site.Past, site.User("o1o"), ", DepVal", ", 2");
        site.Bids(won, user, 3);
        site.Bids(lost, user, 4);

        string html = site.Get("o1", "BidOrderlist.aspx?cid=" + won + "&Type=2");
        Assert.Contains("lblshijia\">120<", html);
        Assert.Contains("lblbaodian\">6<", html);

        string url = "BidOrderlist.aspx?cid=" + lost + "&Type=1";
        html = site.Get("o1", url);
        Assert.Contains("lbllinkpri\">500<", html);
        Assert.Contains("lblbaodian\">8<", html);
        Assert.Contains("lblshijia\">496<", html);
        Assert.Contains(">o1pay<", html);
        // o1express, the first delivery row, starts selected and its delitype shows as the
        // freight.
        Assert.Matches("selected=\"selected\" value=\"" + express + "\">o1express<(.|\\n)*lblYunFei\">10元<", html);
        Assert.Contains("value=\"张三\" name=\"Receiver\"", html);
        // Jiedao is built from Provinces and Street of the default address.
        Assert.Contains("value=\"辽宁省大连市中山路1号\" name=\"Jiedao\"", html);

        // Posting with target Delivery mimics changing the drop-down; the freight follows the
        // chosen row's delitype, 25.
        html = site.Post("o1", url, html, "Delivery", "Delivery", ems.ToString());
        Assert.Contains("lblYunFei\">25元<", html);
        html = site.Post("o1", url, html, "dddizhi", "dddizhi", second.ToString());
        Assert.Contains("value=\"四川省成都市人民路2号\" name=\"Jiedao\"", html);
        Assert.Contains("value=\"13900000000\" name=\"Mobile\"", html);
        // Each first load of the form adds a Cart row and postbacks add none, so two GETs give 2.
        Assert.Equal("2", site.Sql("select count(*) from Cart where userid=" + user));
    }

    [Fact]
    public void SubmittingSavesTheOrderAndSendsTheBrowserToOrderOver()
    {
        int user = site.User("o2");
        int won = site.Compete("o2won", Site.Past, user, ", InitPrice", ", 120");
        // The receiver name has a quote and a <, which are expected to be stripped before saving
        // (ONeil). ckdizhi on asks for the address to be saved.
        string html = Submit("o2", won, "Receiver", "O'Neil<", "Jiedao", "江苏省南京市长江路3号", "ckdizhi", "on");

        // The order number is read from the reply's alert text: DD followed by digits.
        string orderNo = Regex.Match(html, "订单提交成功，订单号：(DD\\d+)!").Groups[1].Value;
        Assert.Contains("location.href='/OrderOver.aspx?OrderCode=" + orderNo + "&city=", html);
        // sqlite3 prints the columns joined by |; the amount 120.0 is the InitPrice.
        Assert.Equal("120.0|ONeil|北京", site.Sql("select Ordersamount, Receiver, city from OrderList where Userid=" + user));
        string order = site.Sql("select id from OrderList where OrderNo='" + orderNo + "'");
        // Stock drops from the 5 that Compete gives each new product to 4.
        Assert.Equal("4", site.Sql("select Stock from Product where ID=(select ShopId from Compete where ID=" + won + ")"));
        // One CartPro row carries the order and its Cart row is gone.
        Assert.Equal("1|0", site.Sql("select count(*), (select count(*) from Cart where ID=CartPro.CartID) from CartPro where Orderid=" + order));
        // The competition now points at the order, which is what turns its BidEnd row to the
        // ordered label.
        Assert.Equal(order, site.Sql("select OrderID from Compete where ID=" + won));
        // The saved address splits the Jiedao text back into Provinces and Street.
        Assert.Equal("江苏 南京|长江路3号", site.Sql("select Provinces, Street from UserRecei where UserID=" + user));
        Assert.Contains(">已提交订单<", site.Get("o2", "BidEnd.aspx?type=0"));
        Assert.Contains("订单号：" + orderNo, site.Get("o2", "OrderOver.aspx?OrderCode=" + orderNo));
    }

    [Fact]
    public void OnlyAnActiveVipCardTakesItsDiscountOffTheAmount()
    {
        int cardType = site.Insert("CardType", "typename, iscount", "'金卡', 0.2");
        // Card type iscount 0.2: CardState 2 takes 20% off 120, giving 96.0. CardState 1 gives the
        // full 120.0, though CircumscribeTime is still ahead.
        foreach (var (name, state, amount) in new[] { ("o3", 2, "96.0"), ("o3expired", 1, "120.0") })
        {
            int user = site.User(name);
            site.Insert("Card", "UserID, CardState, CircumscribeTime, VIPType", user + ", " + state + ", " + Site.Future + ", " + cardType);
            Submit(name, site.Compete(name + "won", Site.Past, user, ", InitPrice", ", 120"));
            Assert.Equal(amount, site.Sql("select Ordersamount from OrderList where Userid=" + user));
        }
    }

    [Fact]
    public void AProductShortOfCountedStockStopsTheOrder()
    {
        int user = site.User("o4");
        int won = site.Compete("o4won", Site.Past, user);
        // A subquery text reused below to reach the competition's product.
        string product = "(select ShopId from Compete where ID=" + won + ")";
        string ordersAndStock = "select count(*), (select Stock from Product where ID=" + product + ") from OrderList where Userid=" + user;
        // Stock 0 with JisuanFs 1, as Compete sets it, must block the order and disable Button1.
        site.Sql("update Product set Stock=0 where ID=" + product);
        string html = Submit("o4", won);
        Assert.Contains("以下商品库存不足：o4won、请选择其他商品。", html);
        Assert.Matches("<input type=\"submit\"[^>]*disabled[^>]*id=\"Button1\"", html);
        Assert.Equal("0", site.Sql("select count(*) from OrderList where Userid=" + user));

        // With one in stock the order goes through and stock falls to 0.
        site.Sql("update Product set Stock=1 where ID=" + product);
        Submit("o4", won);
        Assert.Equal("1|0", site.Sql(ordersAndStock));
        // With JisuanFs 0 the stock is not checked, so a second order passes at stock 0 and stock
        // stays 0.
        site.Sql("update Product set JisuanFs=0 where ID=" + product);
        Submit("o4", won);
        Assert.Equal("2|0", site.Sql(ordersAndStock));
    }
}
