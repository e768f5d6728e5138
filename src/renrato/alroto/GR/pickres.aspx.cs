/*
 * Backs an item page of a repapprino document. Page_Load copies query-string values and the
 * session user into protected fields for the markup. It then looks up the base currency into
 * basecurcode and binds the currency list to two repeaters. A missing query key leaves its field
 * null.
 */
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
	/// Summary description for pickres.
	/// </summary>
	public class pickres : NoFlowPage
	{
		
    	/// <summary>
    	/// Both repeaters receive the same VaacCurList.AcCurs list on every request.
    	/// </summary>
    	protected Repeater selcurList;
        protected Repeater selcurList1;

		protected string  repapprino = "";
		protected string  seqno = "" ;
		protected string  sortno = "" ;
		protected string  unit= "" ;
        protected string baunit = "";
        protected string baunitdesc = "";
		protected string  partno= "" ;
		protected string  sizes= "" ;
		protected string  partdesc= "" ;
		protected string  userno ="" ;
		protected string  openstatus ="";
		protected string  batno ="" ;
		protected string  etot ="";
		protected string  editmode ="";
		protected string  jhno ="";
		protected string  basecurcode ="";     

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			repapprino   = Request.QueryString["repapprino"] ;
			seqno   = Request.QueryString["seqno"] ;
			sortno   = Request.QueryString["sortno"] ;
			unit   = Request.QueryString["unit"] ;
            baunit = Request.QueryString["baunit"];
            baunitdesc = Request.QueryString["baunitdesc"];
			partno   = Request.QueryString["partno"] ;
			sizes   = Request.QueryString["sizes"] ;
			partdesc = Request.QueryString["partdesc"]	;
				userno  =(string) this.Session["userno"] ;
				openstatus  = Request.QueryString["openstatus"] ;
				batno = Request.QueryString["batno"]	;
				etot = Request.QueryString["etot"]	;
				editmode = Request.QueryString["editmode"]	;
				jhno = Request.QueryString["jhno"]	;

			// Without braces, this test covers only LoadLanguageTags; the currency lookup and
			// binding below also run on postbacks.
			if (!Page.IsPostBack)
            	base.LoadLanguageTags("GR");

				// The connection string comes from the session, and Curcode is read only after
				// LoadData has run.
				VaacBaseCur vaaccur =new VaacBaseCur();
				vaaccur.setDBStr = (string)this.Session["DBStr"] ;
				vaaccur.LoadData();
				basecurcode = vaaccur.Curcode ;

			//币别
			VaacCurList.GetVaacCurs((string)this.Session["DBStr"],"SEARCH");
			// AcCurs is read right after GetVaacCurs runs with the session connection string and
			// "SEARCH".
			selcurList.DataSource = VaacCurList.AcCurs ;
			selcurList.DataBind();
			selcurList1.DataSource = VaacCurList.AcCurs ;
			selcurList1.DataBind();

		}
		
		
		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit, so Page_Load is attached to Load before the
		/// lifecycle continues.
		/// </summary>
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
