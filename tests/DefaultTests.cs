/*
 * Checks Default.aspx, the list of competitions the signed-in user bid in. The list is split by
 * ComType through the type query value and shown in pages. The tests seed competitions with bids,
 * read the page, follow paging links, post the page-list drop-down, and check which cookies count
 * as signed in.
 */
using Xunit;

[Collection("site")]
public class DefaultTests
{
    readonly Site site;
    public DefaultTests(Site site) { this.site = site; }

    [Fact]
    public void ListsTheCompetitionsOfTheTypeThatTheUserBidIn()
    {
        int user = site.User("d1"), other = site.User("d1o");
        // The bid counts differ per row, so each count in the output can be tied to its
        // competition.
        site.Bids(site.Compete("d1running", Site.Future, user), user, 2);
        site.Bids(site.Compete("d1won", Site.Past, user), user, 3);
        site.Bids(site.Compete("d1lost", Site.Past, other), user, 1);
        // ComType 1 keeps it out of type 0 and puts it in type 1.
        site.Bids(site.Compete("d1trial", Site.Future, user, ", ComType", ", 1"), user, 1);
        // Running but without bids by d1, so it must not appear.
        site.Compete("d1notbid", Site.Future, other);

        string html = site.Get("d1", "Default.aspx?type=0");
        Assert.Contains("我正在参与的竞拍", html);
        Assert.Contains("d1running一台</td>", html);
        // Rows come in ID order (running, won, lost). Each shows its bid count, and the won row's
        // result text differs from the other two.
        Assert.Matches("d1running一台</td>(.|\\n)*?您一共出价2次，未成功(.|\\n)*d1won一台</td>(.|\\n)*?您一共出价3次，已成功"
            + "(.|\\n)*d1lost一台</td>(.|\\n)*?您一共出价1次，未成功", html);
        Assert.DoesNotContain("d1trial", html);
        Assert.DoesNotContain("d1notbid", html);

        html = site.Get("d1", "Default.aspx?type=1");
        Assert.Contains("我正在参与的体验游戏", html);
        Assert.Contains("d1trial一台", html);
        Assert.DoesNotContain("d1running", html);
    }

    [Fact]
    public void PagesReachTheSecondPageByTheNextLinkAndByThePageList()
    {
        int user = site.User("d2");
        site.Bids(site.Compete("d2first", Site.Future, user, ", ComType", ", 1"), user, 1);
        site.Bids(site.Compete("d2second", Site.Future, user, ", ComType", ", 1"), user, 1);

        // With two rows, page 1 shows only the first, so a page holds one row here.
        string html = site.Get("d2", "Default.aspx?type=1&txtPage=1");
        Assert.Contains("d2first", html);
        Assert.DoesNotContain("d2second", html);
        // Downpage is the next-page link; Link returns its href, which begins with the query
        // string.
        string next = Site.Link(html, "Downpage");
        string second = site.Get("d2", "Default.aspx" + next);
        Assert.Contains("d2second", second);
        Assert.DoesNotContain("d2first", second);
        Assert.Contains("<span id=\"Nowpage\">2</span>", second);
        // txtPage 0 is expected to show the second row, as the last page does.
        Assert.Contains("d2second", site.Get("d2", "Default.aspx?type=1&txtPage=0"));

        // Posts with DropDownList1 as the event target and value 2, as a change of that drop-down
        // would.
        second = site.Post("d2", "Default.aspx?type=1", html, "DropDownList1", "DropDownList1", "2");
        Assert.Contains("d2second", second);
        Assert.DoesNotContain("d2first", second);
    }

    [Fact]
    public void ShowsNoRowsWithoutBidsOrWithoutAValidSignIn()
    {
        int user = site.User("d3");
        // This user exists but has no bids.
        site.User("d3none");
        site.Bids(site.Compete("d3running", Site.Future, user), user, 1);
        Assert.Contains("d3running", site.Get("d3", "Default.aspx?type=0"));

        // Three ways to get no rows: a user without bids, no cookie at all, and the right name
        // with a wrong password. Each should render the empty block.
        foreach (string html in new[] { site.Get("d3none", "Default.aspx?type=0"), site.Get(null, "Default.aspx?type=0"),
            site.Get("d3", "Default.aspx?type=0", "wrong") })
        {
            Assert.Contains("<div id=\"nocont\">", html);
            Assert.DoesNotContain("d3running", html);
        }
    }
}
