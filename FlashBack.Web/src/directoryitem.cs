/*
 * A tree node for a picture folder that renders as an icon and a link. Desktop browsers get a
 * script link calling top.OnNewPath, and Windows CE devices get a plain link to ThumbNails.aspx.
 * The icon shows whether the folder path mentions Movie or the folder is public, with an extra
 * marker for new folders.
 */
namespace FlashBack.Web
{
	using System;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using System.Web;
	using BrinoLia.WebControls.TreeControl;

	/// <summary>
	/// Summary description for DirNodeItem.
	/// </summary>
	public class DirectoryItem : NodeItem
	{
		private string m_Directory;
		private string m_Name;
		private bool m_New;
		private bool m_Public;
		private string m_FullPath;

		#region Overrides
		public override void Render(System.Web.UI.ControlCollection i_context)
		{
			Label lb = new Label();
			lb.Text = " ";
			i_context.Add(lb);

			HtmlGenericControl link = new HtmlGenericControl("a");

			// Are we running on a mobile device or Desktop?
			HttpBrowserCapabilities hbc = System.Web.HttpContext.Current.Request.Browser;
						
			if (hbc.Platform != "WinCE")
			{
				// escape the directory
				m_Directory = m_Directory.Replace("'", "%%");
				link.Attributes["href"] = "javascript:top.OnNewPath('" + m_Directory + "')";
			}
			else 			
			{
				link.Attributes["href"] = "ThumbNails.aspx?path=" + HttpUtility.UrlEncode(m_Directory);
			}
			link.InnerText = " " + m_Name;
			link.Attributes["class"] = "fakeAnchor";
			link.Attributes["title"] = m_Name;
			
			Image img = new Image();

			i_context.Add(lb);

			// The match is case-sensitive and checks the whole path, e.g. "2004/Movies" gets the
			// movie icon.
			if (m_Directory.IndexOf("Movie") != -1)
				img.ImageUrl = "images/movie.gif";
			else if (this.IsPublic == true)
				img.ImageUrl = "images/bo.gif";
			else if (Owner.Expanded)
				img.ImageUrl = "images/Camera.gif";
			else
				img.ImageUrl = "images/Camera.gif";

			// The new marker is added before the folder icon, so it precedes it in the output.
			if (m_New == true)
			{
				Image imgNew = new Image();
				imgNew.ImageUrl = "images/new.gif";
				imgNew.ToolTip = "New pictures added this week";
				i_context.Add(imgNew);
			}
			i_context.Add(img);
			i_context.Add(link);			
		}
		#endregion

		#region Properties

		public string DirectoryPath 
		{ 
			get {return m_Directory;} 
			set
			{
				m_Directory = value;
				// Backslashes become forward slashes, e.g. 2004\Summer becomes 2004/Summer.
				m_Directory = m_Directory.Replace('\\', '/');
			}
		}
		public string Name 
		{ 
			get {return m_Name;} 
			set{m_Name = value;}
		}
		public bool IsNew
		{
			get{return m_New;}
			set{m_New = value;}
		}
		public bool IsPublic
		{
			get{return m_Public;}
			set{m_Public = value;}
		}

		public string FullDirectoryPath
		{
			get{return m_FullPath;}
			set{m_FullPath = value;}
		}
		#endregion
	}
}
