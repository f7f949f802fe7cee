/*
 * Runs end-to-end checks against one running FlashBack site, which every test reaches through the
 * shared SiteFixture. Each test gets a Browser from Login or NewBrowser, requests pages, posts
 * form fields, and asserts on the returned markup, the final URL and the cookies. Some tests also
 * read or write files under the site folder: the credential store, the trace log, web.config and
 * an IIS-style log. Because xUnit hands the same fixture instance to every test in the class,
 * accounts, roles and files changed by one test remain visible to the others.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace FlashBack.Tests
{
	public class SiteTests : IClassFixture<SiteFixture>
	{
		/// <summary>
		/// Shared site fixture; it supplies the site folder path, login and browser factories, and
		/// the mail lookup.
		/// </summary>
		private SiteFixture m_Site;

		/// <summary>
		/// xUnit passes in the one fixture instance it created for this class.
		/// </summary>
		public SiteTests(SiteFixture i_site)
		{
			m_Site = i_site;
		}

		[Fact]
		public void FirstStartCreatesTheAdministratorAndSavesTheRepository()
		{
			// The first start is expected to have written the administrator account into the
			// credential file under config.
			string repository = File.ReadAllText(Path.Combine(m_Site.Site, "config/Credentials.xml"));
			Assert.Contains("Administrator", repository);
			Assert.Contains("admin", repository);
			Assert.Contains("PicNavigator.aspx", m_Site.Login("admin", "password").Page);
			string[] trace = File.ReadAllLines(Path.Combine(m_Site.Site, "App_Data/trace.log"));
			// The trace line that records the administrator's creation must not contain the
			// password.
			Assert.DoesNotContain("password", Array.Find(trace, line => line.Contains("Created Administrator account")));
		}

		[Fact]
		public void LoginAcceptsGoodCredentialsOnlyAndLogoutSignsOut()
		{
			Browser browser = m_Site.Login("bob", "wrong");
			Assert.Contains("Invalid user name or password", browser.Page);
			browser = m_Site.Login("bob", "pw");
			Assert.EndsWith("/Default.aspx", browser.Url);
			// Logout=1 is expected to end the session, so the protected Welcome page below
			// redirects to the login page with a ReturnUrl.
			browser.Get("LoginPage.aspx?Logout=1");
			browser.Get("Welcome.aspx");
			Assert.Contains("LoginPage.aspx?ReturnUrl=", browser.Url);
		}

		[Fact]
		public void DefaultUserSectionLogsEveryVisitorInAndOpensItsAlbum()
		{
			string config = Path.Combine(m_Site.Site, "web.config");
			string original = File.ReadAllText(config);
			try
			{
				// Inserts a defaultUser block just before the closing flashBack tag, giving a user
				// name, password and default album. The finally block restores the original text,
				// so later tests see the unchanged config.
				File.WriteAllText(config, original.Replace("</flashBack>", "<defaultUser><add key=\"UserName\" value=\"bob\" />"
					+ "<add key=\"UserPassword\" value=\"pw\" /><add key=\"DefaultAlbum\" value=\"/Trip\" /></defaultUser></flashBack>"));
				Browser visitor = m_Site.NewBrowser();
				// ASP.NET restarts the application when web.config changes, so GetUntil keeps
				// requesting, with a limit of 30, until the redirect reaches Default.aspx.
				visitor.GetUntil("Default.aspx", () => visitor.Url.EndsWith("/Default.aspx"), 30);
				Assert.Contains("PicNavigator.aspx", visitor.Page);
				visitor.Get("Welcome.aspx");
				Assert.EndsWith("/ThumbNails.aspx?path=/Trip", visitor.Url);
			}
			finally
			{
				File.WriteAllText(config, original);
			}
			Browser stranger = m_Site.NewBrowser();
			// After the restore, a new browser must again end up on the login page; this also
			// waits for the site to restart.
			stranger.GetUntil("Default.aspx", () => stranger.Url.Contains("LoginPage.aspx"), 30);
			Assert.Contains("LoginPage.aspx?ReturnUrl=", stranger.Url);
		}

		[Fact]
		public void ForgottenPasswordIsMailedToAKnownAddressOnly()
		{
			Browser browser = m_Site.NewBrowser();
			// An empty address and an unknown address must both give the same message, and no mail
			// may be sent for the unknown one.
			browser.Post("SendPassword.aspx", "userEmail=", "SendPw=Send");
			Assert.Contains("There is no user with this e-mail address", browser.Page);
			browser.Post("SendPassword.aspx", "userEmail=nobody@example.com", "SendPw=Send");
			Assert.Contains("There is no user with this e-mail address", browser.Page);
			Assert.Empty(m_Site.Mails("nobody@example.com", 0));
			browser.Post("SendPassword.aspx", "userEmail=carol@example.com", "SendPw=Send");
			// A successful send is expected to land on the login page with an encoded ReturnUrl
			// that points back to Default.aspx.
			Assert.Contains("ReturnUrl=%2fDefault.aspx", browser.Url);
			string[] mails = m_Site.Mails("carol@example.com", 1);
			Assert.Single(mails);
			Assert.Contains("Password: pw", mails[0]);
		}

		[Fact]
		public void HomeFramesetPicksTheNavigatorByBrowser()
		{
			Browser browser = m_Site.Login("bob", "pw");
			Assert.Contains("<FRAME id='Tree' SRC='PicNavigator.aspx'>", browser.Page);
			Assert.Contains("src=\"Welcome.aspx\"", browser.Page);
			// The frameset depends on the User-Agent header. The default agent gets PicNavigator,
			// a Gecko/Netscape agent gets PicDirTree, and any other agent gets the
			// unsupported-browser message.
			browser.UserAgent = "Mozilla/5.0 (Windows; U; Windows NT 5.1; en-US; rv:0.9.4) Gecko/20011128 Netscape6/6.2.1";
			Assert.Contains("PicDirTree.aspx?ShowHeader=yes", browser.Get("Default.aspx"));
			browser.UserAgent = "curl/7.88";
			Assert.Contains("Currently only Internet Explorer browser is supported!", browser.Get("Default.aspx"));
		}

		[Fact]
		public void NavigatorShowsAdministrationAndUploadToThoseAllowed()
		{
			string admin = m_Site.Login("admin", "password").Get("PicNavigator.aspx");
			Assert.Contains("WhatIsNew.aspx", admin);
			Assert.Contains("ManageUsers.aspx", admin);
			Assert.Contains("UploadPictures.aspx", admin);
			string bob = m_Site.Login("bob", "pw").Get("PicNavigator.aspx");
			Assert.Contains("Search.aspx", bob);
			// A non-admin user gets the search link but neither the Administration section nor the
			// upload link.
			Assert.DoesNotContain("Administration", bob);
			Assert.DoesNotContain("UploadPictures.aspx", bob);
		}

		[Fact]
		public void WelcomeCountsPicturesAndAlbums()
		{
			string page = m_Site.Login("bob", "pw").Get("Welcome.aspx");
			// Both counts come from the pictures and albums the fixture placed in the site.
			Assert.Contains("5 Pictures in 5 albums", page);
			Assert.Contains("Version 1.0.0.0", page);
		}

		[Fact]
		public void AlbumTreeShowsOnlyReadableAlbumsWithTheirCounts()
		{
			// The album tree lists only the albums the user's role may read, each with its picture
			// or movie count.
			string bob = m_Site.Login("bob", "pw").Get("WhatIsNew.aspx");
			Assert.Contains("Trip (2 Pictures)", bob);
			Assert.DoesNotContain("Secret", bob);
			Assert.DoesNotContain("Beach Day", bob);

			Browser admin = m_Site.Login("admin", "password");
			admin.Get("WhatIsNew.aspx");
			Assert.Contains("Secret (1 Pictures)", admin.Page);
			Assert.Contains("Movies (1 Movies)", admin.Page);
			Assert.Contains("Beach Day (1 Pictures)", admin.Page);
			Assert.Contains("images/new.gif", admin.Page);
			// Posting TimeSelector=7 narrows the tree, so the Trip album stays and the Secret
			// album drops out.
			admin.Post("WhatIsNew.aspx", "TimeSelector=7");
			Assert.Contains("Trip (2 Pictures)", admin.Page);
			Assert.DoesNotContain("Secret", admin.Page);
			// Find takes a pattern with one capture group, and its result is used below as a form
			// field name. Here it is the name of the first collapse image button.
			string node = admin.Find("name=\"(cenode_\\d+)\" id=\"cenode_\\d+\" title=\"Click to Collapse\"");
			// An image button is submitted as name.x and name.y coordinates. Posting them
			// collapses that node, which hides the Beach Day sub-album and turns its control into
			// Expand.
			admin.Post("WhatIsNew.aspx", node + ".x=1", node + ".y=1", "TimeSelector=0");
			Assert.DoesNotContain("Beach Day", admin.Page);
			Assert.Contains("Click to Expand", admin.Page);
		}

		[Fact]
		public void ThumbnailsShowTheAlbumToThoseWhoMayReadIt()
		{
			Browser bob = m_Site.Login("bob", "pw");
			bob.Get("ThumbNails.aspx?path=%2FTrip");
			Assert.Contains("src=\"/Thumbnails/Trip/a.jpg\"", bob.Page);
			Assert.Contains("href=\"/Originals/Trip/b.jpg\"", bob.Page);
			Assert.Contains("SlideShow.aspx?path=%2fTrip", bob.Page);
			// Clicking the left image button is expected to store a thumbnail width of 3 in the tw
			// cookie, and the next page uses it as the table colspan.
			bob.Post("ThumbNails.aspx?path=%2FTrip", "left.x=1", "left.y=1");
			Assert.Equal("3", bob.Cookies.GetCookies(new Uri(bob.Url))["tw"].Value);
			Assert.Contains("<td colspan=\"3\">", bob.Get("ThumbNails.aspx?path=%2FTrip"));
			// Zero and non-numeric values in the th and tw cookies must still let the album
			// render.
			bob.Cookies.Add(new System.Net.Cookie("th", "0", "/", "127.0.0.1"));
			bob.Cookies.Add(new System.Net.Cookie("tw", "wide", "/", "127.0.0.1"));
			Assert.Contains("src=\"/Thumbnails/Trip/a.jpg\"", bob.Get("ThumbNails.aspx?path=%2FTrip"));
			// Asks for the unreadable album both directly and by a path that climbs out of Trip
			// with "..". Both must get the empty-album message and no Secret picture.
			foreach (string album in new string[] { "%2FSecret", "%2FTrip%2F..%2FSecret" })
			{
				bob.Get("ThumbNails.aspx?path=" + album);
				Assert.Contains("There are no pictures or movies in this album!", bob.Page);
				Assert.DoesNotContain("s.jpg", bob.Page);
			}
		}

		[Fact]
		public void DetailListLinksEachOriginalForDownload()
		{
			string page = m_Site.Login("admin", "password").Get("DetailList.aspx?path=%2FTrip");
			Assert.Contains("<td>a.jpg</td>", page);
			Assert.Contains("href=\"/Originals/Trip/a.jpg\" target=\"_new\">Download</a>", page);
			// The page writes the path with lowercase hex (%2f), unlike the uppercase request, so
			// the assertion has to match that encoding. Only the administrator gets the attribute
			// editor link.
			Assert.Contains("AttributeEditor.aspx?path=%2fTrip", page);
			Assert.DoesNotContain("AttributeEditor.aspx", m_Site.Login("bob", "pw").Get("DetailList.aspx?path=%2FTrip"));
		}

		[Fact]
		public void AttributeEditorShowsTitleKeywordsAndDateFromTheFile()
		{
			string page = m_Site.Login("admin", "password").Get("AttributeEditor.aspx?path=%2FTrip");
			// Title, keywords and date are read from the picture's own metadata. The date appears
			// in its raw form, with colons in the date part.
			Assert.Contains("<td>Sunset</td><td>beach</td><td>2004:05:06 07:08:10</td>", page);
			Assert.Contains(">Holidays</label>", page);
		}

		[Fact]
		public void SlideShowStepsThroughTheAlbumWithTheDateTaken()
		{
			Browser bob = m_Site.Login("bob", "pw");
			bob.Get("SlideShow.aspx?path=%2FTrip");
			Assert.Contains("src=\"/Slides/Trip/a.jpg\"", bob.Page);
			Assert.Contains("a.jpg taken on Thu, May 06, 2004 7:08 AM", bob.Page);
			Assert.Contains("Trip - 1 of 2", bob.Page);
			Assert.Contains("FilmStrip.aspx?path=/Trip", bob.Page);
			// The second picture has no date taken, so its caption has no "taken on" text.
			bob.Post("SlideShow.aspx?path=%2FTrip", "Next.x=1", "Next.y=1");
			Assert.Contains("src=\"/Slides/Trip/b.jpg\"", bob.Page);
			Assert.DoesNotContain("taken on", bob.Page);
			// Posting UseOriginals=on switches the slides to the original files and shows the
			// first picture again.
			bob.Post("SlideShow.aspx?path=%2FTrip", "__EVENTTARGET=UseOriginals", "UseOriginals=on");
			Assert.Contains("src=\"/Originals/Trip/a.jpg\"", bob.Page);
			Assert.Contains("Trip - 1 of 2", bob.Page);
			Assert.Contains("a.jpg taken on Thu, May 06, 2004 7:08 AM", bob.Page);
			// Browsers send no field for an unchecked checkbox, so this post without UseOriginals
			// turns originals off again.
			bob.Post("SlideShow.aspx?path=%2FTrip", "__EVENTTARGET=UseOriginals");
			Assert.Contains("src=\"/Slides/Trip/a.jpg\"", bob.Page);
			Assert.Contains("href='/Slides/Trip/b.jpg'", bob.Get("FilmStrip.aspx?path=/Trip"));
		}

		[Fact]
		public void MovieShowPlaysTheAlbumsMovie()
		{
			string page = m_Site.Login("admin", "password").Get("MovieShow.aspx?path=%2FMovies");
			Assert.Contains("Movies - 1 movies", page);
			Assert.Contains(">clip.avi</a>", page);
			Assert.Contains("/Originals/Movies/clip.avi'>", page);
			// The album name with an ampersand is sent as %26 and comes back HTML-encoded as
			// &amp;.
			Assert.Contains("Fish &amp; Chips - 0 movies", m_Site.Login("admin", "password").Get("MovieShow.aspx?path=%2FFish%20%26%20Chips"));
		}

		[Fact]
		public void SavedSearchFindsOnlyReadablePictures()
		{
			Browser admin = m_Site.Login("admin", "password");
			// The search page links to a saved search for beach. Only the administrator may read
			// the album that holds the match, so the non-admin user gets the no-match message.
			Assert.Contains("ThumbNails.aspx?qu=beach", admin.Get("Search.aspx"));
			admin.Get("ThumbNails.aspx?qu=beach");
			Assert.Contains("1 Pictures found", admin.Page);
			Assert.Contains("/Thumbnails/2004/Beach Day/beach1.jpg", admin.Page);
			Assert.Contains("src=\"/Slides/2004/Beach Day/beach1.jpg\"", admin.Get("SlideShow.aspx?qu=beach"));
			Assert.Contains("There are no pictures that match this search criteria!", admin.Get("ThumbNails.aspx?qu=nothing"));
			Assert.Contains("There are no pictures that match this search criteria!", m_Site.Login("bob", "pw").Get("ThumbNails.aspx?qu=beach"));
		}

		[Fact]
		public void ManageUsersAddsChecksAndDeletesUsers()
		{
			Browser admin = m_Site.Login("admin", "password");
			admin.Post("ManageUsers.aspx", "newUserName=dave", "newUseremail=dave@example.com", "newUserPassword=a", "repeatPassword=b", "newUserRole=Friends", "newRole=Add user");
			Assert.Contains("Password and Repeat Pasword fields don't match", admin.Page);
			// "Bob" differs from the existing user only in case, yet it must be rejected as a
			// duplicate.
			admin.Post("ManageUsers.aspx", "newUserName=Bob", "newUseremail=x@example.com", "newUserPassword=a", "repeatPassword=a", "newUserRole=Friends", "newRole=Add user");
			Assert.Contains("User Bob already exists", admin.Page);
			admin.Post("ManageUsers.aspx", "newUserName=dave", "newUseremail=bob@example.com", "newUserPassword=a", "repeatPassword=a", "newUserRole=Friends", "newRole=Add user");
			Assert.Contains("User with e-mail bob@example.com already exists", admin.Page);
			admin.Post("ManageUsers.aspx", "newUserName=dave", "newUseremail=dave@example.com", "newUserPassword=a", "repeatPassword=a", "newUserRole=Friends", "newRole=Add user");
			Assert.Contains("<td>dave</td><td>dave@example.com</td>", admin.Page);
			// The administrator row is not shown in the users grid.
			Assert.DoesNotContain("User=\"admin\"", admin.Page);
			// Deletes the new row by posting the event target of that row's delete link, taken
			// from its __doPostBack call.
			admin.Post("ManageUsers.aspx", "__EVENTTARGET=" + admin.Find(@"<td>dave</td>.*?__doPostBack\(&#39;(UsersGrid\$ctl\d+\$delete)"));
			Assert.DoesNotContain("<td>dave</td>", admin.Page);
		}

		[Fact]
		public void ManageRolesRejectsEmptyAndDuplicateNames()
		{
			Browser admin = m_Site.Login("admin", "password");
			admin.Post("ManageRoles.aspx", "newRoleName=", "newRole=Add role");
			Assert.Contains("You must provide a name for the new Role", admin.Page);
			admin.Post("ManageRoles.aspx", "newRoleName=Friends", "newRole=Add role");
			Assert.Contains("Role with this name already exists", admin.Page);
			Assert.Contains("<td>Friends</td><td>Friends of the family</td>", admin.Page);
		}

		[Fact]
		public void ManageAccessShowsTheRightsOfTheRole()
		{
			Browser admin = m_Site.Login("admin", "password");
			admin.Get("ManageRoles.aspx");
			// Opens the access page for the Friends role through its grid's access link.
			admin.Post("ManageRoles.aspx", "__EVENTTARGET=" + admin.Find(@"Friends</td>.*?__doPostBack\(&#39;(RolesGrid\$ctl\d+\$access)"));
			Assert.Contains("Manage Access for Friends", admin.Page);
			Assert.Matches("Path=\"/Originals/Trip\"><input id=\"acb_\\d+\" type=\"checkbox\" name=\"acb_\\d+\" checked=\"checked\"", admin.Page);
			Assert.DoesNotMatch("Path=\"/Originals/Secret\"><input [^>]*checked", admin.Page);
			// The credential file stores the granted path in lower case with a trailing slash.
			Assert.Contains("/originals/trip/", File.ReadAllText(Path.Combine(m_Site.Site, "config/Credentials.xml")));

			// A right on an album and one on its sub-album are both kept.
			admin.Post("ManageRoles.aspx", "newRoleName=Family", "newRole=Add role");
			admin.Post("ManageRoles.aspx", "__EVENTTARGET=" + admin.Find(@"Family</td>.*?__doPostBack\(&#39;(RolesGrid\$ctl\d+\$access)"));
			// Checks Beach Day first and then its parent album. Browsers post only checked boxes,
			// so the second post repeats beach=on to keep that right.
			string beach = admin.Find("Path=\"/Originals/2004/Beach Day\"><input id=\"(acb_\\d+)\"");
			admin.Post("ManageAccess.aspx", "__EVENTTARGET=" + beach, beach + "=on");
			string year = admin.Find("Path=\"/Originals/2004\"><input id=\"(acb_\\d+)\"");
			admin.Post("ManageAccess.aspx", "__EVENTTARGET=" + year, year + "=on", beach + "=on");
			Assert.Matches("Path=\"/Originals/2004\"><input [^>]*checked", admin.Page);
		}

		[Fact]
		public void SendEmailsMailsTheEditedTextToTheCheckedUsers()
		{
			Browser admin = m_Site.Login("admin", "password");
			admin.Get("SendEmails.aspx");
			Assert.Contains("there are new pictures in [ORIGINATOR_NAME]", admin.Page);
			// Each pattern captures the name of the select checkbox in the row of one user.
			string bob = admin.Find("name=\"(UsersGrid[^\"]*select)\" />.{0,40}<td>bob</td>");
			string carol = admin.Find("name=\"(UsersGrid[^\"]*select)\" />.{0,40}<td>carol</td>");
			// The placeholders are expected to be replaced per mail: the originator by the site
			// name in the subject and the user name by each recipient's name.
			admin.Post("SendEmails.aspx", bob + "=on", carol + "=on", "subject=News from [ORIGINATOR_NAME]", "body=Dear [USER_NAME], new albums!", "send=Send");
			Assert.Contains("2 emails were sent!", admin.Page);
			string[] mails = m_Site.Mails("bob@example.com", 1);
			Assert.Contains(mails, mail => mail.Contains("Subject: News from FlashBack") && mail.Contains("Dear bob, new albums!"));
			Assert.Contains(m_Site.Mails("carol@example.com", 1), mail => mail.Contains("Dear carol, new albums!"));
		}

		[Fact]
		public void VisitorListAndActivityShowTheVisitAndItsHits()
		{
			m_Site.Login("carol", "pw");
			DateTime now = DateTime.UtcNow;
			// The log is named "ex" followed by the two-digit year, month and day of the UTC time
			// one minute before now. Its two hit lines are timed 30 and 40 seconds after now.
			string log = Path.Combine(m_Site.Site, "App_Data/iislogs", now.AddMinutes(-1).ToString("'ex'yyMMdd'.log'"));
			File.WriteAllLines(log, new string[] {
				"#Fields: date time c-ip cs-method cs-uri-stem sc-status time-taken",
				now.AddSeconds(30).ToString("yyyy-MM-dd HH:mm:ss") + " 127.0.0.1 GET /ThumbNails.aspx 200 1534",
				now.AddSeconds(40).ToString("yyyy-MM-dd HH:mm:ss") + " 10.9.8.7 GET /Other.aspx 200 10" });
			Browser admin = m_Site.Login("admin", "password");
			admin.Get("LogsViewer.aspx");
			// Captures the postback target of the link in carol's visit row, which is the row for
			// 127.0.0.1.
			string visit = admin.Find(@"<td>carol</td><td>127\.0\.0\.1</td><td><a href=""javascript:__doPostBack\(&#39;(LogsGrid\$ctl\d+\$ctl\d+)");
			admin.Post("LogsViewer.aspx", "__EVENTTARGET=" + visit);
			Assert.Contains("Activity of carol (127.0.0.1)", admin.Page);
			Assert.Contains("<td>GET /ThumbNails.aspx</td><td>200</td><td>1.53 sec</td>", admin.Page);
			Assert.DoesNotContain("Other.aspx", admin.Page);
			File.Delete(log);
			// With the log deleted, the same visit must report that the log file for its date
			// cannot be opened.
			admin.Post("LogsViewer.aspx", "__EVENTTARGET=" + visit);
			Assert.Contains("Unable to open log file for this date.", admin.Page);
		}

		[Fact]
		public void ErrorPageShowsTheMessageOfAnUnhandledError()
		{
			Browser bob = m_Site.Login("bob", "pw");
			// A non-admin user who opens an administrator page gets the error page, with the
			// exception message in ErrorDescription.
			bob.Get("ManageUsers.aspx");
			Assert.Contains("<span id=\"ErrorDescription\">The current user is not an Administrator</span>", bob.Page);
			Assert.Contains("The current user is not an Administrator", m_Site.Login("admin", "password").Get("LogsViewer.aspx"));
		}

		[Fact]
		public void UploadPageOpens()
		{
			Assert.Contains("<h2>Upload pictures</h2>", m_Site.Login("admin", "password").Get("UploadPictures.aspx"));
			string trace = File.ReadAllText(Path.Combine(m_Site.Site, "App_Data/trace.log"));
			// The latest upload entry must come after the first application start entry. The whole
			// trace is passed as the failure message.
			Assert.True(trace.LastIndexOf("Upload pictures selected!") > trace.IndexOf("FlashBack: Application Start"), trace);
		}
	}
}
