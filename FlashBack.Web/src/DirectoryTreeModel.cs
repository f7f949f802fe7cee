/*
 * Builds the directory tree a user browses. BuildModel sets up a lister that sorts newest-first
 * and keeps only the directories the user may see, plus an optional age limit, then fills child
 * nodes recursively from the configured root path. Each child directory becomes a DirectoryItem
 * labelled with a file count and flagged as public or recently changed. Call SetPath and SetFilter
 * before BuildModel, and BuildModel before AddChildNodes, because AddChildNodes uses the lister
 * and security filter that BuildModel creates.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using BrinoLia.WebControls.TreeControl;
using BrinoLia.DirectoryMgr;
using BrinoLia.Security;
using BrinoLia.ApplicationTools;
using System.Web;

namespace FlashBack.Web
{
	/// <summary>
	/// Tree model listing the picture directories the current user may see.
	/// </summary>
	public class DirectoryTreeModel : ITreeControlModel
	{
		private HttpContext m_context;
		private DirectoryLister m_Lister;
		private SecurityFileFilter m_secFilter;
		private BrinoLia.Security.User m_User;
		string path = "";
		/// <summary>
		/// Age limit in days; zero or less adds no date filter.
		/// </summary>
		int m_filter = 0;

		public DirectoryTreeModel(BrinoLia.Security.User i_user, HttpContext i_Context)
		{
			m_User = i_user;
			m_context = i_Context;
		}


		public void BuildModel(TreeNode i_root)
		{
			
			m_Lister = new DirectoryLister();
			m_Lister.Comparer = new FileComparer(CompareBy.ModificationDate,SortOrder.Descending);
			m_secFilter = new SecurityFileFilter(m_User, m_context);
			m_Lister.AddFilter(new IncludeFilter(m_secFilter.SecurityFileFilterInclude));
			/// add date filtering if required
			if ( m_filter > 0)
			{
				DateFilter dateFilter = new DateFilter(m_filter);
				m_Lister.AddFilter(new IncludeFilter(dateFilter.DateFilterInclude));
			}
			DirectoryInfo di = new DirectoryInfo(path);
			if (!di.Exists)
				return;
				
			///  create root item.
			DirectoryItem rootItem = new DirectoryItem();
			rootItem.FullDirectoryPath = path;
			i_root.nodeItem = rootItem;

			AddChildNodes(i_root);
		}

		public void SetPath(string i_path)
		{
			path = i_path;
		}

		public void SetFilter( int i_days)
		{
			m_filter = i_days;
		}

		public void AddChildNodes(TreeNode i_node)
		{
			
			if ( !i_node.Expanded)
				return; 
			
			DirectoryItem directoryItem = (DirectoryItem) i_node.nodeItem;


		 	// Copied into a new ArrayList because the loop below reorders it in place.
		 	ArrayList directories = new ArrayList(m_Lister.ListDirectories(directoryItem.FullDirectoryPath, 0));
			
			
			if ( directories.Count == 0)
				return;
			/// first check if there are any public directories
			for ( int i=0; i != directories.Count; i++ )
			{
				/// get the name of directory 
				DirectoryInfo di = (DirectoryInfo) directories[i];
				string name = di.Name;
				string suffix = "";
				DirectoryItem cdirectoryItem = new DirectoryItem();
				if (name == "Public")
				{
					// Moves "Public" to the end and revisits the same index: for [Public, A, B],
					// i=0 removes it, giving [A, B, Public], i-- makes i -1, and the loop's i++
					// lands on A at 0. When Public comes round again as the last entry, it is
					// marked public instead.
					if (i != directories.Count-1)
					{
						
						directories.RemoveAt(i);			
						directories.Add(di);
						i--;
						continue;
					}
					else
						cdirectoryItem.IsPublic = true;
				}
				// CHECK if user has access to those pictures and show available pictures only
				bool include = true;
				bool childrenAvailable = false;
				// A directory the security filter rejects still gets a node, but it keeps an empty
				// suffix and no children flag.
				m_secFilter.SecurityFileFilterInclude(di, null, ref include);
					
				
				if ( include)
				{
			
					// Counts every file, not just images; 12 files in "Movies 2004" give the label
					// "Movies 2004 (12 Movies)".
					int picCount = di.GetFiles().Length;
					int childCount = di.GetDirectories().Length;
					if ( childCount > 0)	
						childrenAvailable = true;
					
					if (picCount == 0 && childCount == 0)
						suffix = " ( No Pictures )";
					if ( picCount != 0)
					{
						if ( name.IndexOf("Movies") != -1)
							suffix = " (" + picCount + " Movies)";
						else
							suffix = " (" + picCount + " Pictures)";
					}
				}
				name = name + suffix;
				string fullPath = di.FullName;
				// Strips the root prefix: with path "C:\Pics" and full path "C:\Pics\2004\Trip",
				// this yields "\2004\Trip".
				string relPath = fullPath.Substring( path.Length, fullPath.Length - path.Length);
				cdirectoryItem.DirectoryPath = relPath;
				cdirectoryItem.Name = name;
				cdirectoryItem.FullDirectoryPath = fullPath;
				
				DateTime dt = DateTime.Now;
				dt = dt.AddDays(-7);
				// Marked new when the directory was written within the last seven days.
				if (di.LastWriteTime > dt)
					cdirectoryItem.IsNew = true;

					
				TreeNode tempNode = new TreeNode(i_node);
				tempNode.nodeItem = cdirectoryItem;
				tempNode.HasChildren = childrenAvailable;
				i_node.AddChild(tempNode);
				// Recursion goes further only when the new node reports Expanded; otherwise the
				// call returns at once.
				AddChildNodes(tempNode);
			}
		}
	}
}
