/*
 * Handles a forgotten-password form. SendMyPassword reads the typed email and shows the
 * InvalidEmail label when the field is empty or matches no user; otherwise it builds a templated
 * mail to that user, queues the sending on a thread-pool worker, traces the request and redirects
 * to Default.aspx. The constructor hooks Page_Init, which wires Page_Load; Page_Load only turns
 * off caching.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


using BrinoLia.Support;
using BrinoLia.Support.Diagnostics;
using BrinoLia.Security;
using BrinoLia.ApplicationTools;
using System.Threading;
using BrinoLia.ApplicationTools.Mail;

namespace FlashBack.Web
{
	public class SendPassword : System.Web.UI.Page {
		protected System.Web.UI.WebControls.Label	InvalidEmail;
		protected System.Web.UI.WebControls.TextBox userEmail;
		protected System.Web.UI.WebControls.Button	SendPw;

		public SendPassword() {
			Page.Init += new System.EventHandler(Page_Init);
		}

		private void Page_Load(object sender, System.EventArgs e) {
			// Disable caching for this page
			Response.Expires = -1;
		}

		private void Page_Init(object sender, System.EventArgs e) {
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
		}

		public void SendMyPassword(object sender, CommandEventArgs e)  {
			// get the email fron the textbox
			if ( userEmail.Text == "") {
				InvalidEmail.Visible = true;
				return;
			}

			User userToSend = SecurityMgr.Instance.GetUserByEmail(userEmail.Text);
			if ( userToSend == null)  {
				InvalidEmail.Visible = true;
				return;
			}

			// send the email
			MailHelper mailHelper = new MailHelper("mailTemplateSendPasswd", this.Context);
			mailHelper.TemplateSubject = "Forgotten password request";
			mailHelper.AddRecipient(userToSend);

			WaitCallback mailCallback = new WaitCallback(mailHelper.SendMail);
			// SendMail runs on a pool thread with null state, and this request does not wait for
			// it, so the redirect happens whether or not the mail is sent.
			ThreadPool.QueueUserWorkItem(mailCallback);
		
			ApplicationLog.WriteTrace("Forgotten password request for " + userToSend.Name);
		
			Response.Redirect("Default.aspx");
		}

		#region Web Form Designer generated code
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
