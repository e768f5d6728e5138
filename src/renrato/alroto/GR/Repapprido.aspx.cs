/*
 * Serves one of four XML actions, chosen by the style query value. Each action goes to a VAgrprido
 * method along with query values, the session user or the session connection string, and the
 * returned string is written as text/xml. The fields hold the query values for the current request
 * only.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using PDln;
using renrato.Components.GR;
using AGCls;

namespace renrato.alroto.GR
{
    /// <summary>
    /// Repapprido 的摘要说明。
    /// </summary>
    public class repapprido : System.Web.UI.Page
    {
        protected string repapprino = "";
        protected string seqno = "";
        protected string style = "";
        protected string boxtype = "";
        protected string userno = "";
        protected string openbom = "";
        protected string finished = "";

        private void Page_Load(object sender, System.EventArgs e)
        {
            // 在此处放置用户代码以初始化页面
            string xmlstr = "";

            repapprino = Request.QueryString["repapprino"];
            seqno = Request.QueryString["seqno"];
            // style must be present, because a missing value makes Trim throw before any action
            // runs.
            style = Request.QueryString["style"].Trim();
            // Convert.ToInt16 turns a missing startno into 0 and throws on non-numeric text or on
            // values outside -32768..32767; only the "box" action uses it.
            int startno = System.Convert.ToInt16(Request.QueryString["startno"]);
            boxtype = Request.QueryString["boxtype"];
            openbom = Request.QueryString["openbom"];
            finished = Request.QueryString["finished"];

            userno = (string)Session["userno"];

			// Matching is exact and case-sensitive after trimming, so " bom " selects bom but
			// "BOM" falls to default.
			switch(style)
			{
				case "bom":
					xmlstr = VAgrprido.DoOpenBOM(repapprino,openbom,userno,(string)Session["DBStr"]);
					break;
				case "finish":
					xmlstr = VAgrprido.DoFinish(seqno,finished,(string)Session["DBStr"]);
					break;
				case "box":
					xmlstr = VAgrprido.doReqBox(repapprino,startno,boxtype,(string)Session["DBStr"]);
					break;

				case "pack":
					xmlstr = VAgrprido.DoCopyPack(repapprino,(string)Session["DBStr"]);
					break;
				// An unrecognised style leaves xmlstr empty, so the response is an empty text/xml
				// body.
				default:
					break;
			}

			Response.ContentType="text/xml";
			Response.Write(xmlstr);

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
