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
	/// Summary description for repappribom.
	/// </summary>
	public class repappribom : NoFlowPage
	{
	
		protected Repeater selcurList;
    	protected Repeater selcurList1;

    	protected string   repapprino = "";
    	protected string   userno ="" ;
		protected string   seqno = "" ;
		protected string   basecurcode = "" ;
		protected string   sortno = "" ;
		protected string   unit= "" ;
		protected string   partno= "" ;
		protected string   sizes= "" ;
		protected string   partdesc= "" ;

		/// <summary>
		/// Copies the BOM row context from the query string into fields for the markup, then fills
		/// both currency pickers.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			repapprino   = Request.QueryString["repapprino"] ;
			seqno   = Request.QueryString["seqno"] ;
			sortno   = Request.QueryString["sortno"] ;
			unit   = Request.QueryString["unit"] ;
			partno   = Request.QueryString["partno"] ;
			sizes   = Request.QueryString["sizes"] ;
			partdesc = Request.QueryString["partdesc"]	;
			userno  =(string) this.Session["userno"] ;
			
			// Only LoadLanguageTags is guarded by this check. The base currency lookup and the
			// binding below run on every request.
			if (!Page.IsPostBack)				
	                base.LoadLanguageTags("GR");

				VaacBaseCur vaaccur =new VaacBaseCur();
				vaaccur.setDBStr = (string)this.Session["DBStr"] ;
				vaaccur.LoadData();
				basecurcode = vaaccur.Curcode ;

			//币别
			VaacCurList.GetVaacCurs((string)this.Session["DBStr"],"SEARCH");
			selcurList.DataSource = VaacCurList.AcCurs ;
			selcurList.DataBind();
			selcurList1.DataSource = VaacCurList.AcCurs ;
			selcurList1.DataBind();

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
