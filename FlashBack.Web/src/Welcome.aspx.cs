/*
 * Landing page that either sends the visitor to a configured default album or shows picture
 * statistics. When the flashBack/defaultUser section exists it redirects to ThumbNails.aspx;
 * otherwise it counts pictures and folders, reads the last change time of the originals root and
 * writes these with the application version into LastModified.
 */
using System;
using System.Configuration;  
using System.Collections.Specialized;

using System.Web;
using System.Web.UI.WebControls;

using BrinoLia.ApplicationTools;
using BrinoLia.Support;
using BrinoLia.Support.Diagnostics;

namespace FlashBack.Web
{
	public class Welcome : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label LastModified;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// for Demo we need to set the defaultname
			NameValueCollection cfg = (NameValueCollection)ConfigurationSettings.GetConfig("flashBack/defaultUser");
			// Response.Redirect ends the response here, so the statistics below are skipped; a
			// missing DefaultAlbum key gives an empty path parameter.
			if ( cfg != null)
			{
				string defaultAlbum		= cfg["DefaultAlbum"];
				Response.Redirect("ThumbNails.aspx?path=" + defaultAlbum);
			}

			try
			{
				DirectoryHelper			dirHelper	= new DirectoryHelper(this.Context);

				string					numFiles, numFolders;
				DateTime				modifiedOn;

				numFiles	= dirHelper.GetNumPictures().ToString();
				numFolders	= dirHelper.GetNumFolders().ToString();
				// "\\" names the root of the originals tree, mapped to a disk path before its
				// modified time is read.
				modifiedOn	= DirectoryHelper.GetLastModifiedTime(Server.MapPath(dirHelper.CreateOriginalPath("\\")));
				// The text holds HTML line breaks, which the Label renders as markup.
				LastModified.Text = "<br><br>" + numFiles + " Pictures in " + numFolders + " albums<br>Last modified on " + modifiedOn.ToLongDateString();
				LastModified.Text += "<br>Version " + VersionManager.ApplicationVersion;

				LastModified.CssClass = "searchBody";
			}
			catch ( Exception exc)
			{
				ApplicationLog.WriteTrace("Unable to get last update Date! Reason: " + exc.Message);
				// The failure is traced and then raised again, so the page still fails.
				throw exc;
			}
		}

		/// <summary>
		/// Load is wired before base.OnInit runs.
		/// </summary>
		override protected void OnInit(System.EventArgs e) {
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent() {    
			this.Load += new System.EventHandler(this.Page_Load);

		}
	}
}
