/*
 * Field-only models that SqlHelper maps to SQLite tables by reflection: Get fills them from a row,
 * and Insert writes their fields as columns, leaving out any field named id. Only public fields
 * take part, so a property added here would be ignored. A field whose name has no matching column
 * makes Insert's statement fail. Each field's type must be one that Convert.ChangeType can reach
 * from the stored value.
 */
using System;

// One class a table of db/schema.sql: the table is the class's name without "M_", its columns the fields.
namespace EvreTix.Model
{
    /// <summary>
    /// There is no password field: GetLogin matches the password in SQL, so it is never loaded into
    /// the model.
    /// </summary>
    public class M_UserInfo { public int UserID; public string UserName; }
    public class M_Compete { public int ID, ShopId, DepVal, ComState, LastUserID; public double InitPrice; public DateTime EndTime; }
    public class M_Product
    {
        public int ID, Stock, Allowed, JisuanFs;
        public string Proname, Proinfo, ProUnit, Thumbnails;
        public double ShiPrice, LinPrice;
    }
    public class M_Cart
    {
        /// <summary>
        /// ID is dropped by Insert because the id check ignores case, while the lower-case userid
        /// is written like any other field.
        /// </summary>
        public int ID, userid, Pronum;
        public string Username, Cartid, Getip;
        public DateTime Addtime;
        public double AllMoney;
    }
    public class M_CartPro
    {
        public int CartID, ProID, Pronum;
        public string Danwei, Proname, Username, Bindpro;
        public DateTime Addtime;
        public double Shijia, AllMoney;
    }
    public class M_OrderList
    {
        public int id, Payment, Invoiceneeds, Deliverytime, Mobile, Delivery, Outstock, Developedvotes, OrderStatus, Paymentstatus,
            StateLogistics, Signed, Settle, Aside, Suspended, Ordertype, Userid, Integral;
        public string Receiver, Jiedao, Email, Invoice, city, Phone, ZipCode, MobileNum, OrderNo, Reuser, Rename, Guojia, Shengfen,
            Chengshi, Diqu, Ordermessage, Merchandiser, Internalrecords, AddUser, Freight_remark, Balance_remark;
        /// <summary>
        /// IsCount is filled through Convert.ChangeType, so the stored value must convert to bool,
        /// as the integers 0 and 1 do.
        /// </summary>
        public bool IsCount;
        public double Ordersamount, Receivablesamount, Specifiedprice, Freight;
        public DateTime AddTime;
    }
    public class M_Delivier { public int id; public double delitype; }
    public class M_Card { public int Card_ID, CardState, VIPType; public DateTime CircumscribeTime; }
    public class M_CardType { public string typename; public double iscount; }
    public class M_UserRecei
    {
        public int ID, UserID, isDefault;
        public string ReceivName, Provinces, Street, Email, phone, MobileNum, Zipcode;
    }
}
