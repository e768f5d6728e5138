using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using renrato.Components.AC;
using renrato.Components.common;

namespace renrato.alroto.GR
{
	/// <summary>
	/// Summary description for pickresaps.
	/// </summary>
	public class pickresaps : NoFlowPage
	{
	
		protected string  partno = "";
		protected string  ppartno = "";
		protected string  seqno = "" ;
		protected string  odno = "" ;
		protected string  flowtype = "" ;

		/// <summary>
		/// Reads the edit mode and the component and parent part numbers. Note that "cpartno" goes
		/// to partno and "partno" goes to ppartno.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			base.leditmode = Request.QueryString["editmode"];
			
			partno	  = Request.QueryString["cpartno"];
			ppartno   = Request.QueryString["partno"];
			seqno     = Request.QueryString["seqno"];
		    odno      = Request.QueryString["odno"];
			flowtype	= Request.QueryString["flowtype"];

			// The base load and the language tags run only on the first request, not on postbacks.
			if (!Page.IsPostBack)
			{
            	 base.Page_Load();
            	 base.LoadLanguageTags("GR");
			}

		}
		
		
		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
