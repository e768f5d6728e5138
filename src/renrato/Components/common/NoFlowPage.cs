using System;
using System.Collections;
using System.Configuration;
using System.Web;
using System.Xml;

namespace renrato.Components.common
{
	/// <summary>
	/// The base of the ERP's screens: the signed-in user, the edit mode and the screen texts.
	/// </summary>
	public class NoFlowPage : System.Web.UI.Page
	{
		/// <summary>The signed-in user (Session["userno"]).</summary>
		protected string userNo = "";
		public string leditmode = "";
		/// <summary>The module's screen texts by id, for the markup.</summary>
		protected Hashtable Tags = new Hashtable();

		/// <summary>Takes the signed-in user; without one, the request goes to the sign-in page.</summary>
		public void Page_Load()
		{
			userNo = Session["userno"] as string;
			if (userNo == null || userNo.Length == 0)
			{
				Response.Redirect(ConfigurationManager.AppSettings["LoginUrl"] + "?ReturnUrl=" + HttpUtility.UrlEncode(Request.RawUrl));
			}
		}

		/// <summary>Loads the module's texts from alroto/&lt;module&gt;/&lt;module&gt;.lang.xml (&lt;tag id="..."&gt;text&lt;/tag&gt;).</summary>
		public void LoadLanguageTags(string module)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(Server.MapPath("~/alroto/" + module + "/" + module + ".lang.xml"));
			foreach (XmlElement tag in doc.DocumentElement.SelectNodes("tag"))
			{
				Tags[tag.GetAttribute("id")] = tag.InnerText;
			}
		}
	}
}
