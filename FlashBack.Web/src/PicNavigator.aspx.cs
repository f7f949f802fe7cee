/*
 * Builds the navigation bands for the signed-in user on first load: Albums and Search for
 * everyone, plus an Administration band of admin page links for administrators. It also shows the
 * upload link when the user's extra data grants upload rights.
 */
namespace FlashBack.Web
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using BrinoLia.WebControls.BandsControl;
	using BrinoLia.Security.FileSecurity;

	/// <summary>
	///		Summary description for TopFrameSet.
	/// </summary>
	public class PicNavigator : FlashBack.Web.PageBase
	{
		protected BrinoLia.WebControls.BandsControl.BandsControl MyBands;
		protected Label LastModified = new Label();
		protected HyperLink UploadLink = new HyperLink();
		
		public PicNavigator()
		{
			this.Page.Init += new System.EventHandler(this.Page_Init);
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Bands and links are set up only on the first load of the page.
			if (!IsPostBack)
			{
				MyBands.AddBand(new Band("Albums", "WhatIsNew.aspx", true));
				MyBands.AddBand(new Band("Search", "Search.aspx", false));
				if (CurrentUser.IsAdministrator())
				{
					Band band = new Band("Administration", "", false);
					HyperLink manage = new HyperLink();
					manage.Text = "Manage Roles <br/>";
					// Each javascript: link calls top.NavigateMainView with the target page name.
					manage.NavigateUrl = "javascript:top.NavigateMainView('ManageRoles.aspx')";
					manage.CssClass = "searchBody";

					HyperLink manageUsers = new HyperLink();
					manageUsers.Text = "Manage Users <br/>";
					manageUsers.NavigateUrl = "javascript:top.NavigateMainView('ManageUsers.aspx')";
					manageUsers.CssClass = "searchBody";

					HyperLink sendEmails = new HyperLink();
					sendEmails.Text = "Send E-mails <br/>";
					sendEmails.NavigateUrl = "javascript:top.NavigateMainView('SendEmails.aspx')";
					sendEmails.CssClass = "searchBody";

					HyperLink viewLogs = new HyperLink();
					viewLogs.Text = "Visitor List<br/>";
					viewLogs.NavigateUrl = "javascript:top.NavigateMainView('LogsViewer.aspx')";
					viewLogs.CssClass = "searchBody";

					// Controls are added in this order, so Manage Users appears above Manage
					// Roles; the <br/> in each link text stacks the links vertically.
					band.ContentCell.Controls.Add(manageUsers);
					band.ContentCell.Controls.Add(manage);
					band.ContentCell.Controls.Add(sendEmails);
					band.ContentCell.Controls.Add(viewLogs);
					band.ContentCell.Style["padding-left"] = "10";

					MyBands.AddBand(band);
				}
				
				ExtraUserData extra = null;
				// The cast sits in a try block so that ExtraData of another type leaves the user
				// without upload rights instead of failing the page.
				try
				{
					extra = (ExtraUserData)CurrentUser.ExtraData;
				}
				catch{}

				// This only turns the link on; when the flag is false, the link's visibility is
				// left unchanged.
				if ( extra != null && extra.CanUpload == true )
				{
					UploadLink.Visible = true;
				}
			}
		}

		#region Web Form Designer generated code
		protected void Page_Init(object sender, System.EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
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
