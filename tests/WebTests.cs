/*
 * Drives the GR web application over HTTP at Site. Get sends one request, posting text/xml when a
 * body is given, and hands back the body, status and Location even for error answers. Open adds
 * the check for 200, and SignIn gets a session through login.axd whose cookies later calls reuse.
 * The tests open each GR screen as a signed-in user and follow the sign-in round trip from an
 * unauthenticated request.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Xunit;

namespace Tests
{
    /// <summary>The GR module as a web application (test.sh starts it with start-renrato.sh).</summary>
    [Collection("renrato")]
    public class WebTests
    {
        /// <summary>
        /// Taken from RENRATO_WEB when it is set, else a local default.
        /// </summary>
        public static readonly string Site = Environment.GetEnvironmentVariable("RENRATO_WEB") ?? "http://127.0.0.1:8090";

        public static string Get(CookieContainer cookies, string path, bool follow, out HttpStatusCode status, out string location, string body = null)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Site + path);
            req.CookieContainer = cookies;
            // The redirect test passes false so the 302 and its Location header come back
            // untouched.
            req.AllowAutoRedirect = follow;
            if (body != null)
            {
                req.Method = "POST";
                req.ContentType = "text/xml";
                byte[] data = Encoding.UTF8.GetBytes(body);
                using (Stream s = req.GetRequestStream()) s.Write(data, 0, data.Length);
            }
            HttpWebResponse resp;
            try { resp = (HttpWebResponse)req.GetResponse(); }
            catch (WebException ex) when (ex.Response != null) { resp = (HttpWebResponse)ex.Response; }
            using (resp)
            using (StreamReader r = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
            {
                status = resp.StatusCode;
                location = resp.Headers["Location"];
                return r.ReadToEnd();
            }
        }

        public static string Open(CookieContainer cookies, string path, string body = null)
        {
            HttpStatusCode status;
            string location;
            string page = Get(cookies, path, true, out status, out location, body);
            // The failure message carries the status and at most the first 600 characters of the
            // page.
            Assert.True(status == HttpStatusCode.OK, path + " answered " + (int)status + ": " + page.Substring(0, Math.Min(page.Length, 600)));
            return page;
        }

        public static CookieContainer SignIn(string user)
        {
            CookieContainer cookies = new CookieContainer();
            // The sign-in page answers with the application's main title, and the session cookie
            // stays in the returned container.
            Assert.Contains("<title>维修管理</title>", Open(cookies, "/login.axd?user=" + user));
            return cookies;
        }

        [Fact]
        public void SignedInUserOpensEveryScreen()
        {
            CookieContainer cookies = SignIn("web1");
            Assert.Contains("<title>维修审批单列表</title>", Open(cookies, "/alroto/GR/Repapprilist.aspx"));
            Assert.Contains("<option value=\"RMB\">", Open(cookies, "/alroto/GR/Repappriedit.aspx?editmode=1&repapprino="));
            Assert.Contains("id=\"basecurcode\" value=\"RMB\"", Open(cookies, "/alroto/GR/Repappsendh_edit.aspx?editmode=1&repapposno="));
            string[] screens = { "repappfedit.aspx?editmode=1&repappfno=", "repappflist.aspx", "pickrepappf.aspx?custno=C1&curcode=RMB",
                "Repapprigetmat.aspx", "pickres.aspx", "repappribom.aspx", "pickresaps.aspx", "Repapprireq.aspx", "Repapprireqmod.aspx",
                "Repapprireqaps.aspx", "repappsendhlist.aspx", "pickotsend.aspx", "Repapprisumlist.aspx", "Repapptransumlist.aspx",
                "repappoutsumlist.aspx" };
            // Plain screens are checked only for an h1 heading, while Repapprireqitem answers with
            // XML instead of a page.
            foreach (string screen in screens) Assert.Contains("<h1>", Open(cookies, "/alroto/GR/" + screen));
            Assert.StartsWith("<xml", Open(cookies, "/alroto/GR/Repapprireqitem.aspx"));
        }

        [Fact]
        public void WithoutUserAScreenGoesToSignInAndBack()
        {
            CookieContainer cookies = new CookieContainer();
            HttpStatusCode status;
            string location;
            Get(cookies, "/alroto/GR/repappflist.aspx", false, out status, out location);
            Assert.Equal(HttpStatusCode.Found, status);
            // The return path is URL-encoded with lowercase %2f escapes.
            Assert.Equal("/login.axd?ReturnUrl=%2falroto%2fGR%2frepappflist.aspx", location);

            // Appending user to the sign-in URL signs in and redirects back to the return path,
            // where the list page now opens.
            Get(cookies, location + "&user=web2", false, out status, out location);
            Assert.Equal("/alroto/GR/repappflist.aspx", location);
            Assert.Contains("<title>维修申请单列表</title>", Open(cookies, location));
        }
    }
}
