/*
 * Provides the HTTP and database helpers the tests share. Browser keeps one cookie container, so
 * the session made by SignedIn carries across requests. It also keeps the last URL, HTML and
 * redirect location, so each Post rebuilds its form from the previous response, and a Get must
 * come before any Post. Redirects are not followed: tests read Location to see where a page sends
 * them. Db opens a new connection per call and runs raw SQL for setup and checks. The assembly
 * attribute turns off parallel runs because all tests share one site and one database.
 */
using System.Data.SqlClient;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TapeManager.Tests
{
    // Drives the site over HTTP as a browser does: GET a page, POST its form back with the pressed button.
    public class Browser
    {
        public const string Site = "http://127.0.0.1:8080/";
        /// <summary>
        /// With AllowAutoRedirect off, a redirect stays the response so Read can record its
        /// Location; the cookie container holds the session cookie between calls.
        /// </summary>
        readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false });
        public string Url, Html, Location;

        public static Browser SignedIn(string user = "admin", string pass = "admin")
        {
            var b = new Browser();
            // The test sign-in page must answer with the plain text OK; any other body fails the
            // test here.
            b.Get("testlogin.aspx?user=" + Uri.EscapeDataString(user) + "&pass=" + Uri.EscapeDataString(pass));
            Assert.Equal("OK", b.Html.Trim());
            return b;
        }

        public Browser Get(string path)
        {
            Url = path;
            return Read(http.GetAsync(Site + path).Result);
        }

        // Posts the current form: its fields as the page holds them, then the given ones; a name "button" or an event target
        public Browser Post(Dictionary<string, string> fields, string button = null, string target = null, string argument = "")
        {
            // The page's own fields, hidden view state included, are sent back so the server sees
            // a normal postback.
            var form = Fields(Html);
            // A null value removes a field, which is how an unticked checkbox is posted.
            foreach (var f in fields) { if (f.Value == null) form.Remove(f.Key); else form[f.Key] = f.Value; }
            // Only the pressed submit button is posted, with its rendered value, as a browser
            // does; Fields leaves all buttons out.
            if (button != null) form[button] = Value(button);
            // Auto-postback controls and grid commands such as Page$2 or Delete$0 go into the
            // hidden event fields that a script postback fills.
            if (target != null) { form["__EVENTTARGET"] = target; form["__EVENTARGUMENT"] = argument; }
            var action = WebUtility.HtmlDecode(Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
            // The form action is relative to the current page, so it is resolved against the
            // folder of Url: Url admin/TapeIn.aspx with action ./TapeIn.aspx gives
            // admin/TapeIn.aspx.
            var path = Url.Contains('/') ? Url.Substring(0, Url.LastIndexOf('/') + 1) : "";
            Url = action.StartsWith("./") ? path + action.Substring(2) : path + action;
            return Read(http.PostAsync(Site + Url, new FormUrlEncodedContent(form)).Result);
        }

        Browser Read(HttpResponseMessage r)
        {
            // Location is unescaped so tests can compare it with readable link names.
            Location = r.Headers.Location == null ? null : Uri.UnescapeDataString(r.Headers.Location.OriginalString);
            Html = r.Content.ReadAsStringAsync().Result;
            // A server error fails the test at once, with the error page as the message.
            Assert.True(r.StatusCode != HttpStatusCode.InternalServerError, Html);
            return this;
        }

        // names of the page's inputs whose name ends with the given suffix, in page order
        public List<string> Inputs(string suffix) =>
            Regex.Matches(Html, "<input[^>]*name=\"([^\"]*" + Regex.Escape(suffix) + ")\"").Select(m => m.Groups[1].Value).ToList();

        // name of the input ending with suffix in the table row that shows the given text
        public string RowInput(string rowText, string suffix) =>
            Regex.Split(Html, "<tr").Where(r => r.Contains(rowText)).Select(r => Regex.Match(r, "name=\"([^\"]*" + Regex.Escape(suffix) + ")\"").Groups[1].Value).First();

        // name of the checkbox (CheckBoxList item) whose label has the given text
        public string CheckBoxFor(string label)
        {
            // The label's for attribute gives the checkbox id, and the input with that id gives
            // the posted name; an unmatched label yields an empty name.
            var id = Regex.Match(Html, "<label for=\"([^\"]*)\">" + Regex.Escape(label) + "</label>").Groups[1].Value;
            return Regex.Match(Html, "<input id=\"" + id + "\"[^>]*name=\"([^\"]*)\"").Groups[1].Value;
        }

        public bool IsChecked(string name) => Regex.IsMatch(Html, "<input[^>]*name=\"" + Regex.Escape(name) + "\"[^>]*checked=\"checked\"");

        string Value(string name)
        {
            // Takes the first input with that name and returns its decoded value, or an empty
            // string when it has none.
            var m = Regex.Match(Html, "<input[^>]*name=\"" + Regex.Escape(name) + "\"[^>]*>");
            return WebUtility.HtmlDecode(Regex.Match(m.Value, "value=\"([^\"]*)\"").Groups[1].Value);
        }

        public static Dictionary<string, string> Fields(string html)
        {
            // Rebuilds what a browser would post; a later field with the same name overwrites an
            // earlier one.
            var form = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(html, "<input[^>]*>"))
            {
                string Attr(string a) => WebUtility.HtmlDecode(Regex.Match(m.Value, "\\s" + a + "=\"([^\"]*)\"").Groups[1].Value);
                string type = Attr("type"), name = Attr("name");
                // Unnamed inputs and all buttons are skipped; Post adds the pressed button.
                if (name == "" || type == "submit" || type == "button" || type == "image") continue;
                if ((type == "checkbox" || type == "radio") && !m.Value.Contains("checked=\"checked\"")) continue;
                // Only ticked checkboxes and radios are sent, and a checkbox without a value
                // attribute posts "on".
                form[name] = type == "checkbox" && !m.Value.Contains("value=") ? "on" : Attr("value");
            }
            foreach (Match s in Regex.Matches(html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                var opts = Regex.Matches(s.Groups[2].Value, "<option([^>]*)value=\"([^\"]*)\"");
                // With no selected option the first is taken, as a single select does; a select
                // with no options posts nothing.
                var pick = opts.FirstOrDefault(o => o.Groups[1].Value.Contains("selected")) ?? opts.FirstOrDefault();
                if (pick != null) form[WebUtility.HtmlDecode(s.Groups[1].Value)] = WebUtility.HtmlDecode(pick.Groups[2].Value);
            }
            foreach (Match t in Regex.Matches(html, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
                form[t.Groups[1].Value] = WebUtility.HtmlDecode(t.Groups[2].Value.TrimStart('\r', '\n'));
            return form;
        }
    }

    // Test data and checks, written and read through the SQL Server stand-in
    public static class Db
    {
        const string Conn = "Data Source=127.0.0.1,14330;Initial Catalog=TapeManage;User ID=sa;Password=sa;Encrypt=false;Pooling=false";

        public static int Exec(string sql)
        {
            using var c = new SqlConnection(Conn);
            c.Open();
            return new SqlCommand(sql, c).ExecuteNonQuery();
        }

        public static object Scalar(string sql)
        {
            using var c = new SqlConnection(Conn);
            c.Open();
            return new SqlCommand(sql, c).ExecuteScalar();
        }

        /// <summary>
        /// Callers pass a table name plus an optional where clause, since the text follows "from".
        /// </summary>
        public static int Count(string sql) => Convert.ToInt32(Scalar("select count(*) from " + sql));

        // a tape as the intake writes it
        public static void Tape(string guid, string clip, string chn = "新闻频道", string state = "待处理", string playDate = "2030-01-01", string location = "导播科", string inTime = null)
        {
            // Tape ID equals the guid, play and reserve dates are equal, the sender is admin and
            // strLogicID is L plus the guid, so LK802 is what a restored K802 must show.
            Exec($"insert into Tape (strTapeGuid,strTapeID,strClipName,strChnName,tPlayDate,tReserveDate,TapeInTime,strTapeState,strTapeLocation,strLogicID,sendusername) values ('{guid}','{guid}','{clip}','{chn}','{playDate}','{playDate}','{inTime ?? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}','{state}','{location}','L{guid}','admin')");
        }
    }
}
