/*
 * Checks the two lists of over competitions against rows put straight into the store. BidEnd lists
 * those the user won; Bidpaul lists those the user bid in and lost, split by the type query value.
 * Each test sets up competitions that should and should not show, reads the HTML, and follows the
 * paging links. It then posts a row's button back and checks the redirect to the order form. Names
 * carry a per-test prefix, because every test in the collection shares one store.
 */
using System.Text.RegularExpressions;
using Xunit;

[Collection("site")]
public class BidListTests
{
    readonly Site site;
    public BidListTests(Site site) { this.site = site; }

    [Fact]
    public void BidEndListsTheOverCompetitionsTheUserWonAndSendsAnUnorderedOneToTheOrderForm()
    {
        // A second user lets a competition won by someone else show what must be left out.
        int user = site.User("e1"), other = site.User("e1o");
        int open = site.Compete("e1open", Site.Past, user);
        // A nonzero OrderID marks this one as already ordered, so its row carries the second label
        // instead of the button.
        site.Compete("e1ordered", Site.Past, user, ", OrderID", ", 7");
        site.Compete("e1running", Site.Future, user);
        site.Compete("e1lost", Site.Past, other);
        // ComType 1 moves it from type=0 to type=1.
        site.Compete("e1trial", Site.Past, user, ", ComType", ", 1");

        string html = site.Get("e1", "BidEnd.aspx?type=0");
        // The lazy matches tie each label to the row that follows its name; the rows appear in ID
        // order.
        Assert.Matches("e1open(.|\\n)*?>提交订单<(.|\\n)*e1ordered(.|\\n)*?>已提交订单<", html);
        // Exactly one of each label means the running, lost and trial competitions render no rows
        // here.
        Assert.Single(Regex.Matches(html, ">提交订单<"));
        Assert.Single(Regex.Matches(html, ">已提交订单<"));
        foreach (string name in new[] { "e1running", "e1lost", "e1trial" }) Assert.DoesNotContain(name, html);
        string trial = site.Get("e1", "BidEnd.aspx?type=1");
        Assert.Contains("e1trial", trial);
        // With a single row, both the Endpage link and txtPage=0 are expected to land on that row
        // rather than an empty page.
        Assert.Contains("e1trial", site.Get("e1", "BidEnd.aspx" + Site.Link(trial, "Endpage")));
        Assert.Contains("e1trial", site.Get("e1", "BidEnd.aspx?type=1&txtPage=0"));

        // repf$ctl00$subm is the button of the first repeater row, which is e1open because it has
        // the lowest ID.
        var response = site.PostBack("e1", "BidEnd.aspx?type=0", html, "repf$ctl00$subm");
        Assert.EndsWith("BidOrderlist.aspx?cid=" + open + "&Type=2", response.Headers.Location.OriginalString);
    }

    [Fact]
    public void BidpaulListsTheLostOverCompetitionsByWhetherTheyCanBeBought()
    {
        int user = site.User("p1"), other = site.User("p1o");
        // Only an order whose Userid is this user makes a lost competition count as bought.
        int order = site.Insert("OrderList", "OrderNo, Userid", "'p1order', " + user);
        int othersOrder = site.Insert("OrderList", "OrderNo, Userid", "'p1oorder', " + other);
        int canBuy = site.Compete("p1canbuy", Site.Past, other, ", DepVal", ", 2");
        site.Bids(canBuy, user, 4);
        // Each of these gets one bid, yet each falls outside type 1: bought, given up, still
        // running, won by the user, or bought through another user's order.
        foreach (int c in new[] { site.Compete("p1bought", Site.Past, other, ", OrderID", ", " + order),
            site.Compete("p1givenup", Site.Past, other, ", ComState", ", 5"), site.Compete("p1running", Site.Future, other),
            site.Compete("p1won", Site.Past, user), site.Compete("p1boughtbyother", Site.Past, other, ", OrderID", ", " + othersOrder) })
            site.Bids(c, user, 1);
        // Never bid in, so no list may include it.
        site.Compete("p1notbid", Site.Past, other);

        string html = site.Get("p1", "Bidpaul.aspx?type=1");
        Assert.Matches("p1canbuy(.|\\n)*您出价4次   花费：¥4(.|\\n)*>保价购买<", html);
        // A single img tag is taken as a single listed row.
        Assert.Single(Regex.Matches(html, "<img "));
        Assert.Contains("p1canbuy", site.Get("p1", "Bidpaul.aspx" + Site.Link(html, "Endpage")));
        Assert.Contains("p1canbuy", site.Get("p1", "Bidpaul.aspx?type=1&txtPage=0"));
        var response = site.PostBack("p1", "Bidpaul.aspx?type=1", html, "repf$ctl00$subm");
        Assert.EndsWith("BidOrderlist.aspx?cid=" + canBuy + "&Type=1", response.Headers.Location.OriginalString);

        // Types 0 and 2 each list their one competition, with the disabled button value and
        // without the buy label.
        foreach (var (type, name) in new[] { ("0", "p1bought"), ("2", "p1givenup") })
        {
            html = site.Get("p1", "Bidpaul.aspx?type=" + type);
            Assert.Contains(name, html);
            Assert.Single(Regex.Matches(html, "<img "));
            Assert.Contains("value=\"不可购买\"", html);
            Assert.DoesNotContain(">保价购买<", html);
        }
        // The other user bid in nothing, so type 0 shows its empty message.
        Assert.Contains("您还没有已保价购买的商品", site.Get("p1o", "Bidpaul.aspx?type=0"));
    }
}
