/*
 * Shows the most recent application-wide error to the user and logs it. Page_Load reads the
 * exception stored under Application["LastError"] and walks down to its innermost inner exception.
 * ShowErrorDetails then writes the HTML-encoded message into ErrorDescription, and only after that
 * is the exception logged.
 */
namespace FlashBack.Web
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using BrinoLia.ApplicationTools.Common;

	/// <summary>
	/// Summary description for ApplicationError.
	/// </summary>
	public class ApplicationError : PageBase
	{
		protected System.Web.UI.WebControls.Label ErrorDescription;
		/// <summary>
		/// Stays null when the stored value is not an Exception, in which case ShowErrorDetails
		/// leaves the label untouched.
		/// </summary>
		protected Exception		LastException = null;

		public ApplicationError()
		{
			// Page_Init calls InitializeComponent, and that is what hooks Page_Load to the Load
			// event.
			Page.Init += new System.EventHandler(Page_Init);
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// retrieve the error description
			// Get Last Error from the Server
			object lastError = Application["LastError"];
			// The is check also covers a missing entry, since null is never an Exception.
			if (lastError is Exception)
			{
				LastException = (Exception)lastError;
				// get the inner most exception
				while (LastException.InnerException != null)
					LastException = LastException.InnerException;
			}
			
			// Output the error string
			ShowErrorDetails();

			// Log exception to db
			CommonHelper.LogException(LastException);
		}

		private void ShowErrorDetails()
		{
			if (LastException is System.UnauthorizedAccessException)
			{
				string msg = "Security exception occurred! <br>";
				msg += HttpUtility.HtmlEncode(LastException.Message) + "<br>";
				// The account name comes from the Windows identity the request runs under, so the
				// hint names the account whose file rights matter.
				msg += "Make sure that the user " + System.Security.Principal.WindowsIdentity.GetCurrent().Name + " has READ and WRITE/CREATE rights to the path above.";
				ErrorDescription.Text = msg;
			}
			else if (LastException != null)
			{
				ErrorDescription.Text = HttpUtility.HtmlEncode(LastException.Message);
			}
		}
		#region Web Form Designer generated code
		private void Page_Init(object sender, EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}

}
