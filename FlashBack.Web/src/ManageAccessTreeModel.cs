/*
 * Edits which directories a role may read. ManageAccessTreeModel walks the originals folder
 * recursively and builds one node per directory, with an AccessItem recording whether the role
 * already holds Read there. An AccessItem renders a postback checkbox when its parent is not
 * accessible. Toggling the box traverses the whole tree, collects the paths of every checked item
 * and passes them to SetAccessRights. SetAccessRights replaces the role's allow rights, saves the
 * security store and rebuilds the tree control.
 */
using System;
using System.Collections;
using System.Web;
using System.IO;
using BrinoLia.WebControls.TreeControl;
using BrinoLia.DirectoryMgr;
using BrinoLia.Security;
using BrinoLia.Security.FileSecurity;


namespace FlashBack.Web
{
	public class AccessItem : NodeItem
	{
		private string m_Directory;
		private string m_Name;
		private bool m_Accessible;
		private bool m_Checked = false;
		private bool m_Public;
		private string m_FullPath;

		ArrayList m_accessList = new ArrayList();

		public override void Render(System.Web.UI.ControlCollection i_context)
		{
		
			System.Web.UI.WebControls.Label spacer = new System.Web.UI.WebControls.Label();
			spacer.Text = " ";
			i_context.Add(spacer);

			System.Web.UI.WebControls.Label nameLabel = new System.Web.UI.WebControls.Label();
			nameLabel.Text = " " +m_Name;
			nameLabel.Style.Add("font-family","Verdana");
			nameLabel.Style.Add("font-size","9pt");
			
			AccessItem ai = (AccessItem) this.Owner.ParentNode.nodeItem;
			// A checkbox is drawn only when there is no parent item or the parent is not
			// accessible, so directories beneath a readable parent show just an icon and a name.
			if ( ai == null || ai.IsAccessible == false)
			{
				System.Web.UI.WebControls.CheckBox cb = new System.Web.UI.WebControls.CheckBox();
				cb.Checked = true;
				cb.CheckedChanged += new EventHandler(OnCheckChanged); 
				cb.Attributes["Path"] = m_Directory;
				cb.AutoPostBack = true;
				// Building the ID from NodeID gives the box the same ID on every rebuild, so its
				// posted value maps back and CheckedChanged can fire.
				cb.ID = "acb_" + this.Owner.NodeID;
			
				// An accessible directory starts checked; an inaccessible one keeps its stored
				// Checked value and shows its name in red.
				if ( m_Accessible)
					this.Checked = true;
				else
					nameLabel.Style.Add("color","red");
				cb.Checked = this.Checked;
				i_context.Add(cb);
			}

			System.Web.UI.WebControls.Image icon = new System.Web.UI.WebControls.Image();
			// Any path containing "Movie" gets the movie icon; after that, public directories get
			// bo.gif and all others the camera.
			if(m_Directory.IndexOf("Movie")!=-1)
				icon.ImageUrl = "images/movie.gif";
			else if (this.IsPublic)
				icon.ImageUrl = "images/bo.gif";
			else if (this.Owner.Expanded)
				icon.ImageUrl = "images/Camera.gif";
			else
				icon.ImageUrl = "images/Camera.gif";
			i_context.Add(icon);

			i_context.Add(nameLabel);

		}

		public void OnCheckChanged(object sender, EventArgs e)
		{
			System.Web.UI.WebControls.CheckBox current = (System.Web.UI.WebControls.CheckBox) sender;
			this.Checked = current.Checked;
			// Gathers the checked paths from the root before saving, so the new rights reflect
			// every box in the tree, not just this one.
			GetAllowedAccess();
			ManageAccessTreeModel atm = (ManageAccessTreeModel) this.Owner.MyTreeControl.TreeModel;
			atm.SetAccessRights(this.m_accessList);
		}

		public bool TraverseHandler(TreeNode i_node)
		{
			AccessItem ai = (AccessItem) i_node.nodeItem;
			if (ai.Checked)
				m_accessList.Add(ai.DirectoryPath);   
			return true;
		}

		public void GetAllowedAccess()
		{
			// The callback is static on TreeNode, so it is set and used under one lock: a
			// concurrent request can't swap it between the two.
			lock (typeof(TreeNode))
			{
				TreeNode.m_traverseCallback = new TraverseCallback(TraverseHandler);
				TreeNode.Traverse(this.Owner.RootNode);
			}
		}

		#region properties

		public string DirectoryPath
		{
			get 
			{
				return m_Directory;
			}
			set
			{
				m_Directory = value;
				// Normalises separators, e.g. "\2004\Trip" becomes "/2004/Trip".
				m_Directory = m_Directory.Replace('\\','/');
			}
		}

		public string Name
		{
			get 
			{
				return m_Name;
			}
			set
			{
				m_Name = value;
			}
		}



		public bool IsAccessible
		{
			get 
			{
				return m_Accessible;
			}
			set
			{
				m_Accessible = value;
			}
		}


		public bool Checked
		{
			get 
			{
				return m_Checked;
			}
			set
			{
				m_Checked = value;
			}
		}

		public bool IsPublic
		{
			get 
			{
				return m_Public;
			}
			set
			{
				m_Public = value;
			}
		}

		public string FullDirectoryPath
		{
			get 
			{
				return m_FullPath;
			}
			set
			{
				m_FullPath = value;
			}
		}
		#endregion

	}

	public class ManageAccessTreeModel : ITreeControlModel
	{
		private HttpContext m_context;
		private Role m_currentRole;
		/// <summary>
		/// Kept so SetAccessRights can reach the tree control and rebuild it after saving.
		/// </summary>
		private TreeNode m_rootNode;


		string path = "";
		public ManageAccessTreeModel()
		{
		}
		
		public void BuildModel(TreeNode i_root)
		{
			m_rootNode = i_root;
			DirectoryInfo di = new DirectoryInfo(path);
			if (!di.Exists)
				return;
				
			///  create root item.
			AccessItem rootItem = new AccessItem();
			rootItem.FullDirectoryPath = path;
			i_root.nodeItem = rootItem;
			AddChildNodes(i_root);
		}
		public void SetPath(string i_path)
		{
			path = i_path;
		}
		public void SetRole(string i_Role)
		{
			m_currentRole = SecurityMgr.Instance.GetRoleByName(i_Role);
			// Fails fast on an unknown role name, so later rights calls never run on a null role.
			if ( m_currentRole == null )
				throw new ArgumentException("Invalid Role name was provided");
		}

		public void SetContext(HttpContext i_context)
		{
			m_context = i_context;
		}

		public void SetAccessRights(ArrayList i_accesslist)
		{
			// Clearing first makes the list complete: a directory left unchecked loses its Read
			// right, and an empty list leaves the role with no allow rights.
			m_currentRole.RemoveAllAllowRights();

			foreach( string dirName in i_accesslist)
			{
				FilePathResource resource = new FilePathResource( dirName );
				m_currentRole.AddAllowRight( new Right( resource, Right.AccessLevel.Read ) );
			}

			// If saving throws, the exception escapes and the tree is not rebuilt, though the
			// in-memory role already holds the new rights.
			SecurityMgr.Instance.Serialize();	
			///re-render
			m_rootNode.MyTreeControl.BuildControlContent();

		}



		public void AddChildNodes(TreeNode i_node)
		{
			
			if ( !i_node.Expanded)
				return; 
			
			/// get the item for this node
			AccessItem directoryItem = (AccessItem) i_node.nodeItem;

			/// list directories
			DirectoryLister lister = new DirectoryLister();
			lister.Comparer = new FileComparer(CompareBy.ModificationDate,SortOrder.Descending);
			// Unlike the browsing tree, no security or date filter is applied, so every directory
			// appears whatever the role can read.
			ArrayList directories = lister.ListDirectories(directoryItem.FullDirectoryPath, 0);
			
			BrinoLia.ApplicationTools.DirectoryHelper dirHelper = new BrinoLia.ApplicationTools.DirectoryHelper(m_context);
			
			if ( directories.Count == 0)
				return;
			/// first check if there are any public directories
			for ( int i=0; i != directories.Count; i++ )
			{
				/// get the name of directory 
				DirectoryInfo di = (DirectoryInfo) directories[i];
				string name = di.Name;
				string suffix = "";
				AccessItem cdirectoryItem = new AccessItem();
				if (name == "Public")
				{
					// Same reordering as in the browsing tree: a "Public" entry is moved to the
					// end and revisited there, where it is marked public.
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
				

				int picCount = di.GetFiles().Length;
				int childCount = di.GetDirectories().Length;
					
				if (picCount == 0 && childCount == 0)
					suffix = "( No Pictures )";
				if ( picCount != 0)
				{
					if ( name.IndexOf("Movies") != -1)
						suffix = " (" + picCount + " Movies)";
					else
						suffix = " (" + picCount + " Pictures)";
				}
				
				name = name + suffix;
				string relPath = dirHelper.ReverseMapPath(di.FullName, dirHelper.OriginalsVirtualRoot);
				cdirectoryItem.DirectoryPath = relPath;
				cdirectoryItem.Name = name;
				cdirectoryItem.FullDirectoryPath = di.FullName;
			
				FilePathResource resource = new FilePathResource( relPath );
				// Accessible when the role already holds at least Read on this relative path;
				// Render uses this to preselect the box.
				if ( m_currentRole.HasAtLeastRight( new Right( resource, Right.AccessLevel.Read ) )  )
				{
					cdirectoryItem.IsAccessible = true;
				}

				TreeNode tempNode = new TreeNode(i_node);
				tempNode.nodeItem = cdirectoryItem;
				
				// HasChildren is set only when subdirectories exist; otherwise it keeps TreeNode's
				// default.
				if ( childCount > 0)	
					tempNode.HasChildren = true;


			
				i_node.AddChild(tempNode);
				AddChildNodes(tempNode);
			}
		
		}

	}
}
