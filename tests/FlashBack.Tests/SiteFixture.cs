/*
 * Builds a throwaway copy of the site in a temp folder, starts it with the repository's start
 * script, and sets up a role and users through the real admin pages. The constructor copies files,
 * seeds pictures, starts the server process, then calls Prepare, which waits for the site and
 * drives the admin forms with a Browser. Browser keeps cookies and the last page, status and URL,
 * so each Post or Find works on what the previous request returned. Tests take browsers from
 * NewBrowser or Login and read sent mail with Mails; Dispose stops the server and deletes the
 * copy.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace FlashBack.Tests
{
	/// <summary>
	/// Starts a copy of the built site with the README's start command, on free ports, with albums
	/// in its three trees. An administrator then adds role Friends with a right on album Trip only,
	/// and its users bob and carol, through the admin pages.
	/// </summary>
	public class SiteFixture : IDisposable
	{
		/// <summary>
		/// Folder of the running copy, named with a fresh GUID so fixtures do not share files.
		/// </summary>
		public readonly string Site;
		private Process m_Server;
		private int m_Port;

		public SiteFixture()
		{
			// Walks up from the test output folder to the first folder holding start-site.sh; if
			// none does, GetDirectoryName ends at null and Path.Combine throws.
			string root = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(root, "start-site.sh")))
				root = Path.GetDirectoryName(root);
			Site = Path.Combine(Path.GetTempPath(), "flashback-" + Guid.NewGuid().ToString("N"));
			// The copy leaves out credentials, build output, the picture trees and App_Data, so
			// the site starts without data from earlier runs.
			Copy(Path.Combine(root, "FlashBack.Web"), Site);
			foreach (string tree in new string[] { "Originals", "Thumbnails", "Slides" })
			{
				// Every file, the .avi included, is a copy of a sample picture, and the same
				// albums go into all three trees.
				Picture(tree, "Trip/a.jpg", "sample.jpg");
				Picture(tree, "Trip/b.jpg", "plain.jpg");
				Picture(tree, "Secret/s.jpg", "plain.jpg");
				Picture(tree, "2004/Beach Day/beach1.jpg", "plain.jpg");
				Picture(tree, "Movies/clip.avi", "plain.jpg");
				Directory.SetLastWriteTime(Path.Combine(Site, tree, "Secret"), new DateTime(2000, 1, 1));
			}
			m_Port = FreePort();
			Directory.CreateDirectory(Path.Combine(Site, "App_Data"));
			// exec lets the script take over the shell's process, so m_Server.Id is the script's
			// id and the kill in Dispose reaches it; all output goes to site.log, which Prepare
			// shows if the site never answers.
			ProcessStartInfo start = new ProcessStartInfo("bash", "-c \"exec '" + root + "/start-site.sh' > '" + Site + "/App_Data/site.log' 2>&1\"");
			start.UseShellExecute = false;
			start.EnvironmentVariables["SITE_DIR"] = Site;
			start.EnvironmentVariables["PORT"] = m_Port.ToString();
			start.EnvironmentVariables["FCGI_PORT"] = FreePort().ToString();
			m_Server = Process.Start(start);
			// If setup fails, the server is stopped and the folder deleted before the error goes
			// on, since no caller gets an object to dispose when a constructor throws.
			try
			{
				Prepare();
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		private void Prepare()
		{
			Browser admin = NewBrowser();
			// Status starts at 0, so this always polls: once a second, up to 180 times, until the
			// login page answers 200; a refused connection keeps Status at 0.
			admin.GetUntil("LoginPage.aspx", () => admin.Status == 200, 180);
			Assert.True(admin.Status == 200, "The site did not start: " + File.ReadAllText(Path.Combine(Site, "App_Data/site.log")));
			admin = Login("admin", "password");
			admin.Post("ManageRoles.aspx", "newRoleName=Friends", "newRoleDescription=Friends of the family", "newRole=Add role");
			// Reads the postback target of the access link in the Friends row; the next Find reads
			// the Trip checkbox id from the page this post returns.
			admin.Post("ManageRoles.aspx", "__EVENTTARGET=" + admin.Find(@"Friends</td>.*?__doPostBack\(&#39;(RolesGrid\$ctl\d+\$access)"));
			string trip = admin.Find("Path=\"/Originals/Trip\"><input id=\"(acb_\\d+)\"");
			// Sends the checkbox both as event target and as checked; Post reloads
			// ManageAccess.aspx first to collect its hidden fields.
			admin.Post("ManageAccess.aspx", "__EVENTTARGET=" + trip, trip + "=on");
			foreach (string user in new string[] { "bob", "carol" })
			{
				admin.Post("ManageUsers.aspx", "newUserName=" + user, "newUseremail=" + user + "@example.com",
					"newUserPassword=pw", "repeatPassword=pw", "newUserRole=Friends", "newRole=Add user");
			}
		}

		public Browser NewBrowser()
		{
			return new Browser("http://127.0.0.1:" + m_Port + "/");
		}

		public Browser Login(string i_user, string i_password)
		{
			Browser browser = NewBrowser();
			// Post loads the login page for its hidden fields, then posts the credentials; this
			// browser's cookies keep the resulting session.
			browser.Post("LoginPage.aspx", "UserName=" + i_user, "Password=" + i_password, "DoLogin=Login");
			return browser;
		}

		/// <summary>
		/// The text of the mails in the pickup folder sent to the address, waiting for the mail thread.
		/// </summary>
		public string[] Mails(string i_address, int i_count)
		{
			// Polls every 100 ms, at most 100 times (about 10 s), rereading every mail file, until
			// at least i_count contain the To line; on timeout it returns what it found, possibly
			// fewer.
			string[] mails = new string[0];
			for (int i = 0; i != 100 && mails.Length < i_count; i++)
			{
				System.Threading.Thread.Sleep(100);
				mails = Array.FindAll(Array.ConvertAll(Directory.GetFiles(Path.Combine(Site, "App_Data/mail")), File.ReadAllText),
					mail => mail.Contains("To: " + i_address));
			}
			return mails;
		}

		public void Dispose()
		{
			// Waits up to 30 s for the script to exit before the folder is deleted.
			Process.Start("kill", "-TERM " + m_Server.Id).WaitForExit();
			m_Server.WaitForExit(30000);
			Directory.Delete(Site, true);
		}

		private void Picture(string i_tree, string i_path, string i_sample)
		{
			string path = Path.Combine(Site, i_tree, i_path);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", i_sample), path);
		}

		private static void Copy(string i_from, string i_to)
		{
			Directory.CreateDirectory(i_to);
			foreach (string file in Directory.GetFiles(i_from))
				if (Path.GetFileName(file) != "Credentials.xml")
					File.Copy(file, Path.Combine(i_to, Path.GetFileName(file)));
			foreach (string dir in Directory.GetDirectories(i_from))
				if (Array.IndexOf(new string[] { "obj", "Originals", "Thumbnails", "Slides", "App_Data" }, Path.GetFileName(dir)) == -1)
					Copy(dir, Path.Combine(i_to, Path.GetFileName(dir)));
		}

		private static int FreePort()
		{
			// Port 0 lets the system pick a free loopback port; the listener stops at once so the
			// site can bind it.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
	}

	/// <summary>
	/// A browser with cookies; Post opens the page, then posts its form back with the given fields.
	/// </summary>
	public class Browser
	{
		public const string IE6 = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1)";
		/// <summary>
		/// Sent with every request; tests may change it between requests.
		/// </summary>
		public string UserAgent = IE6;
		public string Page = "";
		public string Url = "";
		public int Status;
		public CookieContainer Cookies = new CookieContainer();
		private string m_Base;

		public Browser(string i_base)
		{
			m_Base = i_base;
		}

		public string Get(string i_path)
		{
			return Send(i_path, null);
		}

		/// <summary>
		/// Opens the page once a second until the condition holds or the seconds are up (the site starting or restarting).
		/// </summary>
		public void GetUntil(string i_path, Func<bool> i_done, int i_seconds)
		{
			for (int i = 0; !i_done() && i != i_seconds; i++)
			{
				System.Threading.Thread.Sleep(1000);
				Get(i_path);
			}
		}

		public string Post(string i_path, params string[] i_fields)
		{
			StringBuilder body = new StringBuilder();
			// Hidden inputs, such as ASP.NET view state, are sent back unless a given field has
			// the same name, which lets callers override them; values are HTML-decoded, then
			// URL-encoded. The pattern needs attributes in the order type, name, id, value.
			foreach (Match hidden in Regex.Matches(Get(i_path), "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
			{
				if (!Array.Exists(i_fields, field => field.StartsWith(hidden.Groups[1].Value + "=")))
					body.Append(hidden.Groups[1].Value + "=" + Uri.EscapeDataString(HttpUtility.HtmlDecode(hidden.Groups[2].Value)) + "&");
			}
			foreach (string field in i_fields)
			{
				// Splits at the first '=', so values may contain '='; a field without '=' makes
				// Substring throw. Example: "__EVENTTARGET=RolesGrid$ctl02$access" sends the value
				// with each $ escaped as %24.
				int eq = field.IndexOf('=');
				body.Append(Uri.EscapeDataString(field.Substring(0, eq)) + "=" + Uri.EscapeDataString(field.Substring(eq + 1)) + "&");
			}
			return Send(i_path, body.ToString());
		}

		/// <summary>
		/// The first group of the pattern in the page; fails when it isn't there.
		/// </summary>
		public string Find(string i_pattern)
		{
			// Singleline lets '.' cross line breaks, so a pattern can span table markup; on no
			// match the message shows the URL and whole page.
			Match match = Regex.Match(Page, i_pattern, RegexOptions.Singleline);
			Assert.True(match.Success, i_pattern + " is not in " + Url + ":\n" + Page);
			return match.Groups[1].Value;
		}

		private string Send(string i_path, string i_body)
		{
			// A null body means a plain GET.
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(m_Base + i_path);
			request.CookieContainer = Cookies;
			request.UserAgent = UserAgent;
			if (i_body != null)
			{
				request.Method = "POST";
				request.ContentType = "application/x-www-form-urlencoded";
				byte[] data = Encoding.UTF8.GetBytes(i_body);
				using (Stream stream = request.GetRequestStream())
					stream.Write(data, 0, data.Length);
			}
			HttpWebResponse response;
			try
			{
				response = (HttpWebResponse)request.GetResponse();
			}
			catch (WebException ex) when (ex.Response != null)
			{
				// Error statuses such as 404 or 500 still carry a response, which is read like any
				// page so Status shows the code.
				response = (HttpWebResponse)ex.Response;
			}
			catch (WebException)
			{
				// No response at all, as when the site is not yet listening, leaves Status 0 and
				// Page empty, which GetUntil keeps polling on.
				Status = 0;
				return Page = "";
			}
			using (response)
			using (StreamReader reader = new StreamReader(response.GetResponseStream()))
			{
				Status = (int)response.StatusCode;
				// ResponseUri is the address after any redirects HttpWebRequest followed, so Url
				// can differ from the requested path.
				Url = response.ResponseUri.ToString();
				return Page = reader.ReadToEnd();
			}
		}
	}
}
