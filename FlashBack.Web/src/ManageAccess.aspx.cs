/*
 * Admin-only page that shows the picture directory tree for one role and lets that role's access
 * be edited. The role name comes from Session on the first request and from ViewState on
 * postbacks. Each request builds a ManageAccessTreeModel rooted at the mapped originals folder and
 * hands it to MyTree.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using BrinoLia.WebControls;
using BrinoLia.WebControls.TreeControl;
using BrinoLia.Security;
using BrinoLia.Security.FileSecurity;

namespace FlashBack.Web
{
	/// <summary>
	/// Summary description for ManageAccess.
	/// </summary>
	public class ManageAccess : PageBase
	{
		protected TreeControl MyTree;
		protected HtmlForm Form1;
		protected Label title;

		public ManageAccess()
		{
			this.Init += new System.EventHandler(Page_Init);
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
			Response.Expires = -1;
			
			///  System brave admin only!!!!!! 
			ValidateCurrentUserIsAdministrator();
			
			string currRole;
			
			if ( !IsPostBack)
			{
				if ( Session["Role to Edit"] == null)
				{
					Response.Write( "This page can not be requested directly!" );
					Response.End();
				}
				// Copied into ViewState so postbacks from the tree's checkboxes keep the same role
				// even if the session value changes.
				currRole = Session["Role to Edit"].ToString();
				ViewState["Role to Edit"] = currRole;
			}
			else
				currRole = ViewState["Role to Edit"].ToString();
												 
			title.Text = "Manage Access for " + currRole;
			
			ManageAccessTreeModel accessModel = new ManageAccessTreeModel();
			BrinoLia.ApplicationTools.DirectoryHelper dh = new BrinoLia.ApplicationTools.DirectoryHelper(this.Context);
			accessModel.SetPath(Server.MapPath(dh.CreateOriginalPath("\\")));
			// The context must be set before the tree builds its model, because the model's
			// AddChildNodes uses it to map paths. SetRole throws ArgumentException for an unknown
			// role.
			accessModel.SetContext(this.Context);
			accessModel.SetRole(currRole);
			MyTree.TreeModel = accessModel;
			MyTree.AutoExpandLevel=100;
		}


		protected void Page_Init(object sender, System.EventArgs e)
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);

		}
	}

}
