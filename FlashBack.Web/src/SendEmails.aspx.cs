/*
 * Lets an administrator pick users from a grid and send them a templated e-mail whose subject and
 * body can be edited on the page. Page_Load rejects non-administrators and creates a MailHelper
 * from the mailTemplateNew template. On first load it fills the grid and the text boxes from that
 * template. On postbacks, Sendmail copies the edited text into the helper, adds every checked user
 * with a known name as a recipient, and queues the send on the thread pool.
 */
namespace FlashBack.Web
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Drawing;
	using System.Web;
	using System.Threading;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using BrinoLia.ApplicationTools.Mail;
	using BrinoLia.Security.FileSecurity;
	using BrinoLia.Security;

	/// <summary>
	///		Summary description for SendEmails.
	/// </summary>
	public class SendEmails : PageBase
	{
		protected System.Web.UI.WebControls.DataGrid UsersGrid;
		protected System.Web.UI.WebControls.Label ErrorText;
		protected System.Web.UI.WebControls.Button send;
		protected System.Web.UI.WebControls.TextBox subject;
		protected System.Web.UI.WebControls.TextBox body;
		/// <summary>
		/// Recreated on every request in Page_Load, so recipients and template text never carry
		/// over between requests.
		/// </summary>
		private MailHelper m_helper;

		ArrayList m_RoleList = new ArrayList();

		public SendEmails()
		{
			this.Page.Init += new System.EventHandler(this.Page_Init);
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			Response.Expires = -1;
			// Non-administrators are stopped by a SecurityException before any user data is read.
			if (!CurrentUser.IsAdministrator())
			{
				throw new System.Security.SecurityException("You are not authorized to view this page");
			}
		
			// The template subject is replaced by fixed text that keeps the [ORIGINATOR_NAME]
			// placeholder for MailHelper to fill.
			m_helper = new MailHelper("mailTemplateNew",Context);
			m_helper.TemplateSubject = "What's new in [ORIGINATOR_NAME]'s web site";

			// The grid and text boxes are filled only on first load; on postbacks they keep the
			// edits and checkbox states from view state, which Sendmail reads.
			if (!IsPostBack)
			{
				foreach(Role role in SecurityMgr.Instance.Roles)
				{
					if ( role != null )
						m_RoleList.Add(role.Name);
				}

				BuildUserTable();
				body.Text = m_helper.TemplateBody;
				subject.Text = m_helper.TemplateSubject;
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
		

			DataRow r;
			foreach(User user in SecurityMgr.Instance.Users)
			{
				if ( user != null)
				{
					r = dt.NewRow();

					r[0] = user.Name;
					r[1] = user.Email;
					ExtraUserData extra = null;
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
				}
			}

			// Define the DataGrid
			UsersGrid.DataSource = new DataView(dt);
			UsersGrid.DataBind();
		}


		protected void DisplayError(Exception ex)
		{
			ErrorText.Text="Error executing request. " + ex.Message;
			ErrorText.Visible = true;
		}

		protected void Sendmail(Object sender, CommandEventArgs e)
		{
			
			// Applies the edited subject and body to this request's helper before any recipient is
			// added.
			m_helper.TemplateBody =body.Text;
			m_helper.TemplateSubject = subject.Text;
			int count = 0;

			// Cell 0 holds the select checkbox and cell 1 the user name, so the checkbox column
			// sits before the bound Name column.
			foreach ( TableRow row in UsersGrid.Items )
			{
				CheckBox chl = (CheckBox)row.Cells[0].FindControl("select");
				if ( chl.Checked )
				{
					// get user
					string name = row.Cells[1].Text;
					User user = SecurityMgr.Instance.GetUserByName (name);
					if ( user != null )
					{
						m_helper.AddRecipient(user);
						// The checkbox is cleared once the user is added, so pressing send again
						// does not reach the same users.
						chl.Checked = false;
						count ++;
					}
				}
			}
			if ( count > 0 )
			{
				// Sending runs on a thread-pool thread, so the page reports at once; the count is
				// the number of recipients queued.
				WaitCallback emailSender = new WaitCallback(m_helper.SendMail);
				ThreadPool.QueueUserWorkItem(emailSender);
				ErrorText.ForeColor = Color.Green;
				ErrorText.Text = count.ToString() + " emails were sent!";
				ErrorText.Visible = true;
			}
		}

		protected void onRowBound(Object sender, DataGridItemEventArgs e)
		{
			if ( (e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem) )
			{
				// if no email - don't show envelope
				if (e.Item.Cells[2].Text == "&nbsp;")
				{
					Control ctrl = e.Item.Cells[0].FindControl("select");
					if (ctrl != null)
					{
						ctrl.Visible = false;
					}
				}
			}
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
