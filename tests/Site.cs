/*
 * Test fixture shared by every class in the "site" collection. It starts the web site once through
 * start.sh on a new temporary SQLite file, and all those tests use the same server and store.
 * Tests seed rows by running the sqlite3 tool on that file, then act as a browser. Send adds the
 * User cookie by hand, and PostBack rebuilds a WebForms postback from a page's inputs and selects.
 * Dispose kills the server and deletes the file.
 */
using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The site started by start.sh on a scratch store, asked over HTTP as a browser would.</summary>
public sealed class Site : IDisposable
{
    /// <summary>
    /// SQL expressions, not values: they are spliced unquoted into inserts so that SQLite computes
    /// a time a day ahead of or behind local now, on either side of the Running check.
    /// </summary>
    public const string Future = "datetime('now','localtime','+1 day')", Past = "datetime('now','localtime','-1 day')";
    /// <summary>
    /// A new file name per fixture keeps runs apart.
    /// </summary>
    readonly string store = Path.Combine(Path.GetTempPath(), "evretix-" + Guid.NewGuid().ToString("N") + ".db");
    readonly Process server;
    /// <summary>
    /// Without auto redirect, tests can read Location. Without a cookie container, each request
    /// carries only the cookie Send adds.
    /// </summary>
    readonly HttpClient http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false });

    public Site()
    {
        string root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "start.sh"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
        // An even port from 20000 to 29998: Next(5000) gives 0–4999, and doubled that is at most
        // 9998.
        int port = 20000 + 2 * Random.Shared.Next(5000);
        var start = new ProcessStartInfo("sh", Path.Combine(root, "start.sh"));
        // start.sh receives the port and the store path through its environment.
        start.Environment["PORT"] = port.ToString();
        start.Environment["STORE"] = store;
        server = Process.Start(start);
        http.BaseAddress = new Uri("http://127.0.0.1:" + port + "/");
        // Polls once a second for up to 120 tries. A refused connection surfaces as an
        // AggregateException from .Result and is retried.
        for (int i = 0; i < 120; i++, Thread.Sleep(1000))
        {
            try { if (http.GetAsync("OrderOver.aspx").Result.StatusCode == HttpStatusCode.OK) return; }
            catch (AggregateException) { }
        }
        // Stops the server and removes the file before failing, so neither is left behind.
        Dispose();
        throw new Exception("The site did not answer on port " + port);
    }

    public string Sql(string sql)
    {
        // The SQL is passed as a single argument, so no shell quoting is involved; sqlite3 prints
        // rows with columns joined by |.
        var p = Process.Start(new ProcessStartInfo("sqlite3", new[] { store, sql }) { RedirectStandardOutput = true });
        // Trim drops the trailing newline, so a single value reads as, for example, "4".
        string output = p.StandardOutput.ReadToEnd().Trim();
        p.WaitForExit();
        return output;
    }
    /// <summary>Adds a row and gives its ID.</summary>
    public int Insert(string table, string columns, string values)
    {
        // The insert and last_insert_rowid run in the same sqlite3 call, because that value is
        // kept per connection.
        return int.Parse(Sql("insert into " + table + " (" + columns + ") values (" + values + "); select last_insert_rowid();"));
    }
    /// <summary>
    /// Every user gets the password pw, which Send uses by default.
    /// </summary>
    public int User(string name) { return Insert("UserInfo", "UserName, UserPwd", "'" + name + "', 'pw'"); }
    /// <summary>A competition of a new product named "product" (LinPrice 500, 5 counted in stock); "columns" and "values" add to it.</summary>
    public int Compete(string product, string endTime, int lastUser, string columns = "", string values = "")
    {
        // Each competition gets its own product with Stock 5 and JisuanFs 1, so stock checks in
        // one test do not touch another's.
        int shop = Insert("Product", "Proname, ProUnit, LinPrice, Stock, JisuanFs", "'" + product + "', '台', 500, 5, 1");
        // columns and values must start with a comma, for example ", DepVal" with ", 2", because
        // they are appended to the fixed lists.
        return Insert("Compete", "ShopId, EndTime, LastUserID" + columns, shop + ", " + endTime + ", " + lastUser + values);
    }
    public void Bids(int compete, int user, int count)
    {
        // One CompeteHistory row per bid.
        for (int i = 0; i < count; i++) Insert("CompeteHistory", "CompeteID, UserID", compete + ", " + user);
    }

    /// <summary>A GET, or a POST of "form", with the sign-in cookie of "user".</summary>
    public HttpResponseMessage Send(string user, string url, Dictionary<string, string> form = null, string password = "pw")
    {
        var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
        // The cookie carries subkeys, for example User=UserName=d1&Password=pw, which the site
        // reads as cookie["UserName"] and cookie["Password"].
        if (user != null) request.Headers.Add("Cookie", "User=UserName=" + user + "&Password=" + password);
        if (form != null) request.Content = new FormUrlEncodedContent(form);
        return http.Send(request);
    }
    public string Get(string user, string url, string password = "pw") { return Send(user, url, null, password).Content.ReadAsStringAsync().Result; }

    /// <summary>Posts the form of "html" back to "url" as the browser does for "target", with "changes" made to its fields.</summary>
    public HttpResponseMessage PostBack(string user, string url, string html, string target, params string[] changes)
    {
        var form = new Dictionary<string, string>();
        // Takes every named input except buttons. A checkbox counts only if its tag contains
        // checked, and sends its value, or on when it has none.
        foreach (Match m in Regex.Matches(html, "<input ([^>]*)>"))
        {
            string type = Attr(m.Value, "type"), name = Attr(m.Value, "name");
            if (name != null && type != "submit" && type != "button" && (type != "checkbox" || m.Value.Contains("checked")))
                form[name] = WebUtility.HtmlDecode(Attr(m.Value, "value") ?? (type == "checkbox" ? "on" : ""));
        }
        // For each select, takes the option marked selected, or else the first option; a select
        // with no options is left out.
        foreach (Match m in Regex.Matches(html, "<select name=\"([^\"]+)\".*?</select>", RegexOptions.Singleline))
        {
            Match option = Regex.Match(m.Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
            if (!option.Success) option = Regex.Match(m.Value, "<option value=\"([^\"]*)\"");
            if (option.Success) form[m.Groups[1].Value] = WebUtility.HtmlDecode(option.Groups[1].Value);
        }
        // __EVENTTARGET names the control the postback is for, which is how WebForms tells which
        // event to raise.
        form["__EVENTTARGET"] = target;
        // changes are name/value pairs that override the values read from the page.
        for (int i = 0; i < changes.Length; i += 2) form[changes[i]] = changes[i + 1];
        return Send(user, url, form);
    }
    public string Post(string user, string url, string html, string target, params string[] changes)
    {
        return PostBack(user, url, html, target, changes).Content.ReadAsStringAsync().Result;
    }
    /// <summary>The address of the paging link "id" (Toppage, Nextpage, Downpage, Endpage) in "html".</summary>
    public static string Link(string html, string id)
    {
        // Returns an empty string when the link is absent, since Groups[1] of a failed match is
        // empty.
        return Regex.Match(html, "<span id=\"" + id + "\"><a href=([^>]+)>").Groups[1].Value;
    }
    static string Attr(string tag, string name)
    {
        // The leading whitespace keeps a name from matching the end of a longer attribute name; an
        // absent attribute gives null.
        Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
        return m.Success ? m.Groups[1].Value : null;
    }

    public void Dispose()
    {
        // Kill(true) also stops the processes that start.sh launched.
        server.Kill(true);
        File.Delete(store);
    }
}

/// <summary>
/// Binds the name "site" to the Site fixture, so one instance serves every test class marked
/// [Collection("site")].
/// </summary>
[CollectionDefinition("site")]
public class SiteCollection : ICollectionFixture<Site> { }
