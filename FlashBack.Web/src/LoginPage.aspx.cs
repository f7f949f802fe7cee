using System;
using System.Configuration;
using System.Collections.Specialized;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Security;
using BrinoLia.Support.Diagnostics;

namespace FlashBack.Web
{
	/// <summary>
	/// Summary description for LoginPage.
	/// </summary>
	public class LoginPage : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label InvalidLogin;
		protected HtmlInputText UserName;
		protected HtmlInputText Password;
		protected CheckBox Remember;
		protected LinkButton ForgotPassword;
		protected System.Web.UI.WebControls.Button DoLogin;

		public LoginPage()
		{
			// Init is wired in the constructor so InitializeComponent runs before Load.
			this.Init += new System.EventHandler(Page_Init);
		}
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// we don't want this page to be cached
			Response.Expires = -1;

			// Check if user is logging out.
			if ( Request.QueryString["Logout"] != null )
			{
				FormsAuthentication.SignOut();
				return;
			}

			// Check for auto-login via flashBack/defaultUser config section
			NameValueCollection AutoLoginCredentials = (NameValueCollection)ConfigurationSettings.GetConfig( @"flashBack/defaultUser" );
			// When flashBack/defaultUser supplies both UserName and UserPassword, every non-logout
			// load of this page signs that user in with a non-persistent cookie.
			if ( AutoLoginCredentials != null )
			{
				string userName = AutoLoginCredentials["UserName"];
				string userPassword = AutoLoginCredentials["UserPassword"];

				if ( userName != null && userPassword != null )
					Login( userName, userPassword, false );
			}

		}

		private void Page_Init(object sender, System.EventArgs e)
		{
			InitializeComponent();
		}

		/// <summary>
		/// This method determine the credentials entered. If they match, the credentials the
		/// user object is stored in an HTTP cookie and the client is redirectd to &lt;Login
		/// Page URL&gt;?ReturnUrl=&lt;Page originally requested&gt;. Having the
		/// CookieAuthenticationModule on alone would then automatically redirect the request
		/// back to the original page upon reading the authentication cookie.
		/// </summary>
		/// <param name="sender">The <see cref="Button"/> that caused this event.</param>
		/// <param name="e">A <see cref="CommandEventArgs"/> that contains event data.</param>
		public void Login(object sender, CommandEventArgs e )
		{
			// Reads the posted fields by name, so the input names must stay "UserName" and
			// "Password".
			string userName = Request.Form["UserName"];
			string userPassword = Request.Form["Password"];
			
			Login( userName, userPassword, Remember.Checked );
		}

		/// <summary>
		/// Validates the user's username and password and grant them access if the credentials
		/// supplied are valid.
		/// </summary>
		/// <param name="i_user">The user's username.</param>
		/// <param name="i_pw">The user's password.</param>
		/// <param name="i_remember">True to remember user, false otherwise.</param>
		private void Login( string i_user, string i_pw, bool i_remember )
		{
			// A null result means the name and password did not match.
			BrinoLia.Security.User ufb = BrinoLia.Security.SecurityMgr.Instance.ValidateUser( i_user, i_pw );

			if( ufb != null )
			{
				// Cache User object for current session.
				Session[ "KEY_CACHE_CURRENT_USER" ] = ufb;

				// Tell ASP.NET to create a FORM authentication cookie for this user.
				// ReturnUrl is retrieved from querystring by framework.
				FormsAuthentication.RedirectFromLoginPage( i_user, i_remember );
			}
			else
			{
				// Invalid username/password combo entered.
				InvalidLogin.Visible = true;

				// Log.
				ApplicationLog.WriteInfo( "Invalid login: " + i_user );
			}
		}

		#region Web Form Designer generated code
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
