/*
 * Lists the logged-in user's won bids as a paged Repeater, with first, previous, next and last
 * links, a page-size box and a page drop-down. The type query value picks both the list and its
 * heading. Page_Load binds only on the first request. Later postbacks from the page-size box or
 * the drop-down call Bind again, which rebuilds the list from the posted values. GetComTips and
 * GetName return per-row text from a compete id or product id, and the Repeater handlers choose
 * each row's button and send the "sub" command to the order page.
 */
using System;
using System.Data;
using EvreTix.BLL;
using EvreTix.Model;
using System.Web.UI;
using EvreTix.Common;
using System.Web.UI.WebControls;

public partial class User_BidManage_BidEnd : System.Web.UI.Page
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
        // Values other than 0 and 1 leave the heading text unchanged but are still passed to
        // SelectCom below.
        int type = DataConverter.CLng(Request.QueryString["type"]);
        if (type == 0)
        {
            tipss.InnerText = "竞拍成功";
        }
        if (type == 1)
        {
            tipss.InnerText = "体验游戏竞拍成功";
        }
        // A null or empty result shows the nocont block and hides the list.
        DataTable dt = bcompete.SelectCom(2, mu.UserID, "", type);
        if (dt != null && dt.Rows.Count > 0)
        {
            nocont.Visible = false;
            conten.Visible = true;

            int CurrentPage = 0;

            // A posted drop-down value takes precedence over the CurrentPage query value, so a
            // postback keeps the page the user picked. Zero or negative values become page 1 on
            // the next line.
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


            if (Request.QueryString["txtPage"] != null && Request.QueryString["txtPage"] != "")
            {
                objPage.PageSize = DataConverter.CLng(Request.QueryString["txtPage"]);

            }
            // A posted page size overrides the query-string one. With neither present, or with a
            // size below 1, PagedDataSource's default of 10 applies.
            if (Request.Form["txtPage"] != null && Request.Form["txtPage"] != "")
            {
                objPage.PageSize = DataConverter.CLng(Request.Form["txtPage"]);
            }
            if (objPage.PageSize < 1) objPage.PageSize = 10;

            // PagedDataSource counts pages from 0, while CurrentPage counts from 1.
            objPage.CurrentPageIndex = CurrentPage - 1;

            if (dt != null)
            {
                // When every row fits on one page, any requested page is forced back to 1. For
                // example, 8 rows with size 10 and CurrentPage=3 show page 1.
                if (objPage.PageSize >= dt.Rows.Count)
                {
                    objPage.CurrentPageIndex = 0;
                    CurrentPage = 1;

                }
            }
            repf.DataSource = objPage;

            repf.DataBind();






            Allnum.Text = dt.Rows.Count.ToString();

            // For example, 25 rows at size 10 give pageCount 3. On page 3 Downpage is disabled and
            // NextPageNumber is clamped to 3. On page 1 PrevPageNumber is held at 0 and Nextpage
            // is disabled.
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
            // Each link carries type and txtPage so the list and the page size survive GET navigation.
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
            // Endpage is always rendered as a link, even when the current page is already the last
            // one.
            Endpage.Text = "<a href=?type=" + type + "&Currentpage=" + lastpage.ToString() + "&txtPage=" + objPage.PageSize + ">尾页</a>";
            Nowpage.Text = CurrentPage.ToString();
            PageSize.Text = pageCount.ToString();
            txtPage.Text = objPage.PageSize.ToString();
            // The drop-down is refilled on every bind so that its items match the current page
            // count.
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
        }
    }

    /// <summary>
    /// Counts the logged-in user's history rows for the given compete id. With no rows the text is
    /// "您出价0次".
    /// </summary>
    public string GetComTips(string id)
    {


        int compnum = 0;
        // GetLogin is called again here on each call rather than reusing the user from Bind.
        DataTable histable = bcompetehistory.GetSelect(DataConverter.CLng(id), buser.GetLogin().UserID);
        if (histable != null && histable.Rows.Count > 0)
        {
            compnum = histable.Rows.Count;
        }

        return "您出价" + compnum + "次";
    }
    /// <summary>
    /// type picks the field: "0" gives the product name, "1" the thumbnail path and "2" ShiPrice. A
    /// missing product or any other type returns an empty string.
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
            // A relative thumbnail gets a leading slash, so "upload/a.jpg" becomes
            // "/upload/a.jpg". Empty or already rooted paths are returned unchanged.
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
        return st;
    }

    /// <summary>
    /// Both postback handlers rebind because Page_Load skips Bind on postbacks.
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
        // Header, footer and separator items are skipped. Only Item and AlternatingItem rows are
        // searched for these controls.
        if (e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.Item)
        {

            HiddenField hforderid = (e.Item.FindControl("hforderid") as HiddenField);

            LinkButton lbtsub = (e.Item.FindControl("subm") as LinkButton);
            LinkButton brf = (e.Item.FindControl("hf") as LinkButton);

            // A positive value in hforderid shows hf and hides subm. Otherwise subm is shown and
            // hf hidden.
            if (DataConverter.CLng(hforderid.Value) > 0)
            {
                lbtsub.Visible = false;
                brf.Visible = true;
            }
            else
            {
                lbtsub.Visible = true;
                brf.Visible = false;
            }
        }
    }
    protected void repf_ItemCommand(object source, RepeaterCommandEventArgs e)
    {
        // The command argument is read as a compete id. The redirect happens only when that record
        // is found with a positive ID; otherwise the click does nothing.
        if (e.CommandName == "sub")
        {
            M_Compete model = bcompete.GetSelect(DataConverter.CLng(e.CommandArgument));
            if (model != null && model.ID > 0)
            {
                Response.Redirect("BidOrderlist.aspx?cid=" + model.ID + "&Type=2");
            }
        }
    }
}
