/*
 * Lets an administrator list users, add and delete them, and change each user's role in place.
 * Page_Load checks for an administrator, collects role names into m_RoleList, and rebuilds the
 * user grid on every request. While building the grid, BuildUserTable counts administrators into
 * m_num_admins. onRowBound then uses that count for each row: it either locks the row or swaps the
 * role text for an auto-posting drop-down. Every change goes to SecurityMgr.Instance, is persisted
 * with Serialize, and is followed by a rebuild so the grid, the admin count and the drop-downs
 * stay in step.
 */
namespace FlashBack.Web
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using BrinoLia.Security;
	using BrinoLia.Security.FileSecurity;
	using BrinoLia.Support.Diagnostics;

	/// <summary>
	///		Summary description for ManageUsers.
	/// </summary>
	public class ManageUsers : PageBase
	{
		protected System.Web.UI.WebControls.DropDownList newUserRole;
		protected System.Web.UI.WebControls.LinkButton delete;
		protected System.Web.UI.WebControls.Button newRole;
		protected System.Web.UI.WebControls.DataGrid UsersGrid;
		protected System.Web.UI.WebControls.TextBox newUserName;
		protected System.Web.UI.WebControls.TextBox newUseremail;
		protected System.Web.UI.HtmlControls.HtmlInputText newUserPassword;
		protected System.Web.UI.HtmlControls.HtmlInputText repeatPassword;
		protected System.Web.UI.WebControls.CheckBox newCanUpload;
		protected System.Web.UI.WebControls.Label ErrorText;

		/// <summary>
		/// Role names in store order. They feed both the add-user list and each row's role
		/// drop-down, so a name's index here equals its index in those drop-downs.
		/// </summary>
		private ArrayList m_RoleList = new ArrayList();
		/// <summary>
		/// Number of administrators counted by the most recent BuildUserTable call; onRowBound
		/// reads it to protect the last administrator.
		/// </summary>
		private int m_num_admins = 0;

		public ManageUsers()
		{
			this.Page.Init += new System.EventHandler(this.Page_Init);
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			Response.Expires = -1;
			ValidateCurrentUserIsAdministrator();
		
			// Filled on every request, postbacks included, because onRowBound recreates the role
			// drop-downs each time and needs this list.
			foreach(Role role in SecurityMgr.Instance.Roles)
			{
				m_RoleList.Add(role.Name);
			}

			// This call runs before postback event handlers; handlers that change users call it
			// again so the rows reflect the change.
			BuildUserTable();

			// The add-user list is bound only on first load; on postbacks it keeps its items and
			// selection from view state.
			if (!IsPostBack)
			{
				// Define the DataGrid
				newUserRole.DataSource = m_RoleList;
				newUserRole.DataBind();
			}

			ErrorText.Visible=false;
		}

		protected void BuildUserTable()
		{

			DataTable dt = new DataTable();

			//Add a Title Column
			dt.Columns.Add(new DataColumn("Name", typeof(string)));
			dt.Columns.Add(new DataColumn("Email", typeof(string)));
			dt.Columns.Add(new DataColumn("Can Upload", typeof(string)));
			dt.Columns.Add(new DataColumn("Role", typeof(string)));

            // Reset here because the method can run more than once per request, for example in
            // Page_Load and again after a change.
            m_num_admins = 0;

			DataRow r;
			foreach(User user in SecurityMgr.Instance.Users)
			{
				r = dt.NewRow();

				r[0] = user.Name;
				r[1] = user.Email;
				ExtraUserData extra = null;
				// The cast sits in a try block so that ExtraData of another type counts as having
				// no upload right instead of failing the page.
				try
				{
					extra = (ExtraUserData)user.ExtraData;
				}
				catch{}

				if ( extra != null && extra.CanUpload )
				{
					r[2] = "Yes";
				}
				else
				{
					r[2] = "No";
				}
				r[3] = user.UserRole.Name;

				dt.Rows.Add(r);
                // Counted per user: with one administrator and one plain user, m_num_admins ends
                // at 1, and onRowBound then locks the administrator's row.
                if ( user.IsAdministrator() )
                {
                    m_num_admins ++;
                }
			}

			// Define the DataGrid
			UsersGrid.DataSource = new DataView(dt);
			UsersGrid.DataBind();
		}

		public void ItemCommand(Object sender, DataGridCommandEventArgs  e)
		{
			if(e.CommandName =="DeleteUser")
			{
				DeleteUser(e.Item.Cells[0].Text);
			}
		}

		protected void DeleteUser(string i_user)
		{
			try
			{
                SecurityMgr.Instance.RemoveUser(i_user);
				SecurityMgr.Instance.Serialize();
				ApplicationLog.WriteTrace("User deleted: " + i_user);
			}
			catch(ArgumentException ex)
			{
				DisplayError(ex);
				ApplicationLog.WriteError("Error occured while deleting a user " + i_user + " -> " + ex.Message);
			}

			BuildUserTable();
		}


		protected void DisplayError(Exception ex)
		{
			ErrorText.Text="Error executing request. " + ex.Message;
			ErrorText.Visible = true;
		}

		protected void AddUser(Object sender, CommandEventArgs e)
		{
			// Compared before the store is touched; on a mismatch the method returns early and
			// keeps the grid that Page_Load already bound.
			if (newUserPassword.Value != repeatPassword.Value)
			{
				ErrorText.Text="Password and Repeat Pasword fields don't match. Please enter the same password in both fields.";
				ErrorText.Visible = true;
				return;
			}
			try
			{
                // The role is taken from the selected item's text, which is a name from
                // m_RoleList; a new ExtraUserData carries the upload checkbox state.
                SecurityMgr.Instance.AddUser(newUserName.Text,newUserPassword.Value,newUseremail.Text,newUserRole.SelectedItem.Text,new ExtraUserData(newCanUpload.Checked));
				SecurityMgr.Instance.Serialize();
				ApplicationLog.WriteTrace("User added: " + newUserName.Text);
			}
			catch(ArgumentException ex)
			{
				DisplayError(ex);
				ApplicationLog.WriteError("Error occured while adding a user: " + newUserName.Text + " -> " + ex.Message);
			}
			BuildUserTable();
		}


        protected void onRowBound(Object sender, DataGridItemEventArgs  e)
        {
            // Header and footer rows are skipped; only data rows carry a user name in cell 0.
            if ( (e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem) )
            {
                // get current role
                TableCell c = e.Item.Cells[3];
                string userName = e.Item.Cells[0].Text;
                // The user is looked up again by the displayed name, and the result decides which
                // controls this row gets.
                User user = SecurityMgr.Instance.GetUserByName (userName);
				if (user == null)
				{
					e.Item.Cells[0].Text = e.Item.Cells[0].Text + " (user has been deleted)";
					ApplicationLog.WriteError("Unable to find user by name. User: " + userName);
				}

                // if last admin - make role static text
                if ( (m_num_admins == 1) && user != null && user.IsAdministrator() || CurrentUser.Equals(user) )
                {
                    Control ctrl = e.Item.Cells[3].FindControl("delete");
                    if (ctrl != null)
                    {
                        ctrl.Visible = false;
                    }
                }
                else
                {
                    // Any other row gets a new drop-down in place of its role text, built on every
                    // bind so its change event can fire on postback. The User attribute carries
                    // the name through to OnUserRoleChanged.
                    DropDownList userRoleList = new DropDownList();
                    userRoleList.CssClass = "searchInput";
                    userRoleList.DataSource = m_RoleList;
                    userRoleList.Attributes["User"]=userName;
                    userRoleList.AutoPostBack = true;
                    userRoleList.SelectedIndexChanged += new EventHandler(OnUserRoleChanged);
                    userRoleList.DataBind();

                    //set selected item
                    userRoleList.SelectedIndex = m_RoleList.IndexOf(c.Text);

                    //clear contained and add control
                    c.Controls.Clear();
                    c.Controls.Add(userRoleList);
                }

                // if no email - don't show envelope
                if (e.Item.Cells[1].Text == "&nbsp;")
                {
                    Control ctrl = e.Item.Cells[3].FindControl("sendEmail");
                    if (ctrl != null)
                    {
                        ctrl.Visible = false;
                    }
                }
            }
        }

		public void OnUserRoleChanged(Object sender, EventArgs e)
		{
			try
			{
				DropDownList userRole = (DropDownList)sender;
				// The user name comes from the attribute set in onRowBound, not from the grid row.
				string user_name = userRole.Attributes["User"];
				string new_role_name = userRole.SelectedItem.Text;

                SecurityMgr.Instance.SetUserRole(user_name, new_role_name);

				SecurityMgr.Instance.Serialize();

				ApplicationLog.WriteTrace("User role changed. User:" + user_name + " -> " + new_role_name);
			}
			catch(ArgumentException ex)
			{
				DisplayError(ex);
				ApplicationLog.WriteError("Error occured while changing user role: " + ex.Message);
			}
            // Rebuilt on success and on failure, so the drop-downs and the admin count reflect the
            // store after the change.
            BuildUserTable();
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
