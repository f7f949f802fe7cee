/*
 * Shows one picture at a time from a list rebuilt on every load, either from an index query ("qu")
 * or from a folder path ("path"). The UseOriginals checkbox, remembered in a cookie, chooses
 * between original and slide-sized files and the matching virtual root. The current zero-based
 * index is kept in the CommandArgument of Previous and Next, so the navigation, toggle and
 * checkbox handlers read it back and call DisplaySlide, which clamps it, sets slide and writes the
 * title. Page_Load runs before these postback handlers and must fill m_SlideArray and
 * m_vDirectoryPath first.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Collections;

using BrinoLia.ApplicationTools;
using BrinoLia.ApplicationTools.Image;
using BrinoLia.Support.Diagnostics;
using BrinoLia.IndexService;

namespace FlashBack.Web
{
	public class SlideShow : PageBase
	{
		protected System.Web.UI.WebControls.ImageButton End;
		protected System.Web.UI.WebControls.ImageButton Next;
		protected System.Web.UI.WebControls.ImageButton Previous;
		protected System.Web.UI.WebControls.ImageButton Begin;
		protected System.Web.UI.WebControls.ImageButton Slide_Show;

		protected System.Web.UI.WebControls.Label       title;
		protected System.Web.UI.WebControls.Label       Picturename;
		// holds the slides
		ArrayList			m_SlideArray;
		/// <summary>
		/// Holds the query text or the folder path the slide list was built from.
		/// </summary>
		protected string	m_DataSource;

		/// <summary>
		/// Query-string fragment naming the source, "qu=" or "path=" followed by the URL-encoded
		/// value.
		/// </summary>
		protected string	m_StripSource;
		// slide show timeout
		public string		m_Slide_Timeout = "5000";
		// root dir of current page
		private String		m_vDirectoryPath;

		DirectoryHelper		m_dirHelper;

		protected System.Web.UI.WebControls.PlaceHolder	strippane;
		protected System.Web.UI.WebControls.HyperLink	HomeLink;
		protected System.Web.UI.WebControls.CheckBox UseOriginals;

		/// <summary>
		/// Cookie value "On" makes the checkbox start checked; any other value or no cookie leaves
		/// it unchecked.
		/// </summary>
		const string ORG_COOKIE_NAME = "UseOrg";
		/// <summary>
		/// Virtual path of the picture being shown, set by DisplaySlide.
		/// </summary>
		protected string slide;
		protected string tooltipText="";

		public SlideShow()
		{
			m_dirHelper = new DirectoryHelper(this.Context);

			Page.Init += new System.EventHandler(Page_Init);
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// When both parameters are present, "qu" wins and "path" is ignored.
			string	thumb_path	= Request.QueryString["path"];
			string	query		= Request.QueryString["qu"];

			// read the cookie and set the checkbox..
			if ( !IsPostBack)	{
				// The cookie is read only on the first request; on postbacks the checkbox keeps
				// its posted state.
				HttpCookie cookie = Request.Cookies[ORG_COOKIE_NAME];
				if ( cookie != null && cookie.Value == "On")
					UseOriginals.Checked = true;        
				else
					UseOriginals.Checked = false;        
			}
		
			// we have a query
			if ( query != null)	{
				// A COM failure from the query is shown in the title and ends the load, so no
				// slide is displayed.
				IXQuery	ixQuery = new IXQuery("");
				try	{
					ixQuery.Query(query);
				}
				catch(System.Runtime.InteropServices.COMException ce) {
					title.Text = "Unable to execute the query! " + ce.Message;
					return;
				}

				m_DataSource = query;
				// create the slide show array
				if ( UseOriginals.Checked)	{
					// The list is built for CurrentUser, and the folder type is paired with the
					// virtual root that DisplaySlide later uses to turn a file back into a URL.
					m_SlideArray = m_dirHelper.GetPictureList(ixQuery.FileList, DirectoryHelper.FolderType.OriginalDir, CurrentUser);
					m_vDirectoryPath = m_dirHelper.OriginalsVirtualRoot;
				}
				else	{
					m_SlideArray = m_dirHelper.GetPictureList(ixQuery.FileList, DirectoryHelper.FolderType.SlidesDir, CurrentUser);
					m_vDirectoryPath = m_dirHelper.AppPath;
				}

				// For a query with no hits the title explains why; the path branch below returns
				// without a message.
				if ( m_SlideArray.Count == 0)
				{
					title.Text = "There are no pictures that match this search criteria!";
					return;
				}

				m_StripSource = "qu=" + m_dirHelper.UrlEncodeFilePath(query);
			}
				// we have a path
			else {
				m_DataSource	= thumb_path;
			
				// create the slide show array
				if ( UseOriginals.Checked)	{
					m_SlideArray = m_dirHelper.GetPictureList(m_DataSource, DirectoryHelper.FolderType.OriginalDir, CurrentUser);
					m_vDirectoryPath = m_dirHelper.OriginalsVirtualRoot;
				}
				else	{
					m_SlideArray = m_dirHelper.GetPictureList(m_DataSource, DirectoryHelper.FolderType.SlidesDir, CurrentUser);
					m_vDirectoryPath = m_dirHelper.AppPath;
				}

				if ( m_SlideArray.Count == 0)
					return;
						
				m_StripSource = "path=" + m_dirHelper.UrlEncodeFilePath(thumb_path);
			}

			// Only the first request shows slide 0; on postbacks a command handler chooses the
			// slide after this method.
			if (!IsPostBack)
				DisplaySlide(0);

			// get the browser caps
			HttpBrowserCapabilities cap = Request.Browser;
			// The show button appears only for IE above version 4 off WinCE; elsewhere it is
			// hidden and marked "No" so the show counts as stopped.
			if (cap.Browser == "IE" &&
				cap.MajorVersion > 4 &&
				cap.Platform != "WinCE")
			{
				Slide_Show.Visible = true;
			}
			else
			{
				Slide_Show.Visible = false;
				Slide_Show.CommandArgument = "No";

				// for a PDA environment we don't need the title bar
				if ( cap.Platform == "WinCE" )
				{
					title.Visible = false;
					UseOriginals.Visible = false;
					strippane.Visible = false;
					HomeLink.Visible = true;
				}
			}
		}

		// displays a specific slide
		protected void DisplaySlide(int i_slide) {
			string				title_text = "";

			// Last slide
			if (i_slide >= m_SlideArray.Count)
			{
				title_text = " Last Slide!";
				// Stopping a running show re-renders the slide stored in Previous; this call then
				// goes on and overwrites that display with the last slide.
				if (Slide_Show.CommandArgument == "Yes")
					ToggleSlideShow();

				i_slide = m_SlideArray.Count -1;
			}

			// first slide
			if (i_slide < 0)
			{
				title_text = " First Slide!";
				i_slide = 0;
			}

			FileInfo	fInfo = (FileInfo)m_SlideArray[i_slide];
			string		new_source = m_dirHelper.ReverseMapPath(fInfo.FullName, this.m_vDirectoryPath);

			slide = new_source;
			// Both buttons store the zero-based index; after the increment the title counts from
			// one, so index 2 of 10 shows "3 of 10".
			Previous.CommandArgument = Next.CommandArgument = i_slide.ToString();
			i_slide++;
			Picturename.Text = fInfo.Name;

			// try getting the image date
			string filePath;
			// The taken date comes from the original file, or from new_source passed through SL2OG
			// and Server.MapPath; any failure, such as a missing file or date property, is
			// swallowed and the name stays without a date.
			try 
			{
				if ( UseOriginals.Checked )
					filePath = fInfo.FullName;
				else
				{
					filePath = m_dirHelper.SL2OG(new_source);
					filePath = Server.MapPath( filePath );
				}
				using (PictureProperties pic = new PictureProperties( filePath ))
				{
					ImageProperty dt	 = pic.GetProperty( ImageProperty.ImagePropsIds.DateTaken );
					Picturename.Text += " taken on " + dt.ToDateTime().ToString( "ddd, MMM dd, yyyy h:mm tt" );
				}
			}
			catch {}

			title.Text = fInfo.Directory.Name + " - " + i_slide + " of " + m_SlideArray.Count + title_text;
			// Each "/" in the title becomes " > ".
			title.Text = title.Text.Replace("/"," > ");
		}


		// go to the next picture
		public void GoNext(object sender, CommandEventArgs e)
		{
			string	next = e.CommandArgument.ToString();

			// The stored index goes up by one; running past the end is clamped by DisplaySlide.
			int		slide_pointer = Convert.ToInt16(next);
			DisplaySlide(++ slide_pointer);
		}
		// go to previous picture
		public void GoPrevious(object sender, CommandEventArgs e)
		{
			string	next = e.CommandArgument.ToString();

			int		slide_pointer = Convert.ToInt16(next);
			// Stepping back from 0 gives -1, which DisplaySlide turns into the first slide.
			DisplaySlide(-- slide_pointer);
		}
		// go to first picture
		public void GoBegin(object sender, CommandEventArgs e){
			DisplaySlide(0);
		}
		// go to last picture
		public void GoEnd(object sender, CommandEventArgs e){
			DisplaySlide(m_SlideArray.Count -1);
		}
		// toggles the slide show
		public void ToggleSlideShow(object sender, CommandEventArgs e)
		{
			ToggleSlideShow();
		}

		// toggles the slideshow
		protected void ToggleSlideShow()
		{
			// Only "No" counts as stopped; any other value flips to "No". After flipping the
			// button image and tooltip, the current slide is shown again.
			if (Slide_Show.CommandArgument == "No")
			{
				Slide_Show.CommandArgument = "Yes";
				Slide_Show.ImageUrl = "images/StopSlideShow.gif";
				Slide_Show.ToolTip = "Click here to stop the slide show";
			}
			else
			{
				Slide_Show.CommandArgument = "No";
				Slide_Show.ImageUrl = "images/SlideShow.gif";
				Slide_Show.ToolTip = "Click here to start a slide show";
			}
			
			string	next = Previous.CommandArgument;
			int		slide_pointer = Convert.ToInt16(next);
			DisplaySlide(slide_pointer);
		}

		protected void Page_Init(object sender, System.EventArgs e) {
			InitializeComponent();
		}

		private void InitializeComponent() {
			this.UseOriginals.CheckedChanged += new System.EventHandler(this.UseOriginals_CheckedChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}

		/// <summary>
		/// Page_Load has already rebuilt the list with the new checkbox state, since posted values
		/// load before Load. "On" is kept for a year, while "Off" is a session cookie that replaces
		/// any cookie of that name in the response.
		/// </summary>
		private void UseOriginals_CheckedChanged(object sender, System.EventArgs e) {
			// write the cookie...
			if ( UseOriginals.Checked ) 
			{
				HttpCookie cookie = new HttpCookie(ORG_COOKIE_NAME, "On");
				cookie.Expires = DateTime.Now.AddYears(1);
				Response.Cookies.Add(cookie);
			}
			else
			{
				HttpCookie cookie = new HttpCookie(ORG_COOKIE_NAME, "Off");
				Response.Cookies.Set(cookie);
			}
			// Re-displays the same index from the newly chosen set of files.
			DisplaySlide(Convert.ToInt16(Previous.CommandArgument));
		}

	}
}
