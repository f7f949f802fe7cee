using System;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using BrinoLia.Security;
using BrinoLia.Support;
using BrinoLia.Security.FileSecurity;
using BrinoLia.Support.Diagnostics;

namespace FlashBack.Web
{
	/// <summary>
	/// Summary description for Global.
	/// </summary>
	public class Global : System.Web.HttpApplication
	{
        private string ConfigDir
        {
            get { 
                return Context.Request.PhysicalApplicationPath + @"config"; 
            }
        }

		protected void Application_Start(Object sender, EventArgs e)
		{
			// Configuration and the log must be set up first, because the trace and the
			// init-exception check below depend on them.
			ApplicationConfiguration.OnApplicationStart(Context.Server.MapPath(Context.Request.ApplicationPath));

			ApplicationLog.WriteTrace( "Application Start" );

			// if none of this works then stop the application from being loaded further
            if (ApplicationLog.InitException != null)
                throw ApplicationLog.InitException;

			// Get path to user account repository.
			SecurityMgr.Instance.SerializationPath = ConfigDir + @"\Credentials.xml";

			// If the user repository cannot be loaded, a new one is built with an Administrator
			// role holding Read access on "/" and an admin account.
			try
			{
				
				SecurityMgr.Instance.Deserialize();
				ApplicationLog.WriteTrace( "User account repository loaded from: " + SecurityMgr.Instance.SerializationPath );
			} 
			catch(Exception ex)
			{
				ApplicationLog.WriteError( "Unable to load the user account repository. Reason: " + ex.Message );
				
				// Add an Administrator user account if we couldn't deserialize (new all users deleted).
				ApplicationLog.WriteTrace( "Attempting to create new user account repository..." );

				// Create Administrator and grant him full access.
				Role r = SecurityMgr.Instance.AddRole( "Administrator", "System Administrator" );
				FilePathResource res = new FilePathResource( "/" );
				r.AddAllowRight( new Right( res, Right.AccessLevel.Read ) );

				// Add admin account.
				SecurityMgr.Instance.AddUser( "admin" , "password", "", "Administrator", new ExtraUserData( true ) );

				// try to save it away.
				try
				{
					SecurityMgr.Instance.Serialize();
				}
				catch(UnauthorizedAccessException uae)
				{
					// Access denied while saving stops application start. Any other save failure
					// is logged and startup continues with the accounts held in memory only.
					throw uae;
				} 
				catch(Exception ex2)
				{
					ApplicationLog.WriteError( "Unable to create new user account repository. Reason: " + ex2.Message );
					return;
				}

				ApplicationLog.WriteTrace( "User account repository created. Created Administrator account - un:admin." );
				
			}

		}
 
		protected void Session_Start(Object sender, EventArgs e)
		{
			// If a user is already logged in (via Active Directory), retrieve their associated object
			// from our own repository - if there is no record of them in our repository, they are sent
			// back to the login page and prevented from viewing any pages in this application.
			if ( Context.User.Identity.Name != "" )
			{
				BrinoLia.Security.User u = BrinoLia.Security.SecurityMgr.Instance.GetUserByName( Context.User.Identity.Name ) ;

				if ( u != null)
				{
					Session[ "KEY_CACHE_CURRENT_USER" ] = u;
				}
				else
				{	
					Server.Transfer("LoginPage.aspx");
				}
			}

		}

		protected void Application_BeginRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_EndRequest(Object sender, EventArgs e)
		{

		}

		protected void Session_End(Object sender, EventArgs e)
		{
			ApplicationLog.WriteTrace( "Application End" );
		}

		protected void Application_End(Object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Captures all unhandled application-level exceptions. Here we save the last
		/// unhandled ecxeption in the application status and we choose to transfer
		/// control to error page.
		/// </summary>
		protected void Application_Error(Object sender, EventArgs e)
		{
			// Stored in application state so the error page can read it after the transfer.
			Application["LastError"] = Server.GetLastError();
			Server.Transfer(@"ApplicationError.aspx");
		}
	}
}
