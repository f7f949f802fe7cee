/*
 * Shows the pictures of an album or search as a table of thumbnail, name, date, size and download
 * link, built from the original files. ThumbNails.Page_Load fills m_contentList and calls
 * BuildAndBind on first load. BuildAndBind stores each original's virtual path in the first and
 * last columns, and onRowBound turns those texts into a thumbnail image and a download hyperlink.
 * Administrators also get a link to AttributeEditor for the same path or query.
 */
namespace FlashBack.Web
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.IO;

	using BrinoLia.ApplicationTools;
	using BrinoLia.ApplicationTools.Common;

	/// <summary>
	/// Summary description for DetailList.
	/// </summary>
	public class DetailList : ThumbNails
	{
		protected System.Web.UI.WebControls.DataGrid DetailsGrid;
		protected System.Web.UI.WebControls.Label detailstitle;
		protected System.Web.UI.WebControls.HyperLink attributeLink;
		protected System.Web.UI.WebControls.Label MsgLabel;

		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		protected override void DisplayErrorMsg(string i_msg)
		{
			MsgLabel.Visible = true;
			MsgLabel.Text = i_msg;
		}
		protected override void SetTitle(string i_newTitle)
		{
			detailstitle.Text = i_newTitle;
		}
		protected override void SetNavigation(string i_newTitle, string i_newURL)
		{
			detailstitle.Text = i_newTitle;
			// Only administrators have the attribute link set; for other users it is left
			// untouched.
			if (CurrentUser.IsAdministrator())
			{
				attributeLink.Visible = true;
				if (i_newURL != "")
					attributeLink.NavigateUrl = "AttributeEditor.aspx?" + i_newURL;
				else attributeLink.Visible = false;
			}
		}
		protected override DirectoryHelper.FolderType GetFolderType()
		{
			return DirectoryHelper.FolderType.OG;
		}

		protected override void BuildAndBind()
		{
			DataTable dt = new System.Data.DataTable();
			dt.Columns.Add(new DataColumn("tnpath", typeof(string)));
			dt.Columns.Add(new DataColumn("Name", typeof(string)));
			dt.Columns.Add(new DataColumn("DateTaken", typeof(DateTime)));
			dt.Columns.Add(new DataColumn("Size", typeof(string)));
			dt.Columns.Add(new DataColumn("download", typeof(string)));
			DataRow dr;
			foreach (FileInfo fi in m_contentList)
			{
				dr = dt.NewRow();
				string ogpath =			m_dirHelper.ReverseMapPath(fi.FullName, m_dirHelper.OriginalsVirtualRoot);
				// The original's virtual path; onRowBound converts it to the thumbnail path when
				// the row is drawn.
				dr[0] = ogpath;
				dr[1] = fi.Name;
				dr[2] = fi.CreationTime;
				long size;
				// Sizes are whole kilobytes by integer division, e.g. 1536 bytes gives 1 K; a file
				// that no longer exists shows 2 K.
				if (fi.Exists)
					size = fi.Length/1024;
				else size = 2;
				dr[3] = size.ToString() + " K";
				dr[4] = ogpath;
				dt.Rows.Add(dr);
			}
			DataView dv = new DataView(dt);
			dv.Sort = "DateTaken DESC";
			DetailsGrid.DataSource = dv;
			DetailsGrid.DataBind();
		}

		protected void onRowBound(object sender, DataGridItemEventArgs e)
		{
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				Image img = new Image();
				string imageSrc = e.Item.Cells[0].Text;
				// The cell holds the original's path as written by BuildAndBind, so it is mapped
				// to the thumbnail here; movies get a fixed icon instead.
				imageSrc = m_dirHelper.OG2TN(imageSrc);
				if (!CommonHelper.IsMovie(imageSrc))
				{
					img.ImageUrl = imageSrc;
					img.Width = new Unit("30px");
					img.Height = new Unit("30px");
				}
				else img.ImageUrl = "images/movie.gif";
				e.Item.Cells[0].Controls.Clear();
				e.Item.Cells[0].Controls.Add(img);

				// Create Download link
				HyperLink hl = new HyperLink();
				hl.Text = "Download";
				hl.ToolTip = "To download this movie right click and select 'Save Target As...'";
				hl.Target = "_new";
				// The download link points at the original file's virtual path, which BuildAndBind
				// placed in the last column.
				hl.NavigateUrl = e.Item.Cells[4].Text;
				e.Item.Cells[4].Controls.Clear();
				e.Item.Cells[4].Controls.Add(hl);
			}
		}
		protected void ChangePageIndex(Object Sender, DataGridPageChangedEventArgs e) 
		{
			// Rebinding is required because BuildAndBind runs only on the first request.
			DetailsGrid.CurrentPageIndex = e.NewPageIndex;
			BuildAndBind();
		}
	}
}
