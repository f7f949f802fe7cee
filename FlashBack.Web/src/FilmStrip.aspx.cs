/*
 * Film-strip view of the thumbnail page. It fills the base class's hooks by binding the built
 * table to PictureGrid and showing errors in MsgLabel1 in place of the grid. Title and navigation
 * updates are left empty.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using BrinoLia.Support.Diagnostics;

namespace FlashBack.Web
{
	/// <summary>
	/// Summary description for FilmStrip.
	/// </summary>
	public class FilmStrip : ThumbNails
	{
		protected DataGrid PictureGrid;
		protected Label MsgLabel1;

		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);

		}

		protected override void SetTitle( string i_newTitle )
		{
			
		}

		protected override void SetNavigation( string i_newTitle, string i_newURL )
		{

		}

		protected override void DisplayErrorMsg( string i_msg )
		{
			MsgLabel1.Visible = true;
			PictureGrid.Visible = false;
			MsgLabel1.Text = i_msg;
		}

		protected override string GetSlideName(string i_path)
		{
			string slideName = m_dirHelper.TN2SL(i_path);
			slideName = m_dirHelper.UrlEncodeFilePath(slideName);
			return slideName;
		}

		protected override void BindToControl(DataTable i_dt)
		{
					
			PictureGrid.DataSource = new DataView(i_dt);
			PictureGrid.DataBind();
		}

		protected void ChangePageIndex(Object Sender, DataGridPageChangedEventArgs e)
		{
			//Set CurrentPageIndex to the page the user clicked.
			PictureGrid.CurrentPageIndex = e.NewPageIndex;
			// Setting CurrentPageIndex alone changes nothing on screen; BuildAndBind must rebuild
			// the table and rebind for the new page to show.
			BuildAndBind();
		}
	}
}
