using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Web;
using BrinoLia.ApplicationTools.Common;
using BrinoLia.DirectoryMgr;
using BrinoLia.Security;

namespace BrinoLia.ApplicationTools
{
	/// <summary>
	/// The three mirrored picture trees (originals, thumbnails, slides), each a virtual folder of
	/// the application named by ORIGINALS_DIR, THUMBNAILS_DIR and SLIDES_DIR in flashBack/directories.
	/// Album paths and URL paths use /; album paths may also come with \.
	/// </summary>
	public class DirectoryHelper
	{
		public enum FolderType
		{
			OG,
			OriginalDir = OG,
			TN,
			SlidesDir
		}

		private const int MAX_DEPTH = 100;
		private static readonly string[] PICTURE_EXTENSIONS = { ".jpg", ".jpeg", ".gif", ".png", ".bmp" };

		private HttpContext m_context;
		private string m_AppPath;
		private string m_OGRoot;
		private string m_TNRoot;
		private string m_SLRoot;

		public DirectoryHelper(HttpContext i_context)
		{
			m_context = i_context;
			NameValueCollection dirConfig = (NameValueCollection)ConfigurationSettings.GetConfig("flashBack/directories");
			m_AppPath = i_context.Request.ApplicationPath;
			m_OGRoot = Combine(m_AppPath, dirConfig["ORIGINALS_DIR"]);
			m_TNRoot = Combine(m_AppPath, dirConfig["THUMBNAILS_DIR"]);
			m_SLRoot = Combine(m_AppPath, dirConfig["SLIDES_DIR"]);
		}

		public string AppPath
		{
			get { return m_AppPath; }
		}

		public string OriginalsVirtualRoot
		{
			get { return m_OGRoot; }
		}

		public string CreateOriginalPath(string i_albumPath)
		{
			return Combine(m_OGRoot, i_albumPath);
		}

		/// <summary>
		/// The URL path of a file or folder that lies under the virtual folder i_virtualRoot.
		/// </summary>
		public string ReverseMapPath(string i_physicalPath, string i_virtualRoot)
		{
			string root = Path.GetFullPath(m_context.Server.MapPath(i_virtualRoot)).Replace('\\', '/').TrimEnd('/');
			string full = i_physicalPath.Replace('\\', '/').TrimEnd('/');
			if (!(full + "/").StartsWith(root + "/", StringComparison.OrdinalIgnoreCase))
			{
				throw new ArgumentException(i_physicalPath + " does not lie under " + i_virtualRoot, "i_physicalPath");
			}
			return Combine(i_virtualRoot, full.Substring(root.Length));
		}

		public string OG2TN(string i_path)
		{
			return Swap(i_path, m_OGRoot, m_TNRoot);
		}

		public string TN2OG(string i_path)
		{
			return Swap(i_path, m_TNRoot, m_OGRoot);
		}

		public string TN2SL(string i_path)
		{
			return Swap(i_path, m_TNRoot, m_SLRoot);
		}

		public string SL2OG(string i_path)
		{
			return Swap(i_path, m_SLRoot, m_OGRoot);
		}

		public string UrlEncodeFilePath(string i_path)
		{
			string[] segments = i_path.Split('/');
			for (int i = 0; i != segments.Length; i++)
			{
				segments[i] = Uri.EscapeDataString(segments[i]);
			}
			return String.Join("/", segments);
		}

		/// <summary>
		/// The pictures and movies in the album's folder of the given tree that the user may read.
		/// </summary>
		public ArrayList GetPictureList(string i_albumPath, FolderType i_type, User i_user)
		{
			DirectoryLister lister = new DirectoryLister();
			lister.Comparer = new FileComparer(CompareBy.Name, SortOrder.Ascending);
			lister.AddFilter(PictureFilter(i_user));
			return lister.ListFiles(m_context.Server.MapPath(Combine(Root(i_type), i_albumPath)), 0);
		}

		/// <summary>
		/// The same pictures as the given originals (FileInfo), taken in the given tree, that
		/// exist there and that the user may read.
		/// </summary>
		public ArrayList GetPictureList(ArrayList i_originals, FolderType i_type, User i_user)
		{
			IncludeFilter filter = PictureFilter(i_user);
			ArrayList pictures = new ArrayList();
			foreach (FileInfo original in i_originals)
			{
				string path = Swap(ReverseMapPath(original.FullName, m_OGRoot), m_OGRoot, Root(i_type));
				FileInfo picture = new FileInfo(m_context.Server.MapPath(path));
				bool include = picture.Exists;
				filter(picture, pictures, ref include);
				if (include)
				{
					pictures.Add(picture);
				}
			}
			return pictures;
		}

		public int GetNumPictures()
		{
			DirectoryLister lister = new DirectoryLister();
			lister.AddFilter(new IncludeFilter(PictureFilterInclude));
			return lister.ListFiles(m_context.Server.MapPath(m_OGRoot), MAX_DEPTH).Count;
		}

		public int GetNumFolders()
		{
			return new DirectoryLister().ListDirectories(m_context.Server.MapPath(m_OGRoot), MAX_DEPTH).Count;
		}

		/// <summary>
		/// The newest write time of the folder and of everything below it.
		/// </summary>
		public static DateTime GetLastModifiedTime(string i_physicalDir)
		{
			DateTime newest = Directory.GetLastWriteTime(i_physicalDir);
			foreach (FileSystemInfo fsi in new DirectoryInfo(i_physicalDir).GetFileSystemInfos("*", SearchOption.AllDirectories))
			{
				if (fsi.LastWriteTime > newest)
				{
					newest = fsi.LastWriteTime;
				}
			}
			return newest;
		}

		/// <summary>
		/// The URL path in the originals tree of a file or folder in any of the three trees.
		/// </summary>
		internal string ToOriginalPath(string i_physicalPath)
		{
			return SL2OG(TN2OG(ReverseMapPath(i_physicalPath, m_AppPath)));
		}

		private IncludeFilter PictureFilter(User i_user)
		{
			IncludeFilter filter = new IncludeFilter(PictureFilterInclude);
			filter += new IncludeFilter(new SecurityFileFilter(i_user, m_context).SecurityFileFilterInclude);
			return filter;
		}

		private static void PictureFilterInclude(FileSystemInfo i_fi, ArrayList i_currentContent, ref bool i_include)
		{
			i_include = i_include && (Array.IndexOf(PICTURE_EXTENSIONS, i_fi.Extension.ToLower()) != -1 || CommonHelper.IsMovie(i_fi.Name));
		}

		private string Root(FolderType i_type)
		{
			if (i_type == FolderType.TN)
				return m_TNRoot;
			if (i_type == FolderType.SlidesDir)
				return m_SLRoot;
			return m_OGRoot;
		}

		private static string Combine(string i_root, string i_path)
		{
			string path = (i_path == null ? "" : i_path).Replace('\\', '/').TrimStart('/');
			return path == "" ? i_root : i_root.TrimEnd('/') + "/" + path;
		}

		/// <summary>
		/// Moves a URL path from one tree to the other; a path outside i_from stays as it is.
		/// </summary>
		private static string Swap(string i_path, string i_from, string i_to)
		{
			if ((i_path + "/").StartsWith(i_from + "/", StringComparison.OrdinalIgnoreCase))
			{
				return i_to + i_path.Substring(i_from.Length);
			}
			return i_path;
		}
	}
}
