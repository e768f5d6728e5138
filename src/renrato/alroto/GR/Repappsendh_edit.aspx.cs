/*
 * Builds the edit form for one record keyed by repapposno. The FlowPage base loads the record from
 * arepappsendh and its history table under GR_GR_OT. The page then reads three over-limit flags
 * from asycomppara2, the base currency code, the current user's volume list, the currency list for
 * two repeaters and the tax list.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using PDln;
using System.Data.SqlClient;
using com.midarex.elvavan.DataAccessLayer;
using renrato.Components.AC;
using AGLogin;

namespace renrato.alroto.GR
{
	/// <summary>
	/// Repappsendh_edit 的摘要说明。
	/// </summary>
	public class repappsendhEdit : renrato.Components.common.FlowPage
	{		
	
		protected System.Web.UI.WebControls.Repeater VolnoList;
		protected System.Web.UI.WebControls.Repeater selcurList;
		protected System.Web.UI.WebControls.Repeater selcurList1;
		protected System.Web.UI.WebControls.Repeater seltaxList;

		
		protected string repapposno = "";
		/// <summary>
		/// These three defaults of "False" stay in place when asycomppara2 returns no rows.
		/// </summary>
		protected string outqtyover="False";
		protected string outpriceover="False";
		protected string outqtyoversto="False";
		protected string basecurcode = "";
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			
			leditmode = Request.QueryString["editmode"];
			repapposno = Request.QueryString["repapposno"];
			flowtype = Request.QueryString["flowtype"];
			
			base.Page_Load("arepappsendh","arepappsendhist","repapposno",repapposno,"GR_GR_OT");
			base.LoadLanguageTags("GR");
			
			// Only the first row is used, and its columns are read by position: 0 is outqtyover, 1
			// is outpriceover and 2 is outqtyoversto, matching the order of the select list.
			DataSet dsTemp = SqlHelper.ExecuteDataset((string)Session["DBStr"],CommandType.Text
				,"select outqtyover,outpriceover,outqtyoversto from asycomppara2");
			if (dsTemp.Tables[0].Rows.Count >0 )
			{
				// Convert.ToString turns a DBNull column into an empty string, not into "False".
				outqtyover = Convert.ToString(dsTemp.Tables[0].Rows[0][0]);
				outpriceover = Convert.ToString(dsTemp.Tables[0].Rows[0][1]);
				outqtyoversto = Convert.ToString(dsTemp.Tables[0].Rows[0][2]);
			}
			//***基本货币
			VaacBaseCur arBasecur=new VaacBaseCur();				
			arBasecur.setDBStr = (string)Session["DBStr"];			
			arBasecur.LoadData();
			basecurcode=arBasecur.Curcode;

			// base.userNo supplies the user whose USERRGT volume entries are listed; the other
			// arguments are fixed values.
			renrato.Components.AC.VaacVolUserList.GetVolUsers((string)Session["DBStr"],"USERRGT","",base.userNo,"","",0,"1","");
			VolnoList.DataSource = renrato.Components.AC.VaacVolUserList.VolUsers;
			VolnoList.DataBind();
			
			// GetVaacCurs runs first, and both currency repeaters then bind the same AcCurs list.
			renrato.Components.AC.VaacCurList.GetVaacCurs((string)Session["DBStr"],"SEARCH");
			this.selcurList.DataSource = renrato.Components.AC.VaacCurList.AcCurs;
			this.selcurList.DataBind();
			
			this.selcurList1.DataSource = renrato.Components.AC.VaacCurList.AcCurs;
			this.selcurList1.DataBind();
			//*****
			
			//*****税项
			renrato.Components.OT.VAottaxlist.GetVAotTaxS((string)Session["DBStr"]);
			seltaxList.DataSource = renrato.Components.OT.VAottaxlist.otTaxs;
			seltaxList.DataBind();
			//*****
			 
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
