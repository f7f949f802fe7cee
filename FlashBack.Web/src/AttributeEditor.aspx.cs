/*
 * Lists original pictures in a grid with the title, keywords and date read from each image file,
 * next to a list of saved searches offered as checkable keywords. The inherited
 * ThumbNails.Page_Load fills m_contentList from the path or query string and, on first load, calls
 * the overridden BuildAndBind. BuildAndBind puts each file's physical path into the title column,
 * and onRowBound later opens each file to replace that path with its stored properties. Apply and
 * Clear collect the checked keywords and rebind the grid.
 */
namespace FlashBack.Web
{
	using System;
	using System.Collections;
	using System.Collections.Specialized;
	using System.Configuration;
	using System.Data;
	using System.IO;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using BrinoLia.ApplicationTools;
	using BrinoLia.ApplicationTools.Image;

	/// <summary>
	/// Summary description for AttributeEditor.
	/// </summary>
	public class AttributeEditor : ThumbNails
	{
		protected System.Web.UI.WebControls.DataList keywordList;
		protected System.Web.UI.WebControls.DataGrid DetailsGrid;
		protected System.Web.UI.WebControls.Label detailstitle;
		protected System.Web.UI.WebControls.Button Apply;
		protected System.Web.UI.WebControls.Button Clear;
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
		/// <summary>
		/// The URL is ignored here; ThumbNails.Page_Load passes a null title and then calls
		/// SetTitle, so the label ends up holding the SetTitle text.
		/// </summary>
		protected override void SetNavigation(string i_newTitle, string i_newURL)
		{
			detailstitle.Text = i_newTitle;
		}
		protected override void Page_Load(object sender, System.EventArgs e)
		{
			// The base call runs first so that m_contentList is filled and the grid bound before
			// the keyword list is built.
			base.Page_Load(sender, e);
			if (!IsPostBack)
			{	
				// Each entry of the flashBack/savedSearches section becomes one row, with the key
				// as Name and its value as Query.
				NameValueCollection nvc = (NameValueCollection)ConfigurationSettings.GetConfig("flashBack/savedSearches");
				System.Data.DataTable dt = new DataTable();
				dt.Columns.Add(new DataColumn("Name", typeof(string)));
				dt.Columns.Add(new DataColumn("Query", typeof(string)));
				DataRow dr;
				foreach (object str in nvc)
				{
					dr = dt.NewRow();
					dr[0] = str;
					dr[1] = nvc[(string)str];
					dt.Rows.Add(dr);
				}
				keywordList.DataSource = dt;
				keywordList.DataBind();
			}
		}
		protected override DirectoryHelper.FolderType GetFolderType()
		{
			// OG makes the base class list original files rather than thumbnails.
			return DirectoryHelper.FolderType.OG;
		}

		protected override void BuildAndBind()
		{
			DataTable dt = new System.Data.DataTable();
			dt.Columns.Add(new DataColumn("tnpath", typeof(string)));
			dt.Columns.Add(new DataColumn("Title", typeof(string)));
			dt.Columns.Add(new DataColumn("Keywords", typeof(string)));
			dt.Columns.Add(new DataColumn("DateTaken", typeof(DateTime)));
			DataRow dr;
			foreach (FileInfo fi in m_contentList)
			{
				dr = dt.NewRow();
				// Maps the physical path back to a virtual path under the originals root, which
				// OG2TN then turns into the thumbnail's URL.
				string ogpath =			m_dirHelper.ReverseMapPath(fi.FullName, m_dirHelper.OriginalsVirtualRoot);
				dr[0] = m_dirHelper.OG2TN(ogpath);
				dr[1] = fi.FullName;
				dr[2] = "N/A";
				dr[3] = fi.CreationTime;
				dt.Rows.Add(dr);
			}
			DataView dv = new DataView(dt);
			// Rows are ordered newest first by the file's creation time, not by the date stored
			// inside the picture.
			dv.Sort = "DateTaken DESC";
			DetailsGrid.DataSource = dv;
			DetailsGrid.DataBind();
		}

		protected void onRowBound(object sender, DataGridItemEventArgs e)
		{
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				try
				{
					// The title cell holds the file's path until its title is read.
					string path = e.Item.Cells[2].Text;
					// Set before the file is opened so that, if reading its properties fails, the
					// cell shows N/A instead of the physical path.
					e.Item.Cells[2].Text = "N/A";
					using (PictureProperties pp = new PictureProperties(path))
					{
						ImageProperty ip =	pp.GetProperty(ImageProperty.ImagePropsIds.XPTitle);
						e.Item.Cells[2].Text = ip.Value;
						ip =	pp.GetProperty(ImageProperty.ImagePropsIds.XPKeywords);
						e.Item.Cells[3].Text = ip.Value;
						ip =	pp.GetProperty(ImageProperty.ImagePropsIds.DateTime);
						e.Item.Cells[4].Text = ip.Value;
					}
				}
				catch
				{
				}
			}
		}
		protected void ChangePageIndex(Object Sender, DataGridPageChangedEventArgs e) 
		{
			DetailsGrid.CurrentPageIndex = e.NewPageIndex;
			// Paging needs the grid rebound, and BuildAndBind otherwise only runs on the first
			// request.
			BuildAndBind();
		}

		protected void OnApply(object Sender, EventArgs e)
		{
			ApplyFileKeywords(true);
		}
		
		protected void OnClear(object Sender, EventArgs e)
		{
			ApplyFileKeywords(false);
		}
		
		private void ApplyFileKeywords(bool i_set)
		{
			ArrayList keywordsSelected = new ArrayList();
			foreach (DataListItem dr in keywordList.Items)
			{
				CheckBox cb = (CheckBox)dr.FindControl("keyword");
				if (cb != null && cb.Checked)
					keywordsSelected.Add(cb.Text);
			}
			// With no box ticked the grid is left as it is.
			if (keywordsSelected.Count == 0)
				return;
			BuildAndBind();
		}

	}
}
