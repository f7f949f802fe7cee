/*
 * Base page that gives subclasses the logged-on user from session state, checks that guard pages
 * meant for a user or an administrator, and logs unhandled page errors.
 */
using System;
using System.Web;
using System.Web.UI;

using BrinoLia.Security;
using BrinoLia.Support.Diagnostics;

namespace FlashBack.Web
{
	/// <summary>
	/// Summary description for PageBase.
	/// </summary>
	public class PageBase : Page
	{
		const string UNHANDLED_EXCEPTION = "Unhandled Exception:";

		public PageBase()
		{
		}

		protected void ValidateCurrentUser()
		{
			if (CurrentUser == null)
				throw new System.Security.SecurityException("Attempt to access a protected page without a valid user");
		}
		protected void ValidateCurrentUserIsAdministrator()
		{
			// Checked first so IsAdministrator is never called on a null user.
			ValidateCurrentUser();
			if (!CurrentUser.IsAdministrator())
				throw new System.Security.SecurityException("The current user is not an Administrator");
		}

		protected User CurrentUser
		{
			get
			{
				// Null when the session holds no user under this key; ValidateCurrentUser turns
				// that into a SecurityException.
				User user = (User) Session["KEY_CACHE_CURRENT_USER"];

				return user;
			}
		}

		protected override void OnError(EventArgs e)
		{
			ApplicationLog.WriteError(ApplicationLog.FormatException(Server.GetLastError(), UNHANDLED_EXCEPTION)); 
			base.OnError(e);
		}
	}
}
