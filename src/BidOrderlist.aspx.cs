/*
 * Turns a bid the signed-in user took part in into a shop order. On the first request, Page_Load
 * fills the city, payment, delivery and saved-address controls and prices the bid's product from
 * the user's bid count. It then calls AddCartPro to create a one-item cart, whose id it keeps in
 * the hfcid hidden field. Button1_Click reads hfcid and hfid on the postback, checks stock and
 * writes the order. It then moves the cart items onto the order, deletes the cart and links the
 * bid record to the new order id. Label text comes from the first row of Cartinfo.xml, which is
 * loaded on every request.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using System.Data;
using EvreTix.Common;
using EvreTix.Components;
using EvreTix.Model;
using EvreTix.BLL;
public partial class User_BidManage_BidOrderlist : System.Web.UI.Page
{
    protected B_Product bproduct = new B_Product();
    protected B_User buser = new B_User();
    protected B_CartPro bcartpro = new B_CartPro();
    protected B_Cart bcart = new B_Cart();
    protected B_OrderList borderlist = new B_OrderList();
    protected B_PayPlat bpayplat = new B_PayPlat();
    protected B_Delivier bdelivier = new B_Delivier();
    protected XmlDocument objXmlDoc = new XmlDocument();
    protected DataSet fileset = new DataSet();
    /// <summary>
    /// First table of Cartinfo.xml; its row 0 holds the messageNN columns used for all status text
    /// shown in Label1.
    /// </summary>
    protected DataTable infotable;
    protected string UserName = "";
    protected string filename;
    private B_Card bc = new B_Card();
    private B_CardType bcType = new B_CardType();
    private B_UserRecei buserrecei = new B_UserRecei();
    protected B_Compete bcompete = new B_Compete();
    protected B_CompleteHistory bcompetehistory = new B_CompleteHistory();
    protected string meinfo = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            // Fixed list of province and region names separated by the '、' mark;
            // RemoveEmptyEntries drops the empty piece left by any doubled separator.
            string cityinfo = "辽宁、吉林、黑龙江、河北、山西、陕西、甘肃、青海、山东、安徽、江苏、浙江、河南、湖北、湖南、江西、台湾、福建、云南、海南、" +
                                  "四川、贵州、广东、内蒙古、新疆、广西、西藏、宁夏、北京、上海、天津、重庆、香港、澳门";
            string[] city = cityinfo.Split(new char[] { '、' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < city.Length; i++)
            {
                this.DropDownList1.Items.Add(city[i].Trim());
            }
            this.DropDownList1.SelectedValue = SiteConfig.DeliverConfig.City;
            hftype.Value = Request.QueryString["Type"];
        }
        // Loaded outside the IsPostBack checks because Button1_Click, which runs on a postback,
        // reads its messages from infotable.
        filename = Server.MapPath("/config/Cartinfo.xml");
        fileset.ReadXml(filename);
        infotable = fileset.Tables[0].DefaultView.Table;

        if (!IsPostBack)
        {
            DataTable paydt = bpayplat.GetPayPlatAll();
            DataView dpayview = paydt.DefaultView;
            DataTable payplattable = dpayview.ToTable(false, new string[] { "PayPlatName", "PayPlatID" });
            // Keyed by PayPlatID with the platform name as value; Hashtable.Add throws if two rows
            // share an id, and the bound list follows hash order, not table order.
            System.Collections.Hashtable payht = new System.Collections.Hashtable();
            foreach (DataRow dr in payplattable.Rows)
            {
                payht.Add(dr[1].ToString(), dr[0].ToString());
            }

            DataTable dt = bdelivier.GetDelivierAll();
            DataView dv = dt.DefaultView;
            DataTable delivierable = dv.ToTable(false, new string[] { "deliname", "id" });
            Payment.DataSource = payht;
            Payment.DataValueField = "key";
            Payment.DataTextField = "value";
            Payment.DataBind();
            Delivery.DataSource = delivierable;
            Delivery.DataValueField = "id";
            Delivery.DataTextField = "deliname";
            Delivery.DataBind();
            Receiver.Text = buser.GetLogin().UserName;
            // Shows the freight for whichever delivery method DataBind left selected (the first
            // item), so the label is filled before the user picks one.
            GetYunFei(DataConverter.CLng(Delivery.SelectedValue));
            Binddddizhi();

            // The bid id comes from the cid query value; CLng turns a missing or bad value into a
            // number that the ID > 0 check below then rejects.
            M_Compete MCompete = bcompete.GetSelect(DataConverter.CLng(Request.QueryString["cid"]));

            if (MCompete != null && MCompete.ID > 0)
            {
                // Kept in a hidden field so Button1_Click can attach the new order to this bid
                // after the postback.
                hfid.Value = MCompete.ID.ToString();

                M_Product product = bproduct.GetproductByid(MCompete.ShopId);
                lbllinkpri.Text = product.LinPrice.ToString();

                this.prodectid.Value = product.ID.ToString();

                //得到出价次数
                int cishu = 0;
                // Every history row for this bid and user counts as one bid placed, so cishu is
                // the user's bid count.
                DataTable dtjishu = bcompetehistory.GetSelect(MCompete.ID, buser.GetLogin().UserID);
                if (dtjishu != null && dtjishu.Rows.Count > 0)
                {
                    cishu = dtjishu.Rows.Count;
                }
                

                //显示保底价格
                lblbaodian.Text = (cishu * MCompete.DepVal).ToString();
                //判断是否可以使用金币
                if (DataConverter.CLng(Request.QueryString["type"]) == 1)
                {
                    //换算
                    //金币=》RMB RMB÷金币 
                    double DummyPurseExchangeRate = SiteConfig.UserConfig.MoneyExchangeDummyPurseByMoney / SiteConfig.UserConfig.MoneyExchangeDummyPurseByDummyPurse;
                    //采购价-出价次数*保底价（换算）
                    lblshijia.Text = (product.LinPrice - cishu*MCompete.DepVal*DummyPurseExchangeRate).ToString();
                }
                else
                {
                    // Without type 1 the order is priced at the bid's starting price.
                    lblshijia.Text = MCompete.InitPrice.ToString();
                }
            }
            // Runs on every first load, after lblshijia is set, because the cart total is read
            // back from that label.
            AddCartPro();
        }
    }
    /// <summary>
    /// Creates a cart holding exactly one unit of the bid product at the price shown in lblshijia,
    /// and stores the cart's id in hfcid for Button1_Click.
    /// </summary>
    private void AddCartPro()
    {
        M_Product Prod = bproduct.GetproductByid(DataConverter.CLng(this.prodectid.Value));
        int carid = 0;
        // Cart number is "CT" plus the current date and time parts joined without zero padding; it
        // is the only key used below to find the new cart row.
        string cartno = "CT" + Convert.ToString(System.DateTime.Now.Year) + Convert.ToString(System.DateTime.Now.Month) + Convert.ToString(System.DateTime.Now.Day)
            + Convert.ToString(System.DateTime.Now.Hour) + Convert.ToString(System.DateTime.Now.Minute) + Convert.ToString(System.DateTime.Now.Second) + Convert.ToString(System.DateTime.Now.Millisecond);
        M_Cart Carmodel = new M_Cart();
        Carmodel.ID = 0;
        Carmodel.Username = buser.GetLogin().UserName;
        Carmodel.Cartid = cartno;
        Carmodel.userid = buser.GetLogin().UserID;
        Carmodel.Addtime = System.DateTime.Now;
        Carmodel.Getip = getIP();
        Carmodel.AllMoney = DataConverter.CDouble(lblshijia.Text);
        Carmodel.Pronum = 1;

        bcart.Add(Carmodel);
        // The cart id is read back by searching for the cart number, because the result of Add is
        // not used; if nothing is found, carid stays 0.
        DataTable dtcar = bcart.FondCartno(cartno);
        if (dtcar != null && dtcar.Rows.Count > 0)
        {
            carid = DataConverter.CLng(dtcar.Rows[0]["id"].ToString());
        }
        hfcid.Value = carid.ToString();

        M_CartPro cart = new M_CartPro();
        cart.Addtime = System.DateTime.Now;
        cart.CartID = carid;
        cart.ProID = Prod.ID;
        cart.Shijia = DataConverter.CDouble(lblshijia.Text);
        cart.Danwei = Prod.ProUnit;
        cart.Proname = Prod.Proname;
        cart.Username = buser.GetLogin().UserName;
        cart.Bindpro = "";
        cart.Pronum = 1;
        cart.AllMoney = DataConverter.CDouble(lblshijia.Text);

        bcartpro.Add(cart);

        // Writes the product's own current stock value back, so the stock count does not change
        // here; the real deduction happens in Button1_Click.
        bproduct.ProUpStock(Prod.ID, Prod.Stock);

    }
    public string getIP()
    {
        string result = string.Empty;
        result = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];

        if (result == null || result == string.Empty)
        {
            result = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
        }

        if (result == null || result == string.Empty)
        {
            result = HttpContext.Current.Request.UserHostAddress;
        }
        if (result == null || result == string.Empty)
        {
            return "0.0.0.0";
        }
        return result;
    }

    /// <summary>
    /// Lists the user's saved addresses in dddizhi and copies one into the form; the list is hidden
    /// when no user is logged in.
    /// </summary>
    private void Binddddizhi()
    {

        M_UserInfo modelusr = buser.GetLogin();
        if (modelusr != null && modelusr.UserID > 0)
        {
            int ID = 0;
            dddizhi.Visible = true;
            DataTable dthuiyuandizhi = buserrecei.Select_userID(modelusr.UserID, -1);

            if (dthuiyuandizhi != null && dthuiyuandizhi.Rows.Count > 0)
            {
                // Starts with the first row's id; any row flagged isDefault "1" replaces it, the
                // last such row winning.
                ID = DataConverter.CLng(dthuiyuandizhi.Rows[0]["id"].ToString());

                foreach (DataRow dr in dthuiyuandizhi.Rows)
                {
                    ListItem li = new ListItem();
                    li.Value = dr["id"].ToString();
                    li.Text = dr["Street"].ToString();
                    if (dr["isDefault"].ToString().Trim() == "1")
                    {
                        ID = DataConverter.CLng(dr["id"].ToString());
                    }
                    this.dddizhi.Items.Add(li);
                }
            }

            // With no saved rows ID is still 0, and the ID > 0 check leaves the form fields
            // untouched.
            M_UserRecei Mdizhi = buserrecei.GetSelect(ID);
            if (Mdizhi != null && Mdizhi.ID > 0)
            {
                dddizhi.SelectedValue = ID.ToString();
                this.Receiver.Text = Mdizhi.ReceivName;
                // Provinces is stored as "province city" separated by a space; e.g. "A B" with
                // street "X" becomes "A省B市X" in Jiedao, the form that adddizhi splits apart again.
                string[] str = Mdizhi.Provinces.Split(' ');
                string strjiedao = "";
                if (str != null && str.Length > 1)
                {
                    strjiedao = str[0] + "省" + str[1] + "市";
                }
                this.Jiedao.Text = strjiedao + Mdizhi.Street;
                this.Email.Text = Mdizhi.Email;
                // A phone value of "-" counts as empty, and the mobile number is filled only when
                // there is no usable phone.
                if (!string.IsNullOrEmpty(Mdizhi.phone) && Mdizhi.phone.Trim() != "-")
                {
                    this.Phone.Text = Mdizhi.phone;
                }
                else if (!string.IsNullOrEmpty(Mdizhi.MobileNum))
                {
                    this.Mobile.Text = Mdizhi.MobileNum;
                }
                this.ZipCode.Text = Mdizhi.Zipcode;
            }
        }
        else
        {
            dddizhi.Visible = false;
        }

    }
    /// <summary>
    /// Shows the freight (delitype) in yuan; an unknown id leaves the label as it was.
    /// </summary>
    private void GetYunFei(int id)
    {
        M_Delivier Md = bdelivier.GetDelivierByid(id);
        if (Md != null && Md.id > 0)
        {
            this.lblYunFei.Text = Md.delitype.ToString() + "元";
        }
    }
    /// <summary>
    /// Places the order for the cart created on first load: stock check, order row, VIP discount,
    /// stock deduction, moving cart items onto the order, then the redirect.
    /// </summary>
    protected void Button1_Click(object sender, EventArgs e)
    {
        string Addusername = buser.GetLogin().UserName;
        int klstatus = 0;
        string pstring = "";
        //验证库存
        int userid = buser.GetLogin().UserID;

        int idcart = DataConverter.CLng(hfcid.Value);
        DataTable carprotable = bcartpro.GetCartProCartID(idcart);
        // Stock is only checked for products with JisuanFs 1 and Allowed 0; each short item adds
        // its name plus '、' to pstring for the error message.
        for (int i = 0; i < carprotable.Rows.Count; i++)
        {
            int cartpronum = DataConverter.CLng(carprotable.Rows[i]["Pronum"]);
            int idprodect1 = DataConverter.CLng(carprotable.Rows[i]["ProID"]);
            M_Product Mprodectstock = bproduct.GetproductByid(idprodect1);
            if (Mprodectstock.JisuanFs == 1 && Mprodectstock.Allowed == 0)
            {
                // Stock 2 with 3 in the cart gives -1, which blocks the order.
                int shengyu = Mprodectstock.Stock - cartpronum;
                if (shengyu < 0)
                {
                    klstatus++;
                    pstring = pstring + carprotable.Rows[i]["Proname"] + "、";
                }
            }
        }
        if (klstatus == 0)
        {
            M_Cart carmodel = bcart.GetCartByid(idcart);
            double allmoney = carmodel.AllMoney;


            // Order number uses the same unpadded timestamp pattern as the cart number and is used
            // below to read back the new order's id.
            string orderid = "DD" + Convert.ToString(System.DateTime.Now.Year) + Convert.ToString(System.DateTime.Now.Month) + Convert.ToString(System.DateTime.Now.Day)
             + Convert.ToString(System.DateTime.Now.Hour) + Convert.ToString(System.DateTime.Now.Minute) + Convert.ToString(System.DateTime.Now.Second) + Convert.ToString(System.DateTime.Now.Millisecond);
            M_OrderList model = new M_OrderList();
            model.id = 0;
            model.Receiver = DataSecurity.FilterBadChar(Request.Form["Receiver"]);
            model.Jiedao = DataSecurity.FilterBadChar(this.Jiedao.Text);
            model.Email = DataSecurity.FilterBadChar(this.Email.Text);
            model.Payment = DataConverter.CLng(Payment.Text);
            model.Invoice = DataSecurity.FilterBadChar(this.Invoice.Text);
            model.city = DataSecurity.FilterBadChar(this.DropDownList1.SelectedValue);
            if (this.Invoiceneeds.Checked)
                model.Invoiceneeds = 1;
            else
                model.Invoiceneeds = 0;
            model.Deliverytime = DataConverter.CLng(this.Deliverytime.Text);
            model.Phone = DataSecurity.FilterBadChar(this.Phone.Text);
            model.ZipCode = DataSecurity.FilterBadChar(this.ZipCode.Text);
            // Mobile keeps both a numeric conversion and the raw posted text.
            model.Mobile = DataConverter.CLng(Request.Form["Mobile"]);
            model.MobileNum = Request.Form["Mobile"];
            model.Delivery = DataConverter.CLng(Request.Form["Delivery"]);
            model.OrderNo = orderid;
            model.Reuser = DataSecurity.FilterBadChar(Request.Form["Receiver"]);

            model.Rename = Addusername;
            model.Guojia = "";
            model.Shengfen = "";
            model.Chengshi = "";
            model.Diqu = "";
            model.Outstock = 0;
            model.Ordermessage = "";
            model.Merchandiser = "";
            model.Internalrecords = "";
            M_UserInfo Muser = buser.GetLogin();
            M_Card Mcard = bc.SelectUser(Muser.UserID);
            // Discount applies only when the user's card exists, has CardState 2 and has not
            // passed its CircumscribeTime.
            if (Mcard.Card_ID > 0 && Mcard.CardState == 2 && Mcard.CircumscribeTime >= System.DateTime.Now && Muser.UserID > 0)
            {
                M_CardType Mctype = bcType.SelectType(Mcard.VIPType);
                // The alert is written straight into the response and processing continues; the
                // text is JavaScript-escaped before it goes into the script.
                Response.Write("<script language=javascript>alert('你已激活VIP卡，享受优惠:" + HttpUtility.JavaScriptStringEncode(Mctype.typename + Muser.UserID) + "'); </script>");
                // iscount is the discount fraction: 100 with iscount 0.2 gives 80.
                allmoney = allmoney * (1 - DataConverter.CDouble(Mctype.iscount));
                model.IsCount = true;
            }
            else
            {
                model.IsCount = false;

            }
            model.Ordersamount = allmoney;
            model.Receivablesamount = 0;
            model.Specifiedprice = allmoney;
            model.Freight = 0;
            model.Developedvotes = 0;
            model.OrderStatus = 0;
            model.Paymentstatus = 0;
            model.StateLogistics = 0;
            model.Signed = 0;
            model.Settle = 0;
            model.Aside = 0;
            model.Suspended = 0;
            model.Ordertype = 0;
            model.AddTime = System.DateTime.Now;
            model.AddUser = Addusername;
            model.Userid = userid;
            model.Integral = DataConverter.CLng(Request.Form["jifen"]);

            model.Freight_remark = " ";
            model.Balance_remark = "";
            if (borderlist.Add(model))
            {
                DataTable dtid = borderlist.GetOrderbyOrderNo(orderid);
                if (dtid.Rows.Count > 0)
                {

                    int ordid = DataConverter.CLng(dtid.Rows[0]["id"]);
                    // Cart items are read again because stock may have changed since the check
                    // above.
                    DataTable cartprotable = bcartpro.GetCartProCartID(idcart);
                    for (int j = 0; j < cartprotable.Rows.Count; j++)
                    {
                        int cpnum = DataConverter.CLng(cartprotable.Rows[j]["Pronum"].ToString());
                        int cpid = DataConverter.CLng(cartprotable.Rows[j]["ProID"].ToString());
                        M_Product cpProdect = bproduct.GetproductByid(cpid);
                        // Every JisuanFs 1 product is reduced by its cart quantity here, whether
                        // or not Allowed is 0.
                        if (cpProdect.JisuanFs == 1)
                        {
                            int gdshenyu = cpProdect.Stock - cpnum;
                            bproduct.ProUpStock(cpid, gdshenyu);
                        }

                    }
                    // Moves the cart items onto the order id before the cart itself is deleted.
                    bcartpro.UpCartProorcode(ordid, idcart);
                    bcart.DeleteByID(idcart);
                    if (ckdizhi.Checked)
                    {
                        adddizhi();
                    }
                    this.Label1.Text = infotable.Rows[0]["message22"].ToString() + orderid + "!";
                    // The city read straight from the posted form is kept in session and also
                    // passed on in the redirect URL.
                    Session["city"] = Request.Form["DropDownList1"].ToString();
                    //已提交的竞价

                    bcompete.GetUpdateOrderId(DataConverter.CLng(hfid.Value),ordid);

                    // Redirect is done by script; each value is URL-encoded, then
                    // JavaScript-escaped for the quoted string.
                    Response.Write("<script language=javascript>location.href='/OrderOver.aspx?OrderCode=" + HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(orderid)) + "&city=" + HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(Request.Form["DropDownList1"].ToString())) + "';</script>");
                }
                else
                {
                    this.Label1.Text = infotable.Rows[0]["message23"].ToString();
                }
            }
            else
            {
                this.Label1.Text = infotable.Rows[0]["message24"].ToString();
            }
        }
        else
        {
            // Names of products that are short of stock sit between two configured messages, and
            // the button is disabled so the order can't be resent.
            this.Label1.Text = infotable.Rows[0]["message25"].ToString() + pstring + infotable.Rows[0]["message26"].ToString();
            this.Button1.Enabled = false;
        }
    }
    /// <summary>
    /// Saves the form's address as a new default address, splitting Jiedao the way Binddddizhi
    /// built it.
    /// </summary>
    private void adddizhi()
    {
        M_UserRecei Modeluser = new M_UserRecei();

        Modeluser.isDefault = 1;
        Modeluser.MobileNum = Mobile.Text;
        Modeluser.phone = Phone.Text;

        string strjiedao = this.Jiedao.Text;
        // "A省B市X" gives Provinces "A B" and Street "X"; without '市' Provinces becomes "A " and
        // Street is the text after '省'; without '省' the whole text is the street and Provinces is
        // left unset.
        string[] strarrayJie = strjiedao.Split('省');
        if (strarrayJie != null && strarrayJie.Length > 1)
        {
            string[] strarrayShi = strarrayJie[1].Split('市');
            if (strarrayShi != null && strarrayShi.Length > 1)
            {
                Modeluser.Provinces = strarrayJie[0] + " " + strarrayShi[0];
                Modeluser.Street = strarrayShi[1];
            }
            else
            {
                Modeluser.Provinces = strarrayJie[0] + " ";
                Modeluser.Street = strarrayJie[1];
            }
        }
        else
        {
            Modeluser.Street = this.Jiedao.Text;
        }
        Modeluser.ReceivName = Receiver.Text;
        Modeluser.UserID = buser.GetLogin().UserID;
        Modeluser.Zipcode = ZipCode.Text;
        Modeluser.Email = Email.Text;

        buserrecei.GetInsert(Modeluser);
    }
    protected void Delivery_SelectedIndexChanged1(object sender, EventArgs e)
    {
        GetYunFei(DataConverter.CLng(Delivery.SelectedValue));
    }
    /// <summary>
    /// Loads the chosen saved address into the form, with the same field rules as Binddddizhi.
    /// </summary>
    protected void dddizhi_SelectedIndexChanged(object sender, EventArgs e)
    {
        int id = DataConverter.CLng(dddizhi.SelectedValue);
        M_UserRecei Mdizhi = buserrecei.GetSelect(id);
        if (Mdizhi != null && Mdizhi.ID > 0)
        {
            dddizhi.SelectedValue = id.ToString();
            this.Receiver.Text = Mdizhi.ReceivName;
            string[] str = Mdizhi.Provinces.Split(' ');
            string strjiedao = "";
            if (str != null && str.Length > 1)
            {
                strjiedao = str[0] + "省" + str[1] + "市";
            }
            this.Jiedao.Text = strjiedao + Mdizhi.Street;
            this.Email.Text = Mdizhi.Email;
            if (!string.IsNullOrEmpty(Mdizhi.phone) && Mdizhi.phone.Trim() != "-")
            {
                this.Phone.Text = Mdizhi.phone;
            }
            else if (!string.IsNullOrEmpty(Mdizhi.MobileNum))
            {
                this.Mobile.Text = Mdizhi.MobileNum;
            }
            this.ZipCode.Text = Mdizhi.Zipcode;
        }
    }
}
