/*
 * Data access for the site's pages. Each B_ class wraps one table of the SQLite store with short
 * query and update methods, and all of them go through SqlHelper. SqlHelper opens a new connection
 * per call, binds the caller's arguments as @0, @1, … in order, and closes the connection when the
 * call ends. Get and Insert map model classes to tables by reflection: the table is the class name
 * without its first two characters, and the public fields are the columns. Running is a SQL
 * fragment spliced into the competition queries to tell running competitions from over ones.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using Mono.Data.Sqlite;
using EvreTix.Model;

namespace EvreTix.BLL
{
    /// <summary>The store: the SQLite file that web.config's "store" connection names.</summary>
    static class SqlHelper
    {
        /// <summary>A competition that is not over: running, and its end time still ahead.</summary>
        public const string Running = "(ComState=1 and EndTime>strftime('%Y-%m-%d %H:%M:%S','now','localtime'))";

        static SqliteCommand Command(string sql, object[] args)
        {
            // Expanding %NAME% environment variables lets the path in the connection string come
            // from the process environment.
            SqliteConnection conn = new SqliteConnection(Environment.ExpandEnvironmentVariables(ConfigurationManager.ConnectionStrings["store"].ConnectionString));
            conn.Open();
            SqliteCommand cmd = new SqliteCommand(sql, conn);
            for (int i = 0; i < args.Length; i++)
                cmd.Parameters.AddWithValue("@" + i, args[i] ?? DBNull.Value);
            return cmd;
        }
        public static DataTable Table(string sql, params object[] args)
        {
            DataTable dt = new DataTable();
            // The nested using disposes the connection that Command opened as well as the command,
            // once the rows are read.
            using (SqliteCommand cmd = Command(sql, args))
            using (cmd.Connection)
                new SqliteDataAdapter(cmd).Fill(dt);
            return dt;
        }
        /// <summary>
        /// Returns the number of rows the statement changed, so 0 when the where clause matched
        /// nothing. Insert compares this count with 0.
        /// </summary>
        public static int Exec(string sql, params object[] args)
        {
            using (SqliteCommand cmd = Command(sql, args))
            using (cmd.Connection)
                return cmd.ExecuteNonQuery();
        }
        /// <summary>The first row of T's table that "where" finds, or an empty T.</summary>
        public static T Get<T>(string where, params object[] args) where T : new()
        {
            // The model is created before the query, so a miss returns an instance with every
            // field at its default (0, null, DateTime.MinValue). GetLogin relies on that to report
            // UserID 0.
            T model = new T();
            // Substring(2) drops the prefix, so M_Compete reads the table Compete. "where" is
            // spliced in as text; only the args are bound.
            DataTable dt = Table("select * from " + typeof(T).Name.Substring(2) + " where " + where, args);
            // Only the first row is used. Columns are looked up by field name case-insensitively,
            // and NULL columns leave the default. Convert.ChangeType turns the stored value, for
            // example a long, into the field's type, and throws if it cannot.
            if (dt.Rows.Count > 0)
                foreach (FieldInfo f in typeof(T).GetFields())
                    if (dt.Columns.Contains(f.Name) && dt.Rows[0][f.Name] != DBNull.Value)
                        f.SetValue(model, Convert.ChangeType(dt.Rows[0][f.Name], f.FieldType));
            return model;
        }
        /// <summary>Adds the model to its table; its "id" field is left to the store.</summary>
        public static bool Insert(object model)
        {
            // Every public field except one named id (in any case) becomes a column, so the store
            // assigns the key. A model with no such field, like M_CartPro, writes all of its
            // fields.
            FieldInfo[] fs = model.GetType().GetFields().Where(f => f.Name.ToLower() != "id").ToArray();
            // Field i is bound to @i, so the column list and the placeholders line up by position.
            // For M_Delivier this builds "insert into Delivier (delitype) values (@0)".
            string sql = "insert into " + model.GetType().Name.Substring(2) + " (" + string.Join(",", fs.Select(f => f.Name))
                + ") values (" + string.Join(",", fs.Select((f, i) => "@" + i)) + ")";
            return Exec(sql, fs.Select(f => f.GetValue(model)).ToArray()) > 0;
        }
    }

    public class B_User
    {
        /// <summary>The user whose name and stored password the "User" cookie carries; UserID 0 when none.</summary>
        public M_UserInfo GetLogin()
        {
            // A request without the cookie gets an empty model. A cookie missing either subkey
            // binds NULL, which equals nothing in SQL, so it also yields UserID 0.
            HttpCookie cookie = HttpContext.Current.Request.Cookies["User"];
            if (cookie == null) return new M_UserInfo();
            // The password is compared in SQL exactly as stored, so the cookie must carry the
            // stored UserPwd text.
            return SqlHelper.Get<M_UserInfo>("UserName=@0 and UserPwd=@1", cookie["UserName"], cookie["Password"]);
        }
    }

    public class B_CompleteHistory
    {
        /// <summary>
        /// Each CompeteHistory row stands for one bid, so the row count here is how many times the
        /// user bid in that competition.
        /// </summary>
        public DataTable GetSelect(int competeId, int userId)
        {
            return SqlHelper.Table("select * from CompeteHistory where CompeteID=@0 and UserID=@1", competeId, userId);
        }
        public DataTable SelectByuseid(int userId)
        {
            return SqlHelper.Table("select * from CompeteHistory where UserID=@0", userId);
        }
    }

    public class B_Compete
    {
        /// <summary>Competitions of "type": mode 1, those whose ID is in the comma list "ids"; mode 2, those won by "userId".</summary>
        public DataTable SelectCom(int mode, int userId, string ids, int type)
        {
            // Mode 1 wraps both the list and the ID in commas. With ids "3,12", the text becomes
            // ",3,12,"; ID 2 looks for ",2," and is not found, so 2 does not match inside 12. Any
            // other mode takes competitions this user won that are no longer running.
            string where = mode == 1 ? "instr(','||@0||',', ','||ID||',')>0" : "LastUserID=@1 and not " + SqlHelper.Running;
            // Both branches bind the same three arguments; whichever one the chosen branch does
            // not use is simply ignored. Rows come ordered by ID.
            return SqlHelper.Table("select * from Compete where ComType=@2 and " + where + " order by ID", ids, userId, type);
        }
        public M_Compete GetSelect(int id)
        {
            return SqlHelper.Get<M_Compete>("ID=@0", id);
        }
        /// <summary>Over competitions that "userId" bid in and did not win: type 0 bought by this user,
        /// 1 not bought and not given up, 2 given up (ComState 5).</summary>
        public DataTable GetSelectTa(int type, int userId)
        {
            // Index 0 ties the order to the bidder through OrderList.Userid. A type outside 0–2
            // appends the condition 0, which is false, so the result is empty rather than an
            // error.
            string[] where = { "OrderID in (select id from OrderList where Userid=@0)", "OrderID=0 and ComState<>5", "ComState=5" };
            // All user references share @0: the user must have a CompeteHistory row, must not be
            // LastUserID, and the competition must be over.
            return SqlHelper.Table("select * from Compete where ID in (select CompeteID from CompeteHistory where UserID=@0) and LastUserID<>@0 and not "
                + SqlHelper.Running + " and " + (type >= 0 && type <= 2 ? where[type] : "0") + " order by ID", userId);
        }
        /// <summary>
        /// Once OrderID points at an order whose Userid is the bidder, GetSelectTa type 0 picks the
        /// competition up.
        /// </summary>
        public void GetUpdateOrderId(int id, int orderId)
        {
            SqlHelper.Exec("update Compete set OrderID=@1 where ID=@0", id, orderId);
        }
    }

    public class B_Product
    {
        public M_Product GetproductByid(int id)
        {
            return SqlHelper.Get<M_Product>("ID=@0", id);
        }
        public void ProUpStock(int id, int stock)
        {
            // Stock is set to the given value, not reduced by it, so the caller must pass the
            // already reduced count.
            SqlHelper.Exec("update Product set Stock=@1 where ID=@0", id, stock);
        }
    }

    public class B_Cart
    {
        public bool Add(M_Cart model) { return SqlHelper.Insert(model); }
        /// <summary>
        /// Cartid is the text cart number, not the numeric ID that GetCartByid and DeleteByID take.
        /// </summary>
        public DataTable FondCartno(string cartno) { return SqlHelper.Table("select * from Cart where Cartid=@0", cartno); }
        public M_Cart GetCartByid(int id) { return SqlHelper.Get<M_Cart>("ID=@0", id); }
        public void DeleteByID(int id) { SqlHelper.Exec("delete from Cart where ID=@0", id); }
    }

    public class B_CartPro
    {
        public bool Add(M_CartPro model) { return SqlHelper.Insert(model); }
        public DataTable GetCartProCartID(int cartId) { return SqlHelper.Table("select * from CartPro where CartID=@0", cartId); }
        /// <summary>Stamps the cart's products with the order.</summary>
        public void UpCartProorcode(int orderId, int cartId) { SqlHelper.Exec("update CartPro set Orderid=@0 where CartID=@1", orderId, cartId); }
    }

    public class B_OrderList
    {
        /// <summary>
        /// Insert reports only success, not the new id; GetOrderbyOrderNo finds the row again by
        /// its number.
        /// </summary>
        public bool Add(M_OrderList model) { return SqlHelper.Insert(model); }
        public DataTable GetOrderbyOrderNo(string orderNo) { return SqlHelper.Table("select * from OrderList where OrderNo=@0", orderNo); }
    }

    public class B_PayPlat
    {
        public DataTable GetPayPlatAll() { return SqlHelper.Table("select * from PayPlat"); }
    }

    public class B_Delivier
    {
        public DataTable GetDelivierAll() { return SqlHelper.Table("select * from Delivier"); }
        public M_Delivier GetDelivierByid(int id) { return SqlHelper.Get<M_Delivier>("id=@0", id); }
    }

    public class B_Card
    {
        /// <summary>
        /// Only the user's first card row is read; with none, CardState, VIPType and the other
        /// fields stay at their defaults.
        /// </summary>
        public M_Card SelectUser(int userId) { return SqlHelper.Get<M_Card>("UserID=@0", userId); }
    }

    public class B_CardType
    {
        public M_CardType SelectType(int id) { return SqlHelper.Get<M_CardType>("ID=@0", id); }
    }

    public class B_UserRecei
    {
        /// <summary>The user's addresses: all of them for isDefault -1, else those with that isDefault.</summary>
        public DataTable Select_userID(int userId, int isDefault)
        {
            // When @1 is -1 the isDefault test is skipped: -1 returns every address, and 1 returns
            // only those marked default, in ID order.
            return SqlHelper.Table("select * from UserRecei where UserID=@0 and (@1=-1 or isDefault=@1) order by ID", userId, isDefault);
        }
        public M_UserRecei GetSelect(int id) { return SqlHelper.Get<M_UserRecei>("ID=@0", id); }
        /// <summary>
        /// Insert leaves the ID field out, so the store gives the new address its key.
        /// </summary>
        public bool GetInsert(M_UserRecei model) { return SqlHelper.Insert(model); }
    }
}
