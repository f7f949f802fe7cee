/*
 * Lets an administrator list, add and delete security roles, and hand one role on to access
 * editing. Every request first checks that the user is an administrator, then rebuilds the role
 * grid from SecurityMgr.Instance.Roles, so the grid always mirrors the shared role store. Adding
 * and deleting change that store, persist it with Serialize and rebuild the grid again.
 * ArgumentException from the store is shown in ErrorText and logged; Page_Load hides the label on
 * every request, so a message lasts only one response.
 */
namespace FlashBack.Web
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using BrinoLia.Security;
	using BrinoLia.Support.Diagnostics;

	/// <summary>
	///		Summary description for ManageRoles.
	/// </summary>
	public class ManageRoles : PageBase
	{
		protected System.Web.UI.WebControls.LinkButton access;
		protected System.Web.UI.WebControls.LinkButton delete;
		protected System.Web.UI.WebControls.TextBox newRoleName;
		protected System.Web.UI.WebControls.TextBox newRoleDescription;
		protected System.Web.UI.WebControls.Button newRole;
		protected System.Web.UI.WebControls.Label ErrorText;
		protected System.Web.UI.WebControls.DataGrid RolesGrid;

		public ManageRoles()
		{
			// Page_Init is wired here so that InitializeComponent runs, and that in turn attaches
			// Page_Load to the Load event.
			this.Page.Init += new System.EventHandler(this.Page_Init);
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// A negative expiry marks the response as already stale, so browsers fetch the role
			// list again rather than show a cached copy.
			Response.Expires = -1;
			// The check runs before any role data is read or bound; PageBase decides how a failed
			// check ends the request.
			ValidateCurrentUserIsAdministrator();
			BuildRoleTable();

			ErrorText.Visible=false;
		}

		protected void BuildRoleTable()
		{
			DataTable dt = new DataTable();

			//Add a Title Column
			dt.Columns.Add(new DataColumn("Name", typeof(string)));
			dt.Columns.Add(new DataColumn("Note", typeof(string)));

			DataRow r;
			// Null entries are skipped, so the grid gets one row per non-null role in store order.
			foreach(Role role in SecurityMgr.Instance.Roles)
			{
				// no default role
				if (role != null)
				{
					r = dt.NewRow();

					r[0] = role.Name;
					r[1] = role.Description;

					dt.Rows.Add(r);
				}
			}

			// Define the DataGrid
			RolesGrid.DataSource = new DataView(dt);
			RolesGrid.DataBind();
		}

		public void ItemCommand(Object sender, DataGridCommandEventArgs  e)
		{
			if(e.CommandName =="DeleteRole")
			{
				// Cell 0 holds the text bound from the Name column, so the visible role name is
				// what identifies the role to remove.
				DeleteRole(e.Item.Cells[0].Text);
			}

			if(e.CommandName =="ManageAccess")
			{
				// The role name reaches ManageAccess.aspx through session state under this key;
				// Server.Transfer continues the same request with the same session.
				Session["Role to Edit"]=e.Item.Cells[0].Text;
				Server.Transfer("ManageAccess.aspx");
			}
		}

		protected void DeleteRole(string i_role)
		{
			try
			{
                SecurityMgr.Instance.RemoveRole(i_role);
				// Serialize runs only after RemoveRole returns; if RemoveRole throws, nothing is
				// persisted.
				SecurityMgr.Instance.Serialize();
				ApplicationLog.WriteTrace("Role deleted. Role:" + i_role);
			}
			catch(ArgumentException ex)
			{
				DisplayError(ex);
				ApplicationLog.WriteError("Error occured while deleting a role: " + ex.Message);
			}

			// The grid is rebuilt on success and on failure, because Page_Load bound it before
			// this event handler ran.
			BuildRoleTable();
		}

		protected void DisplayError(Exception ex)
		{
			ErrorText.Text="Error executing request. " + ex.Message;
			ErrorText.Visible = true;
		}

		protected void AddRole(Object sender, CommandEventArgs e)
		{
			try
			{
                SecurityMgr.Instance.AddRole(newRoleName.Text,newRoleDescription.Text);
				SecurityMgr.Instance.Serialize();
				ApplicationLog.WriteTrace("Role added. Role:" + newRoleName.Text);
			}
			catch(ArgumentException ex)
			{
				DisplayError(ex);
				ApplicationLog.WriteError("Error occured while adding a role: " + ex.Message);
			}
			BuildRoleTable();
		}

		protected void onRowBound(Object sender, DataGridItemEventArgs  e)
		{
			// Hides cell 2 in the Administrator row and in the row of the current user's own role,
			// so neither row offers the commands in that column.
			if (e.Item.Cells[0].Text == "Administrator" ||
				e.Item.Cells[0].Text ==CurrentUser.UserRole.Name)
				e.Item.Cells[2].Visible = false;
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
	}
}
