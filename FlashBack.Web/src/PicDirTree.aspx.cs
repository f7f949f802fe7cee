/*
 * Fills the tree control with a directory tree model rooted at the originals folder for the
 * current user. It shows a header only when the query string asks for one. Initialize chooses
 * between a model cached per role and date filter and a freshly built one, depending on
 * m_cacheModel. The methods are virtual, so a derived page can change that choice or how the model
 * is built.
 */
namespace FlashBack.Web
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using BrinoLia.ApplicationTools;
	using BrinoLia.WebControls.TreeControl;
	
	/// <summary>
	///		Summary description for PicDirTree.
	/// </summary>
	public class PicDirTree : PageBase
	{
		protected BrinoLia.WebControls.TreeControl.TreeControl b;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label IfEmptyText;
		protected System.Web.UI.WebControls.PlaceHolder Header;
		/// <summary>
		/// When set to true - any mouse click on the pic tree will toggle the node
		/// </summary>
		public bool Autoselect;
		/// <summary>
		/// False here, so this page always builds a fresh model; the cached path is taken only
		/// where a derived page sets this to true.
		/// </summary>
		protected bool m_cacheModel = false;

		public PicDirTree()
		{
			this.Page.Init += new System.EventHandler(this.Page_Init);
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			Initialize();
		}
		protected virtual void Initialize(){
			if (m_cacheModel)
			{
				b.TreeModel = GetTreeModel();
			}
			else
			{
				b.TreeModel = CreateTreeModel();
			}
			
			string showHeader = Request.QueryString["ShowHeader"];
			// Only the exact value 'yes' shows the header; a missing or different value hides it.
			if (showHeader != null && showHeader == "yes")
				Header.Visible = true;
			else
				Header.Visible = false;
		}

		protected virtual DirectoryTreeModel GetTreeModel()
		{
			string filterByDate = Request.QueryString["FilterByDate"];
			if (CurrentUser != null)
			{
				// The key joins role name and filter, so users sharing a role share one model. For
				// example, role 'Family' with FilterByDate '2' gives 'Family_2', and a missing
				// filter gives 'Family_'.
				string key = CurrentUser.UserRole.Name + "_" + filterByDate;
				DirectoryTreeModel treeModel = (DirectoryTreeModel)Cache[key];
				if (treeModel != null)
				{
					return treeModel;
				}
				else
				{
					DirectoryTreeModel newTreeModel = CreateTreeModel();

					// No absolute expiry and a 20-minute sliding expiry, so an entry stays cached
					// as long as it is read at least every 20 minutes.
					Cache.Add ( key, newTreeModel, null, System.DateTime.MaxValue, new TimeSpan( 0, 20, 0 ), System.Web.Caching.CacheItemPriority.High, null);
					return newTreeModel;
				}
			}
			// With no current user there is no key, so no model is returned.
			return null;
		}
		
		protected virtual DirectoryTreeModel CreateTreeModel()
		{
			DirectoryTreeModel treeModel;
			treeModel = new DirectoryTreeModel(CurrentUser,Context);

			DirectoryHelper tmpDirHelper=new DirectoryHelper(Context);
			// The tree is rooted at the physical path of the originals root.
			string tmpPath=Server.MapPath(tmpDirHelper.CreateOriginalPath("\\"));   
			treeModel.SetPath(tmpPath);

			// The empty-tree text is set only when a model is built, so a model served from the
			// cache leaves it as it was.
			b.IfEmptyText = "There are no pictures available.";
			return treeModel;
		}

		#region Web Form Designer generated code
		protected void Page_Init(object sender, System.EventArgs e)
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
	}
}
