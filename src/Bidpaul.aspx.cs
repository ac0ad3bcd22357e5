/*
 * Shows the logged-in user's price-protected purchases as a paged Repeater, with a page-size box
 * and a page drop-down. The type query value selects already bought, still buyable or given-up
 * items, and it also sets the heading and the empty-list message. Page_Load binds only on the
 * first request. Postbacks from the page-size box or the drop-down rebind using the posted values.
 * GetComTips works out the bid count and its cost per row, and GetName reads one product field.
 * The Repeater handlers decide each row's button and forward the "sub" command to the order page
 * with Type=1.
 */
using System;
using System.Data;
using EvreTix.BLL;
using EvreTix.Model;
using System.Web.UI;
using EvreTix.Common;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvreTix.Components;

public partial class User_BidManage_Bidpaul : System.Web.UI.Page
{
    /// <summary>
    /// Business-layer objects created with each page instance and shared by Bind and the per-row
    /// helpers.
    /// </summary>
    B_User buser = new B_User();
    B_CompleteHistory bcompetehistory = new B_CompleteHistory();
    B_Compete bcompete = new B_Compete();
    B_Product bproduct = new B_Product();

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            Bind();
        }
    }
    void Bind()
    {
        M_UserInfo mu = buser.GetLogin();
        // type drives the heading, the empty-list message and the GetSelectTa query.
        int type = DataConverter.CLng(Request.QueryString["type"]);

        // message stays empty for any type other than 0, 1 or 2, so an empty list then shows a
        // blank nocont block.
        string message = "";
        if (type == 0)
        {
            tipss.InnerText = "已保价购买";
            message = "您还没有已保价购买的商品";
        }
        if (type == 1)
        {
            tipss.InnerText = "可保价购买";
            message = "您还没有可保价购买的商品";
        }
        if (type == 2)
        {
            tipss.InnerText = "放弃购买";
            message = "您还没有放弃购买的商品";
        }


        // A null or empty table skips all paging and shows nocont with message.
        DataTable dt = bcompete.GetSelectTa(type, mu.UserID);
        if (dt != null && dt.Rows.Count > 0)
        {
            nocont.Visible = false;
            conten.Visible = true;

            int CurrentPage = 0;
            
            // The posted drop-down value wins over the CurrentPage query value. Anything that
            // converts to zero or less becomes page 1.
            if (Request.Form["DropDownList1"] != null)
            {
                CurrentPage = DataConverter.CLng(Request.Form["DropDownList1"]);
            }
            else
            {
                CurrentPage = DataConverter.CLng(Request.QueryString["CurrentPage"]);
            }
            if (CurrentPage <= 0) CurrentPage = 1;

            PagedDataSource objPage = new PagedDataSource();
            objPage.DataSource = dt.DefaultView;
            objPage.AllowPaging = true;


            // A posted page size is applied after the query-string one, so it overrides it. With
            // neither present, or with a size below 1, PagedDataSource keeps its default size of 10.
            if (Request.QueryString["txtPage"] != null && Request.QueryString["txtPage"] != "")
            {
                objPage.PageSize = DataConverter.CLng(Request.QueryString["txtPage"]);

            }
            if (Request.Form["txtPage"] != null && Request.Form["txtPage"] != "")
            {
                objPage.PageSize = DataConverter.CLng(Request.Form["txtPage"]);
            }
            if (objPage.PageSize < 1) objPage.PageSize = 10;

            // CurrentPage is 1-based, while PagedDataSource's index is 0-based.
            objPage.CurrentPageIndex = CurrentPage - 1;

            if (dt != null)
            {
                // If all rows fit on one page, the requested page is ignored. For example, 6 rows
                // at size 10 with CurrentPage=2 show page 1.
                if (objPage.PageSize >= dt.Rows.Count)
                {
                    objPage.CurrentPageIndex = 0;
                    CurrentPage = 1;

                }
            }
            repf.DataSource = objPage;

            repf.DataBind();






            Allnum.Text = dt.Rows.Count.ToString();

            // For example, 25 rows at size 10 give pageCount 3. Being on page 3 disables Downpage
            // and clamps NextPageNumber to 3. Being on page 1 sets PrevPageNumber to 0 and
            // disables Nextpage.
            int pageCount = objPage.PageCount;
            int PrevPageNumber;
            int NextPageNumber;
            int lastpage;
            PrevPageNumber = CurrentPage - 1;
            NextPageNumber = CurrentPage + 1;
            lastpage = pageCount;
            if (pageCount <= CurrentPage)
            {
                NextPageNumber = pageCount;
                Downpage.Enabled = false;
            }
            else
            {
                Downpage.Enabled = true;
            }
            if (PrevPageNumber <= 0)
            {
                PrevPageNumber = 0;

                Nextpage.Enabled = false;
            }
            else
            {
                Nextpage.Enabled = true;
            }
            // Every link carries the type and the page size in txtPage, so the list and the chosen size survive plain GET
            // navigation.
            Toppage.Text = "<a href=?type=" + type + "&Currentpage=0&txtPage=" + objPage.PageSize + ">首页</a>";
            if (Nextpage.Enabled)
            {
                Nextpage.Text = "<a href=?type=" + type + "&Currentpage=" + PrevPageNumber.ToString() + "&txtPage=" + objPage.PageSize + ">上一页</a>";
            }
            else
            {
                Nextpage.Text = "上一页";
            }
            if (Downpage.Enabled)
            {
                Downpage.Text = "<a href=?type=" + type + "&Currentpage=" + NextPageNumber.ToString() + "&txtPage=" + objPage.PageSize + ">下一页</a>";
            }
            else
            {
                Downpage.Text = "下一页";
            }
            // Endpage always links to pageCount, even from the last page.
            Endpage.Text = "<a href=?type=" + type + "&Currentpage=" + lastpage.ToString() + "&txtPage=" + objPage.PageSize + ">尾页</a>";
            Nowpage.Text = CurrentPage.ToString();
            PageSize.Text = pageCount.ToString();
            txtPage.Text = objPage.PageSize.ToString();
            // The drop-down is rebuilt on every bind, with one item per page from 1 to pageCount.
            DropDownList1.Items.Clear();
            for (int i = 1; i <= pageCount; i++)
            {
                DropDownList1.Items.Add(i.ToString());
            }
            //设置当前页码为选定状态
            for (int j = 0; j < DropDownList1.Items.Count; j++)
            {
                if (DropDownList1.Items[j].Value == this.Nowpage.Text)
                {
                    DropDownList1.SelectedValue = Nowpage.Text;
                    break;
                }
            }



        }
        else
        {
            nocont.Visible = true;
            conten.Visible = false;
            nocont.InnerHtml = message;
        }
    }

    /// <summary>
    /// The cost is the number of this user's history rows for the compete id, times dep, times the
    /// configured exchange rate. For example, 4 bids with dep 2 and a rate of 0.5 give "您出价4次
    /// 花费：¥4".
    /// </summary>
    public string GetComTips(string id, string dep)
    {
        int compnum = 0;


        // The rate is the money side of the configured exchange divided by its dummy-purse side,
        // as set in SiteConfig.UserConfig.
        double DummyPurseExchangeRate = SiteConfig.UserConfig.MoneyExchangeDummyPurseByMoney / SiteConfig.UserConfig.MoneyExchangeDummyPurseByDummyPurse;


        // GetLogin is called on each call to find the current user, independently of Bind.
        DataTable histable = bcompetehistory.GetSelect(DataConverter.CLng(id), buser.GetLogin().UserID);
        if (histable != null && histable.Rows.Count > 0)
        {
            compnum = histable.Rows.Count;
        }


        return "您出价" + compnum + "次" + "   花费：¥" + (compnum * DataConverter.CLng(dep) * DummyPurseExchangeRate).ToString();
    }
    /// <summary>
    /// type picks the field: "0" gives the name, "1" the thumbnail path, "2" ShiPrice and "3"
    /// LinPrice. A missing product or any other type returns an empty string.
    /// </summary>
    public string GetName(string shopid, string type)
    {
        M_Product pro = bproduct.GetproductByid(DataConverter.CLng(shopid));
        string st = "";
        if (pro != null && type == "0")
        {
            st = pro.Proname;
        }
        if (pro != null && type == "1")
        {
            // Relative thumbnails get a leading slash ("img/p.jpg" becomes "/img/p.jpg"). Empty or
            // already rooted paths pass through unchanged.
            if (!string.IsNullOrEmpty(pro.Thumbnails) && pro.Thumbnails.Substring(0, 1) != "/")
            {
                st = "/" + pro.Thumbnails;
            }
            else
            {
                st = pro.Thumbnails;
            }
        }
        if (pro != null && type == "2")
        {
            st = pro.ShiPrice.ToString();
        }
        if (pro != null && type == "3")
        {
            st = pro.LinPrice.ToString();
        }
        return st;
    }

    /// <summary>
    /// Rebinding is needed here because Page_Load binds only when the request is not a postback.
    /// </summary>
    protected void txtPage_TextChanged(object sender, EventArgs e)
    {
        Bind();
    }
    protected void DropDownList1_SelectedIndexChanged(object sender, EventArgs e)
    {
        Bind();
    }

    protected void repf_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        // Header, footer and separator items are skipped.
        if (e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.Item)
        {

            HiddenField hforderid = (e.Item.FindControl("hforderid") as HiddenField);
            HiddenField hfstate = (e.Item.FindControl("hfstate") as HiddenField);

            LinkButton lbtsub = (e.Item.FindControl("subm") as LinkButton);
            HtmlInputButton btnhf = (e.Item.FindControl("b") as HtmlInputButton);

            // A state value of 5 always shows button b and hides subm, whatever the order id. For
            // other states, a positive hforderid value does the same, and otherwise subm is shown.
            if (DataConverter.CLng(hfstate.Value) == 5)
            {
                lbtsub.Visible = false;
                btnhf.Visible = true;
            }
            else
            {

                if (DataConverter.CLng(hforderid.Value) > 0)
                {
                    lbtsub.Visible = false;
                    btnhf.Visible = true;
                }
                else
                {
                    lbtsub.Visible = true;
                    btnhf.Visible = false;
                }
            }
        }
    }
    protected void repf_ItemCommand(object source, RepeaterCommandEventArgs e)
    {
        // The argument is treated as a compete id. Only a found record with a positive ID
        // redirects; otherwise the click does nothing.
        if (e.CommandName == "sub")
        {
            M_Compete model = bcompete.GetSelect(DataConverter.CLng(e.CommandArgument));
            if (model != null && model.ID > 0)
            {
                Response.Redirect("BidOrderlist.aspx?cid=" + model.ID + "&Type=1");
            }
        }
    }
}
