/*
 * Shows the pictures of an album folder or an index search as a grid of clickable thumbnails whose
 * rows and columns the user can resize. Page_Load picks the file list from the qu or path query
 * string and, on first load, calls BuildAndBind, which fills m_contentDataTable with one row per
 * file and hands it to BindToControl. BindToControl binds the grid to plain index numbers, and
 * onRowBound swaps each number for the matching picture. Grid size is kept in the th and tw
 * cookies and cached per request in m_thumbH and m_thumbW.
 */
namespace FlashBack.Web
{
	using System;
	using System.Collections;
	using System.Data;
	using System.IO;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Runtime.InteropServices;


	using BrinoLia.ApplicationTools;
	using BrinoLia.DirectoryMgr;
	using BrinoLia.IndexService;
	using BrinoLia.ApplicationTools.Common;
	using BrinoLia.Support.Diagnostics;

	/// <summary>
	/// Summary description for ThumbNails.
	/// </summary>
	public class ThumbNails : PageBase
	{
		protected System.Web.UI.WebControls.HyperLink slideShow;
		protected System.Web.UI.WebControls.HyperLink details;
		protected System.Web.UI.WebControls.Label title;
		protected System.Web.UI.WebControls.Label a;
		protected System.Web.UI.WebControls.HyperLink HomeLink;

		protected DirectoryHelper				m_dirHelper;
		protected System.Web.UI.WebControls.DataGrid ThumbsGrid;
		private DirectoryLister 				m_Lister	=	new DirectoryLister();
		protected System.Collections.ArrayList 	m_contentList;
		protected DataTable						m_contentDataTable;
		protected System.Web.UI.WebControls.Panel resizebuttons;
		protected System.Web.UI.WebControls.Panel Message;
		protected System.Web.UI.WebControls.ImageButton left;
		protected System.Web.UI.WebControls.ImageButton up;
		protected System.Web.UI.WebControls.ImageButton down;
		protected System.Web.UI.WebControls.ImageButton right;
		/// <summary>
		/// -1 means the cookie has not been read yet in this request.
		/// </summary>
		private int m_thumbW = -1;
		private int m_thumbH = -1;

		private int ThumbH
		{
			get
			{
				if (m_thumbH == -1)
				{
					HttpCookie hc = Request.Cookies["th"];
					int val;
					// A missing or non-numeric cookie yields 4 without caching it, so the cookie
					// is checked again on the next read.
					if (hc == null || !Int32.TryParse(hc.Value, out val))
						return 4;
					// Stored values are clamped to 1–50 rows, e.g. a cookie of 80 gives 50 and a
					// cookie of 0 gives 1.
					if (val > 50)
						m_thumbH = 50;
					else if (val < 1)
						m_thumbH = 1;
					else m_thumbH = val;
				}
				return m_thumbH;
			}
			set
			{
				if (value > 50)
					value = 50;
				if (value < 1)
					value = 1;
				m_thumbH = value;
				HttpCookie hc = new HttpCookie("th", value.ToString());
				hc.Expires = System.DateTime.Now.AddYears(1);
				Response.Cookies.Add(hc);
			}
		}
		private int ThumbW
		{
			get
			{
				if (m_thumbW == -1)
				{
					HttpCookie hc = Request.Cookies["tw"];
					int val;
					if (hc == null || !Int32.TryParse(hc.Value, out val))
						return 4;
					// Columns are clamped to 1–20, so a cookie of 35 gives 20.
					if (val > 20)
						m_thumbW = 20;
					else if (val < 1)
						m_thumbW = 1;
					else m_thumbW = val;
				}
				return m_thumbW;
			}
			set
			{
				if (value > 20)
					value = 20;
				if (value < 1)
					value = 1;
				m_thumbW = value;
				HttpCookie hc = new HttpCookie("tw", value.ToString());
				hc.Expires = System.DateTime.Now.AddYears(1);
				Response.Cookies.Add(hc);
			}
		}

		public ThumbNails()
		{
			m_dirHelper = new DirectoryHelper(Context);
			Page.Init += new System.EventHandler(Page_Init);
		}

		protected virtual void Page_Load(object sender, System.EventArgs e)
		{	
			string path = Request.QueryString["path"];
			string query = Request.QueryString["qu"];
			try
			{
				// Get list of pictures in the folder and whether we have
				// issued an query or just clicked on a path
				if (query != null)
				{
					// A qu parameter takes precedence over path when both are present.
					m_contentList = GetFilesFromSearch(query);
					// An empty result shows the message and returns before BuildAndBind, so the
					// grid is never bound.
					if (m_contentList.Count == 0)
					{
						DisplayErrorMsg("There are no pictures that match this search criteria!");
						return;
					}
					// The fragment passed on lets the slide show and detail pages reopen the same
					// search or folder.
					SetNavigation(null, "qu=" + HttpUtility.UrlEncode(query));
					SetTitle(m_contentList.Count + " Pictures found");
				}
				else 
				{
					m_contentList = GetFilesFromPath(path);
					if (m_contentList.Count == 0)
					{
						DisplayErrorMsg("There are no pictures or movies in this album! <br> Please select another album or you can try to expand this album by clicking on the plus sign in front of it.");
						return;
					}
					SetNavigation(null, "path=" + HttpUtility.UrlEncode(path));
					SetTitle(HttpUtility.HtmlEncode(path) + " - " +  m_contentList.Count + " pictures");
				}				
			}
			catch(UnauthorizedAccessException ex)
			{
				// Access errors are passed on so they reach the page's error handling instead of
				// the message panel.
				throw ex;
			}
			catch(Exception exc)
			{
				// Any other failure, including a COMException from the index query, is shown
				// HTML-encoded and written to the application log.
				DisplayErrorMsg("Unable to execute the query! " + HttpUtility.HtmlEncode(exc.Message));
				ApplicationLog.WriteError("Unable to execute the query! " + exc.Message);
				return;
			}
			if (Request.Browser.Platform == "WinCE")
			{
				details.Visible = false;
				title.Visible = false;
				HomeLink.Visible = true;
			}
			// On postback the list is still reloaded above, because ChangePageIndex and OnResize
			// rebuild the grid from m_contentList.
			if (!IsPostBack)
			{	
				BuildAndBind();
			}
		}
		protected virtual ArrayList GetFilesFromSearch(string i_query)
		{
			IXQuery query = new IXQuery("");
			try
			{
				// Query index service
				query.Query(i_query);
			}
			catch(COMException ex)
			{
				throw ex;
			}
			// The index service's file list goes to GetPictureList together with the folder type
			// and current user to produce the FileInfo list.
			return m_dirHelper.GetPictureList(query.FileList, GetFolderType(), CurrentUser);
		}
		protected virtual ArrayList GetFilesFromPath(string i_path)
		{
			return m_dirHelper.GetPictureList(i_path, GetFolderType(), CurrentUser);
		}
		
		protected virtual void SetTitle(string i_newTitle)
		{
			// Path separators become breadcrumbs, e.g. "2004/Summer - 12 pictures" reads "2004 >
			// Summer - 12 pictures".
			title.Text = i_newTitle.Replace("/", " > ");
		}
		protected virtual void SetNavigation(string i_newTitle, string i_newURL)
		{
			if (i_newTitle != null)
				slideShow.Text = i_newTitle;
			slideShow.NavigateUrl = "SlideShow.aspx?" + i_newURL;
			// An empty URL hides the details link instead of pointing it at the page with no
			// parameters.
			if (i_newURL != "")
				details.NavigateUrl = "DetailList.aspx?" + i_newURL;
			else details.Visible = false;
		}
		protected virtual DirectoryHelper.FolderType GetFolderType()
		{
			return DirectoryHelper.FolderType.TN;
		}

		protected virtual void BuildAndBind()
		{
			m_contentDataTable = new DataTable();
			m_contentDataTable.Columns.Add(new DataColumn("FileName", typeof(string)));
			m_contentDataTable.Columns.Add(new DataColumn("SlideName", typeof(string)));
			m_contentDataTable.Columns.Add(new DataColumn("SlideSize", typeof(string)));
			m_contentDataTable.Columns.Add(new DataColumn("SlideDate", typeof(string)));
			DataRow dr;
			foreach(FileInfo fi in m_contentList)
			{
				dr = m_contentDataTable.NewRow();

				// A virtual path relative to the application, used directly as the thumbnail image
				// URL.
				string filePath =		m_dirHelper.ReverseMapPath(fi.FullName, m_dirHelper.AppPath);
				dr[0] = filePath;
				dr[1] = GetSlideName(filePath);

				long size;
				// Size and date come from the original file that the thumbnail maps to; a missing
				// original shows 2 K.
				FileInfo fio = new FileInfo(Request.MapPath(m_dirHelper.TN2OG(filePath)));
				if (fio.Exists)
					size = fio.Length/1024;
				else size = 2;

				dr[2] = size.ToString() + " K";
				dr[3] = fio.CreationTime.ToShortDateString();
				m_contentDataTable.Rows.Add(dr);
			}
			// m_contentDataTable is kept in a field because ReplaceCellContent looks up rows in it
			// while the grid binds.
			BindToControl(m_contentDataTable);
		}
		protected virtual void BindToControl(DataTable i_dt)
		{
			// set the page size
			ThumbsGrid.PageSize = ThumbH;
			// One grid page shows ThumbH rows, since PageSize was just set from ThumbH.
			resizebuttons.Visible = true;

			// Create the datatable that we are going to use to store the data
			DataTable dt = new DataTable();
			DataRow dr;

			// Create the number of columns requested
			int colsno = ThumbW;
			for(int ind=0; ind != colsno; ind++)
			{
				dt.Columns.Add(new DataColumn(ind.ToString(), typeof(string)));
			}
			// Populate the columns
			float RowCount = i_dt.Rows.Count;
			RowCount /= colsno;
			int rows = (int) Math.Ceiling(RowCount);
			for(int rowind=0; rowind != rows; rowind++)
			{
				dr = dt.NewRow();
				for(int elemind = 0; elemind != colsno; elemind++)
				{
					int total = rowind * colsno + elemind;
					dr[elemind] = total.ToString();
				}
				dt.Rows.Add(dr);
			}

			// Bind the new data to the grid
			ThumbsGrid.DataSource = new DataView(dt);
			ThumbsGrid.DataBind();
		}
		
		protected void onRowBound(object sender, DataGridItemEventArgs e)
		{
			// Header, footer and pager rows keep their content; only data rows are rewritten.
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				for(int i = 0; i != e.Item.Cells.Count; i++)
					ReplaceCellContent(e.Item.Cells[i]);
			}
		}
		

		private void ReplaceCellContent(TableCell i_c)
		{
			// Get the element no and retrieve the DataRow
			string index = i_c.Text;
			// Parsed as a 16-bit value, so the index must stay within 32767.
			int No = Convert.ToInt16(index);
			// Padding cells past the last picture are emptied.
			if (No >= m_contentDataTable.Rows.Count)
			{
				i_c.Text = "";
				return;
			}
			HtmlGenericControl slideDiv = new HtmlGenericControl("div");
			slideDiv.Attributes["class"] ="thumbSlide";
			slideDiv.Attributes["Align"] ="center";
			slideDiv.Attributes["VAlign"] ="middle";

			HyperLink hl = new  HyperLink();
			hl.Target = "_new";
			hl.ToolTip = "Click to open this picture in a new window (" + 
						m_contentDataTable.Rows[No]["SlideSize"] + "). Taken on " +
						m_contentDataTable.Rows[No]["SlideDate"] + ")";
			// The link opens the original's URL-encoded path from GetSlideName in a new window.
			hl.NavigateUrl = m_contentDataTable.Rows[No]["SlideName"].ToString();

			// Create image object and populate
			Image img = new Image();
			img.CssClass = "Thumb";
			img.Attributes["onmouseover"] = "this.className='ThumbHi'";
			img.Attributes["onmouseout"] = "this.className='Thumb'";

			string path = m_contentDataTable.Rows[No]["FileName"].ToString();
			if (!CommonHelper.IsMovie(path))
				img.ImageUrl = path;
			else 
			{
				// A movie uses a .jpg of the same name beside it as its thumbnail when that file
				// exists, and otherwise the generic movie icon.
				path = Path.ChangeExtension(path, "jpg");
				if (File.Exists(Server.MapPath(path)))
					img.ImageUrl = path;
				else img.ImageUrl = "images/movie.gif";
			}

			// Assemble output
			i_c.Controls.Clear();
			slideDiv.Controls.Add(hl);
			hl.Controls.Add(img);
			i_c.Controls.Add(slideDiv);
		}

		protected void ChangePageIndex(Object Sender, DataGridPageChangedEventArgs e) 
		{
			ThumbsGrid.CurrentPageIndex = e.NewPageIndex;
			// Page changes are postbacks, so the grid is rebuilt from the list Page_Load has just
			// reloaded.
			BuildAndBind();
		}

		protected virtual string GetSlideName(string i_path)
		{
			// This method has to convert a thumnail name to a 
			// a correct slide show name using the db if available
			// otherwise append uc_ to file name
			string upath = m_dirHelper.TN2OG(i_path);
			// Maps the thumbnail path to the original's path and URL-encodes it; no database
			// lookup or prefix is applied here.
			return m_dirHelper.UrlEncodeFilePath(upath);
		}
		public void OnResize(object sender, CommandEventArgs e)
		{
			string param = e.CommandArgument.ToString();
			switch (param)
			{
				case "left":
					// Each step reads through the getter and writes through the setter, so the new
					// value is clamped and saved to the cookie; at 1 column, left stays at 1.
					ThumbW -= 1;	
					break;
				case "right":
					ThumbW += 1;
					break;
				case "up":
					ThumbH -= 1;
					break;
				case "down":
					ThumbH += 1;
					break;
			}
			// Returns to the first page, since a new page size can leave the old index past the
			// end.
			ThumbsGrid.CurrentPageIndex = 0;
			BuildAndBind();
		}
		protected virtual void DisplayErrorMsg(string i_msg)
		{
			Message.Visible = true;
			ThumbsGrid.Visible = false;
			a.Text = i_msg;
			slideShow.Visible = false;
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
