/*
 * Lists the movie files of the album named by the path query value and builds player markup for
 * the selected movie. On first load it maps the album to its originals folder. It lists that
 * folder's files by name only if the folder lies inside the originals root, binds one row per file
 * with its virtual path, size and date, and selects the first file. A click on a movie calls
 * SelectMovie, which stores the chosen value in m_Selected and rebuilds the markup and
 * highlighting through SelectMovieInternal.
 */
namespace FlashBack.Web
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using BrinoLia.ApplicationTools;
	using BrinoLia.DirectoryMgr;

	/// <summary>
	///		Summary description for MovieShow.
	/// </summary>
	public class MovieShow : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label title;
		protected System.Web.UI.WebControls.DataList movieList;
		protected System.Web.UI.WebControls.Panel DownloadLink;

		/// <summary>
		/// Built from this.Context in the constructor and used for all mappings between album,
		/// physical and virtual paths.
		/// </summary>
		private DirectoryHelper m_dirHelper;
		/// <summary>
		/// Value of the chosen movie; null means the album has no files.
		/// </summary>
		public string m_Selected;
		public string m_PlayerRendering;
		public string m_DownloadPlayer;
		public string m_download;
		DirectoryLister m_Lister = new DirectoryLister();

		public MovieShow()
		{
			m_dirHelper = new DirectoryHelper(this.Context);
			this.Page.Init += new System.EventHandler(this.Page_Init);
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			string album_path = Request.QueryString.Get("path");
			// Put user code to initialize the page here
			if (!IsPostBack)
			{
				string originalsDir = m_dirHelper.CreateOriginalPath(album_path);
				
				// Sorting by name ascending makes the first row, and so the default selection, the
				// first file name in order.
				m_Lister.Comparer = new FileComparer( CompareBy.Name, SortOrder.Ascending );

				//Create the Table instance. 
				DataTable dt = new DataTable();

				//Add a Title Column
				dt.Columns.Add(new DataColumn("ShortName", typeof(string)));
				dt.Columns.Add(new DataColumn("OrgPath", typeof(string)));
				dt.Columns.Add(new DataColumn("MovieSize", typeof(string)));
				dt.Columns.Add(new DataColumn("MovieDate", typeof(string)));						

				DataRow r;

				string moviesDir = Server.MapPath(originalsDir);
				// Lists the folder only when its full path is at or under the originals root;
				// otherwise the empty list gives zero rows and a title ending in 0 movies.
				ArrayList files = IsInsideOriginals(moviesDir) ? m_Lister.ListFiles(moviesDir,0) : new ArrayList();
				// The album path is HTML-encoded, then each slash becomes ' > '; for example 'a/b'
				// with 3 files gives 'a > b - 3 movies'.
				title.Text = (HttpUtility.HtmlEncode(album_path) + " - " + files.Count + " movies").Replace("/", " > ");

				foreach(System.IO.FileInfo file in files)
				{
					r = dt.NewRow();

					// remove virtual root from path
					string orgPath = m_dirHelper.ReverseMapPath(file.FullName, m_dirHelper.OriginalsVirtualRoot);

					r[0] = file.Name;
					r[1] = orgPath;
					// Files of 1048576 bytes or more show in whole MB, smaller ones in whole KB,
					// both rounded down: 5,500,000 bytes gives 5 MB and 800,000 bytes gives 781 K.
					if(file.Length >= 1048576)
					{
						// convert to MB
						long len = file.Length / 1048576;
						r[2] =  len.ToString() + "&nbsp;MB";
					}
					else
					{
						// convert to KB
						long len  = file.Length / 1024;
						r[2] =  len.ToString() + "&nbsp;K";
					}
					r[3] =  file.CreationTime.ToShortDateString();

					// The first file added becomes the default selection.
					if (m_Selected == null)
						m_Selected = r[1].ToString();

					dt.Rows.Add(r);
				}

				// Define the DataGrid
				movieList.DataSource = new DataView(dt);
				movieList.DataBind();
				SelectMovieInternal();

			}
			// Set on every request, postbacks included, with the album path URL-encoded for the
			// query string.
			m_download = "DetailList.aspx?path=" + HttpUtility.UrlEncode(album_path);
		}
		#region Web Form Designer generated code
		private void Page_Init(object sender, System.EventArgs e)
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

		/// <summary>
		/// Both paths are normalised with GetFullPath and stripped of trailing separators, then
		/// compared case-insensitively. Appending a separator to the root stops a sibling such as
		/// 'rootX' from counting as inside 'root'.
		/// </summary>
		private bool IsInsideOriginals(string dir)
		{
			string root = System.IO.Path.GetFullPath(Server.MapPath(m_dirHelper.CreateOriginalPath("\\"))).TrimEnd('\\', '/');
			string full = System.IO.Path.GetFullPath(dir).TrimEnd('\\', '/');
			return full.Equals(root, StringComparison.OrdinalIgnoreCase) ||
				full.StartsWith(root + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
		}

		public void SelectMovie(Object sender, CommandEventArgs e)
		{
			// The command name is the value that SelectMovieInternal matches against each list
			// button's CommandName.
			m_Selected = e.CommandName;
			SelectMovieInternal();
		}

		// The selected item part of the current request has to be reselected even if the control values are preserved
		// because of the programmatic control tree creation
		private void SelectMovieInternal()
		{
			// No selection means no files were listed, so only a message is rendered and the
			// download link is hidden.
			if (m_Selected == null)
			{
				m_PlayerRendering = "<h4>There are no movies in this album.</h4>";
				m_DownloadPlayer = "";
				DownloadLink.Visible = false;
				return;
			}

			// A name containing .MOV anywhere, in any case, gets an embed tag with the value as
			// src; every other file gets an object tag.
			if (m_Selected.ToUpper().IndexOf(".MOV") != -1)
			{
				m_PlayerRendering = "<embed 'viewer' bgcolor='#FFFFCC' width='400' autoplay='false' enablejavascript='true' TARGET='MYSELF' src='";
				m_PlayerRendering += m_Selected;
				m_PlayerRendering += " ' height='300' pluginspage='http://www.apple.com/quicktime/download/index.html' CONTROLLER='TRUE' cache='true'>";

				m_DownloadPlayer = "You need a Quick Time plugin to view this movie.<br>If you can't see a picture, please click <A target='_new' href='http://www.apple.com/quicktime/download/index.html'>here</A> to download the plugin form Apple site.";
			}
			else
			{
				// The player needs an absolute URL, so the request's scheme and authority are put
				// in front of the virtual path.
				string playerUrl = Request.Url.Scheme + "://" + Request.Url.Authority + m_Selected;
			
				m_PlayerRendering  = "<OBJECT ID='Player' width='350' height='340' CLASSID='CLSID:6BF52A52-394A-11d3-B153-00C04F79FAA6'>";
				m_PlayerRendering  = m_PlayerRendering + "<PARAM name='URL' value='" + playerUrl + "'>";
				m_PlayerRendering += "<PARAM name='uiMode' value='full'></OBJECT>";

				m_DownloadPlayer = "You need Windows Media 7 to view this movie.<br>If you can't see a picture, please click <A target='_new' href='http://www.microsoft.com/windows/windowsmedia/en/download/default.asp'>here</A> to download the player form Microsoft site.";
			}
			
			// Each item's Controls[1] is cast to LinkButton; only the button whose CommandName
			// equals m_Selected gets the highlight class.
			foreach(DataListItem dataItem in  movieList.Controls)
			{
				LinkButton listButton = (LinkButton)dataItem.Controls[1];
				if ( listButton.CommandName == m_Selected )
				{
					listButton.CssClass = "MovieStripHi"; // get a different style
				}
				else
				{
					listButton.CssClass = "MovieStrip"; // back to original style
				}
			}
		}
	}
}
