/*
 * Lists the competitions the logged-in user has bid in, as a paged Repeater, with the type query
 * value choosing the heading and the list. Bind first collects the competition ids from the user's
 * bid history into a comma-separated string and passes it to SelectCom. It then pages the result
 * the same way on the first request and on postbacks from the page-size box or the drop-down. For
 * each row, GetComTips reports the bid count and whether the user won, and GetName returns one
 * product field.
 */
using System;
using System.Data;
using EvreTix.BLL;
using EvreTix.Model;
using System.Web.UI;
using EvreTix.Common;
using System.Web.UI.WebControls;

public partial class User_BidManage_Default : System.Web.UI.Page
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
        // Values other than 0 and 1 keep the heading text unchanged but still reach SelectCom.
        int type = DataConverter.CLng(Request.QueryString["type"]);
        if (type == 0)
        {
            tipss.Text = "我正在参与的竞拍";
        }
        if (type == 1)
        {
            tipss.Text = "我正在参与的体验游戏";
        }
        // Each history row adds its CompeteID followed by a comma. Duplicates are kept, so rows 5,
        // 9 and 5 give "5,9,5,", which is trimmed to "5,9,5".
        DataTable histable = bcompetehistory.SelectByuseid(mu.UserID);
        string cstr = "";
        if (histable != null && histable.Rows.Count > 0)
        {
            foreach (DataRow dr in histable.Rows)
            {
                cstr += dr["CompeteID"].ToString() + ",";
            }
            if (!string.IsNullOrEmpty(cstr) && cstr.Substring(cstr.Length - 1) == ",")
            {
                cstr = cstr.Substring(0, cstr.Length - 1);
            }
            // After trimming, the string can be empty only when a single row had an empty
            // CompeteID; it then becomes "-1". When there is no history at all, cstr stays an
            // empty string.
            if (string.IsNullOrEmpty(cstr))
            {
                cstr = "-1";
            }
        }

        // cstr carries the id list built above, and the user id argument is 0 here.
        DataTable dt = bcompete.SelectCom(1, 0, cstr, type);
        if (dt != null && dt.Rows.Count > 0)
        {
            nocont.Visible = false;
            conten.Visible = true;

            int CurrentPage = 0;
            
            // A posted drop-down value beats the CurrentPage query value. Results of zero or less
            // become page 1.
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

            // Converts the 1-based page number to PagedDataSource's 0-based index.
            objPage.CurrentPageIndex = CurrentPage - 1;

            if (dt != null)
            {
                // When one page holds every row, page 1 is forced. For example, 9 rows at size 10
                // with CurrentPage=4 show page 1.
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
            // NextPageNumber is clamped to 3. On page 1 PrevPageNumber becomes 0 and Nextpage is
            // disabled.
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
            // Links repeat type and txtPage so the list and the page size are kept across GET navigation.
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
            // Endpage is always a link, even when already on the last page.
            Endpage.Text = "<a href=?type=" + type + "&Currentpage=" + lastpage.ToString() + "&txtPage=" + objPage.PageSize + ">尾页</a>";
            Nowpage.Text = CurrentPage.ToString();
            PageSize.Text = pageCount.ToString();
            txtPage.Text = objPage.PageSize.ToString();
            // The drop-down gets one item per page, rebuilt on every bind.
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
    /// Returns an empty string when the compete record is not found or its ID is not positive.
    /// </summary>
    public string GetComTips(string id)
    {
        string message = "";

        int compnum = 0;
        M_Compete model = bcompete.GetSelect(DataConverter.CLng(id));
        DataTable histable = bcompetehistory.GetSelect(DataConverter.CLng(id), buser.GetLogin().UserID);
        if (histable != null && histable.Rows.Count > 0)
        {
            compnum = histable.Rows.Count;
        }
        if (model != null && model.ID > 0)
        {
            // A competition with ComState 1 whose EndTime is still in the future counts as not won
            // yet. Otherwise the user has won only if LastUserID matches the logged-in user.
            if (model.ComState == 1 && model.EndTime > DateTime.Now)
            {
                message = "您一共出价" + compnum + "次，未成功";
            }
            else
            {
                if (model.LastUserID == buser.GetLogin().UserID)
                {
                    message = "您一共出价" + compnum + "次，已成功";
                }
                else
                {
                    message = "您一共出价" + compnum + "次，未成功";
                }
            }
        }

        return message;
    }
    /// <summary>
    /// type picks the field: "0" gives the name, "1" the trimmed description, "2" ShiPrice, "3" the
    /// name joined to ProUnit and "4" the thumbnail path. A missing product or any other type
    /// returns an empty string.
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
            st = pro.Proinfo;
            // Descriptions longer than 75 characters are cut to 75 and get "..." added. A
            // 100-character text becomes 78 characters.
            if (st.Length > 75)
            {
                st = st.Substring(0, 75) + "...";
            }
        }
        if (pro != null && type == "2")
        {
            st = pro.ShiPrice.ToString();
        }
        if (pro != null && type == "3")
        {
            st = pro.Proname + "一" + pro.ProUnit;
        }
        if (pro != null && type == "4")
        {
            // A relative thumbnail gets a leading slash ("pic/x.jpg" becomes "/pic/x.jpg"). Empty
            // or rooted paths are returned as they are.
            if (!string.IsNullOrEmpty(pro.Thumbnails) && pro.Thumbnails.Substring(0, 1) != "/")
            {
                return "/" + pro.Thumbnails;
            }
            else
            {
                return pro.Thumbnails;
            }
        }
        return st;
    }

    /// <summary>
    /// Both handlers rebind because Page_Load skips Bind on postbacks.
    /// </summary>
    protected void txtPage_TextChanged(object sender, EventArgs e)
    {
        Bind();
    }
    protected void DropDownList1_SelectedIndexChanged(object sender, EventArgs e)
    {
        Bind();
    }
}
