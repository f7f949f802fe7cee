/*
 * Entry page that picks a navigator frame to suit the browser, turns away unsupported browsers or
 * ones without JavaScript, and records the login. The checks run only on the first request, and
 * the frame markup is left in NavigatorFrame for the page to write out.
 */
namespace FlashBack.Web
{
	using System;
	using System.ComponentModel;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using BrinoLia.Security;
	using BrinoLia.ApplicationTools;
	using BrinoLia.ApplicationTools.Common;

	/// <summary>
	/// Summary description for browser.
	/// </summary>
	public class Browser : System.Web.UI.Page
	{
		/// <summary>
		/// Holds the FRAME tag for the tree pane; it stays null when the request is transferred or
		/// ended.
		/// </summary>
		public string								NavigatorFrame;

		public Browser()
		{
			Page.Init += new System.EventHandler(Page_Init);
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{	
			// A negative expiry makes the response expire at once, so the browser check runs again
			// on every visit.
			Response.Expires = -1;
			if (!IsPostBack)
			{
				// Initialize Client folder
				HttpBrowserCapabilities hbc = Request.Browser;
				if (hbc.Platform == "WinCE")
				{
					// Server.Transfer ends this page's processing, so mobile devices skip the
					// remaining checks and the login record.
					Server.Transfer("WhatIsNew.aspx");
				}
				else if (hbc.Browser == "IE")
					NavigatorFrame = "<FRAME id='Tree' SRC='PicNavigator.aspx'>";
				else if (hbc.Browser == "Netscape" && hbc.MajorVersion == 6)
					NavigatorFrame = "<FRAME id='Tree' SRC='PicDirTree.aspx?ShowHeader=yes'>";
				else
				{
					Response.Write("<h1>Currently only Internet Explorer browser is supported!</h><br><h3>Please use Internet Explorer version 4.0 and above to access this site.<h3>");
					Response.Write("Your browser is: " + hbc.Browser + " Version:" + hbc.MajorVersion.ToString() + "." +  hbc.MinorVersion.ToString());
					// Response.End stops the page here, so no frame set is served and the login is
					// not recorded.
					Response.End();
				}
				if (!hbc.JavaScript)
				{
					Response.Write("<h1>JavaScvript is required to access this site!</h><br><h3>Please use turn on JavaScript support in your browser.<h3>");
					Response.End();
				}
				// Reached only by browsers that passed both checks.
				CommonHelper.LogUserLogin(Context.User.Identity.Name, Request.UserHostAddress);
			}
		}
		#region Web Form Designer generated code
		protected void Page_Init(object sender, EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
