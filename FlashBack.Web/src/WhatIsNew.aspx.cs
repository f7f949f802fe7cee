/*
 * Shows as a tree the folders with new pictures for the logged-on user, over the period chosen in
 * TimeSelector. It builds on PicDirTree: Initialize takes the model from GetTreeModel when
 * m_cacheModel is set, and from CreateTreeModel otherwise. CreateTreeModel roots a
 * DirectoryTreeModel at the originals directory and filters it by the selector's numeric value.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;

using BrinoLia.Security;
using BrinoLia.WebControls.TreeControl;
using BrinoLia.ApplicationTools;

namespace FlashBack.Web
{
	public class WhatIsNew : PicDirTree
	{
		protected BrinoLia.WebControls.TreeControl.TreeControl MyTree;
		protected System.Web.UI.WebControls.DropDownList TimeSelector;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Creates and initialized the tree structure
		/// </summary>
		protected override void Initialize()
		{
			// see if we cache the tree model...
			if ( m_cacheModel)  {
				MyTree.TreeModel = this.GetTreeModel();
			}
			else {
				MyTree.TreeModel = this.CreateTreeModel();
			}

			// Opens the tree down to 100 levels without clicks.
			MyTree.AutoExpandLevel = 100;
		}

		protected override DirectoryTreeModel CreateTreeModel() {
			// The selected value must parse as a short integer, since it is passed to SetFilter
			// through Convert.ToInt16; "7" becomes 7.
			string		filterValue		= TimeSelector.SelectedItem.Value;

			// Get the tree for the logged on user
			DirectoryTreeModel	treeModel = new DirectoryTreeModel(CurrentUser, this.Context);

			DirectoryHelper dirHelper	= new DirectoryHelper(this.Context);		

			// "\\" is the originals root, mapped to a disk path before the model is pointed at it.
			string			rootDir     = Server.MapPath(dirHelper.CreateOriginalPath("\\"));
			treeModel.SetPath(rootDir);
			treeModel.SetFilter(Convert.ToInt16(filterValue));

			// create the Empty Text...
			MyTree.IfEmptyText = 
				"There are no new pictures available at this time.<br> Please select a different period.<br><br> To browse existing albums select <b>Albums</b> below.";

			return treeModel;
		}
		#region Web Form Designer generated code
		
		/// <summary>
		/// Load is wired before base.OnInit runs.
		/// </summary>
		protected override void OnInit(EventArgs e) {

			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {    
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
