// Stand-in for the ERP's login module, which is not part of this repository: no password is
// checked. A request that names a user (login.axd?user=NAME) signs that user in, as the login
// module would: Session["userno"] and the connection string Session["DBStr"] (web.config's
// DBStr), then opens the GR module (alroto/GR/default.aspx) or the page that sent it here
// (ReturnUrl). Without a user it shows a form that asks for one.
using System;
using System.Configuration;
using System.Web;
using System.Web.SessionState;

namespace SignIn
{
    public class LoginHandler : IHttpHandler, IRequiresSessionState
    {
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            string user = context.Request["user"];
            string back = context.Request["ReturnUrl"];
            if (string.IsNullOrEmpty(user))
            {
                context.Response.ContentType = "text/html; charset=utf-8";
                context.Response.Write("<!DOCTYPE html><html><head><meta charset=\"utf-8\" /><title>Sign in</title></head><body>" +
                    "<form method=\"get\"><input name=\"user\" /><input type=\"hidden\" name=\"ReturnUrl\" value=\"" +
                    HttpUtility.HtmlAttributeEncode(back ?? "") + "\" /><input type=\"submit\" value=\"Sign in\" /></form></body></html>");
                return;
            }
            context.Session["userno"] = user;
            context.Session["DBStr"] = ConfigurationManager.ConnectionStrings["DBStr"].ConnectionString;
            bool local = !string.IsNullOrEmpty(back) && back.StartsWith("/") && !back.StartsWith("//");
            context.Response.Redirect(local ? back : VirtualPathUtility.ToAbsolute("~/alroto/GR/default.aspx"));
        }
    }
}
