using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using BrinoLia.ApplicationTools.Common;
using BrinoLia.ApplicationTools.Image;
using BrinoLia.DirectoryMgr;
using BrinoLia.IISHelper;
using BrinoLia.IndexService;
using BrinoLia.Security;
using BrinoLia.Security.FileSecurity;
using BrinoLia.Support;
using BrinoLia.Support.Diagnostics;
using FlashBack.InstallHelper.IIS;
using System.Configuration.Install;
using Xunit;

namespace FlashBack.Tests
{
	public class LibraryTests
	{
		private static string TempDir()
		{
			// The "N" format gives 32 hex digits with no dashes, so each call gets its own folder
			// and tests never share files.
			string dir = Path.Combine(Path.GetTempPath(), "flashback-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		private static string Touch(string i_dir, string i_path)
		{
			string path = Path.Combine(i_dir, i_path);
			// Creating the parent first lets a nested path such as "Beach 2004/sunset.jpg" be
			// written in one call.
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, "");
			return path;
		}

		private static string Data(string i_name)
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", i_name);
		}

		[Fact]
		public void VisitLogReachesTheVisitorListRows()
		{
			// Set before OnApplicationStart, because Open creates the event source and log, and
			// Mono then keeps them as files under this folder.
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + TempDir());
			ApplicationConfiguration.OnApplicationStart(Environment.CurrentDirectory);
			// Open catches its own failure and leaves Log null, so a null InitException only shows
			// that the config section was found; the Log reads below depend on the open
			// succeeding.
			Assert.Null(ApplicationLog.InitException);
			CommonHelper.LogUserLogin("bob", "10.1.2.3");
			CommonHelper.LogException(new InvalidOperationException("outer", new ArgumentException("inner")));

			EventLogEntry[] entries = new EventLogEntry[ApplicationLog.Log.Entries.Count];
			ApplicationLog.Log.Entries.CopyTo(entries, 0);
			// The log folder is new for this run, so the first Information entry is the one
			// LogUserLogin wrote; "TestHost" is the HOSTED_FOR value it read.
			EventLogEntry visit = Array.Find(entries, entry => entry.EntryType == EventLogEntryType.Information);
			Hashtable row = CommonHelper.ParseLogEntry(visit.Message);
			Assert.Equal("TestHost", row["Host"]);
			Assert.Equal("bob", row["User"]);
			Assert.Equal("10.1.2.3", row["From"]);
			EventLogEntry error = Array.Find(entries, entry => entry.EntryType == EventLogEntryType.Error);
			// FormatException appends each exception outermost first, so both the outer and the
			// inner type and message appear.
			Assert.Contains("System.InvalidOperationException: outer", error.Message);
			Assert.Contains("System.ArgumentException: inner", error.Message);
		}

		[Fact]
		public void IndexSearchReturnsTheFilesWhosePathHoldsEveryWord()
		{
			string catalog = TempDir();
			Touch(catalog, "Beach 2004/sunset.jpg");
			Touch(catalog, "Beach 2004/dunes.jpg");
			Touch(catalog, "Home/sunset.jpg");
			IXQuery query = new IXQuery(catalog);
			// Words and paths are compared in lower case, so only "Beach 2004/sunset.jpg" holds
			// both words; "Home/sunset.jpg" lacks beach and "dunes.jpg" lacks sunset.
			query.Query("beach SUNSET");
			Assert.Equal(1, query.FoundCount);
			FileInfo found = (FileInfo)Assert.Single(query.FileList);
			Assert.Equal(Path.Combine(catalog, "Beach 2004", "sunset.jpg"), found.FullName.Replace('\\', '/'));
			query.Query("nothing");
			Assert.Empty(query.FileList);
			query = new IXQuery(catalog);
			query.Columns = "DateTaken, directory, filename";
			query.Query("beach sunset");
			Assert.Single(query.FileList);
			// A catalog folder that does not exist makes CreateRecordset throw a COMException,
			// which reaches the test.
			Assert.Throws<COMException>(() => new IXQuery(Path.Combine(catalog, "missing")).Query("beach"));
		}

		[Fact]
		public void VisitorActivityKeepsTheClientsHitsInTheWindow()
		{
			string logs = Path.Combine(Environment.CurrentDirectory, "iislogs");
			Directory.CreateDirectory(logs);
			// The second #Fields line renames the columns for the records after it, so those
			// records have no sc-status or time-taken, and "-" is stored as an absent field.
			File.WriteAllLines(Path.Combine(logs, "ex090304.log"), new string[] {
				"#Software: Microsoft Internet Information Services 6.0",
				"#Fields: date time c-ip cs-method cs-uri-stem sc-status time-taken",
				"2009-03-04 23:59:00 10.0.0.1 GET /early.aspx 200 5",
				"2009-03-05 00:10:00 10.0.0.1 GET /ThumbNails.aspx 200 1534",
				"2009-03-05 00:20:00 10.0.0.2 GET /other.aspx 200 10",
				"#Fields: date time c-ip cs-method cs-uri-stem",
				"2009-03-05 00:30:00 10.0.0.1 GET -",
				"2009-03-05 02:00:00 10.0.0.1 GET /late.aspx" });
			LogFilter filter = new LogFilter();
			filter.ClientIP = "10.0.0.1";
			filter.StartDateTime = new DateTime(2009, 3, 5, 0, 0, 0, DateTimeKind.Utc);
			filter.EndDateTime = filter.StartDateTime.AddHours(1);

			// There is no file for the 5th, so the 4th's is read.
			ArrayList hits = new IISLogBrowser().GetLogEntries(filter);
			Assert.Equal(2, hits.Count);
			LogEntry hit = (LogEntry)hits[0];
			Assert.Equal("/ThumbNails.aspx", hit.URIStem);
			Assert.Equal(200, hit.ProtocolStatus);
			Assert.Equal(1534, hit.TimeTaken);
			Assert.Equal(DateTimeKind.Utc, hit.dateTime.Kind);
			hit = (LogEntry)hits[1];
			// The "-" stem and the missing status read as DBNull, and the entry shows them as null
			// and 0.
			Assert.Null(hit.URIStem);
			Assert.Equal(0, hit.ProtocolStatus);

			// As a start on the 5th read the 4th's file, a start on the 7th asks for ex090306.log,
			// which does not exist.
			filter.StartDateTime = new DateTime(2009, 3, 7, 0, 0, 0, DateTimeKind.Utc);
			Exception missing = Assert.Throws<InvalidOperationException>(() => new IISLogBrowser().GetLogEntries(filter));
			Assert.Contains("Unable to open log file for this date.", missing.Message);
			Assert.Contains("ex090306.log", missing.Message);
		}

		[Fact]
		public void PicturePropertiesReadTheExifTags()
		{
			using (PictureProperties picture = new PictureProperties(Data("sample.jpg")))
			{
				// XP tags are decoded as UTF-16LE with their trailing NULs trimmed.
				Assert.Equal("Sunset", picture.GetProperty(ImageProperty.ImagePropsIds.XPTitle).Value);
				Assert.Equal("beach", picture.GetProperty(ImageProperty.ImagePropsIds.XPKeywords).Value);
				// DateTime is one second later than DateTaken, so the test shows that each tag is
				// read separately and not the same value twice.
				Assert.Equal("2004:05:06 07:08:10", picture.GetProperty(ImageProperty.ImagePropsIds.DateTime).Value);
				Assert.Equal(new DateTime(2004, 5, 6, 7, 8, 9), picture.GetProperty(ImageProperty.ImagePropsIds.DateTaken).ToDateTime());
			}
			using (PictureProperties picture = new PictureProperties(Data("plain.jpg")))
			{
				Assert.ThrowsAny<Exception>(() => picture.GetProperty(ImageProperty.ImagePropsIds.DateTaken));
			}
		}

		[Fact]
		public void InstallerSavesItsParametersAndLogsTheFailedVirtualDirectory()
		{
			IISVirDirInstaller installer = new IISVirDirInstaller();
			installer.Context = new InstallContext(null, new string[] { "LogToConsole=true" });
			installer.Context.Parameters["InstallPath"] = "/srv/FlashBack";
			installer.Context.Parameters["VirDirName"] = "FlashBack";
			Hashtable state = new Hashtable();
			installer.Install(state);
			Assert.Equal("/srv/FlashBack", state["InstallPath"]);
			Assert.Equal("FlashBack", state["VirDirName"]);
			// SubDir was never set, yet Install still stores it, as an empty string.
			Assert.Equal("", state["SubDir"]);

			TextWriter console = Console.Out;
			StringWriter log = new StringWriter();
			// LogToConsole sends Commit's log to Console.Out, and the finally block restores the
			// real writer even if Commit throws.
			Console.SetOut(log);
			try
			{
				installer.Commit(state);
			}
			finally
			{
				Console.SetOut(console);
			}
			Assert.Contains("Unable to create virtual directory. Reason:", log.ToString());
		}

		[Fact]
		public void AlbumRightCoversItsPicturesAndSubAlbumsOnly()
		{
			Role role = new Role("Friends", "");
			role.AddAllowRight(new Right(new FilePathResource("/Originals/Trip"), Right.AccessLevel.Read));
			// The stored right matches regardless of case and of / versus \, and it covers
			// pictures in sub-albums at any depth.
			Assert.True(role.HasAtLeastRight(new Right(new FilePathResource("/originals/trip/a.jpg"), Right.AccessLevel.Read)));
			Assert.True(role.HasAtLeastRight(new Right(new FilePathResource(@"\Originals\Trip\Day 2\b.jpg"), Right.AccessLevel.Read)));
			Assert.False(role.HasAtLeastRight(new Right(new FilePathResource("/Originals/Trip"), Right.AccessLevel.Write)));
			// "TripSecret" shares the text prefix of "Trip" but is a sibling album, so the right
			// does not cover it; the parent /Originals is not covered either.
			Assert.False(role.HasAtLeastRight(new Right(new FilePathResource("/Originals/TripSecret/a.jpg"), Right.AccessLevel.Read)));
			Assert.False(role.HasAtLeastRight(new Right(new FilePathResource("/Originals"), Right.AccessLevel.Read)));
			role.RemoveAllAllowRights();
			Assert.False(role.HasAtLeastRight(new Right(new FilePathResource("/originals/trip/a.jpg"), Right.AccessLevel.Read)));
		}

		[Fact]
		public void UserNamesAndAddressesAreUniqueAndPasswordsChecked()
		{
			SecurityMgr security = SecurityMgr.Instance;
			security.AddRole("Testers", "");
			security.AddUser("Tess", "secret", "Tess@Example.com", "Testers", null);
			// User names match regardless of case, but passwords must match exactly.
			Assert.NotNull(security.ValidateUser("TESS", "secret"));
			Assert.Null(security.ValidateUser("tess", "Secret"));
			Assert.Throws<ArgumentException>(() => security.AddUser("tess", "x", "other@example.com", "Testers", null));
			// A duplicate name, an address differing only in case, or an unknown role each throw
			// ArgumentException.
			Assert.Throws<ArgumentException>(() => security.AddUser("other", "x", "tess@example.com", "Testers", null));
			Assert.Throws<ArgumentException>(() => security.AddUser("other", "x", "other@example.com", "Nobody", null));
			Assert.Throws<ArgumentOutOfRangeException>(() => security.AddUser("other", "", "other@example.com", "Testers", null));
		}

		[Fact]
		public void ListerShowsTheFoldersThatLeadToAMatchNewestFirst()
		{
			string root = TempDir();
			Touch(root, "2004/Trip/a.jpg");
			Touch(root, "Trip2/b.jpg");
			Touch(root, "Other/c.jpg");
			// Set after Touch, because writing files updates the folders' times. 2004 is one day
			// old, Trip2 twenty days old.
			Directory.SetLastWriteTime(Path.Combine(root, "2004"), DateTime.Now.AddDays(-1));
			Directory.SetLastWriteTime(Path.Combine(root, "Trip2"), DateTime.Now.AddDays(-20));
			DirectoryLister lister = new DirectoryLister();
			lister.Comparer = new FileComparer(CompareBy.ModificationDate, SortOrder.Descending);
			lister.AddFilter(new IncludeFilter((FileSystemInfo i_fi, ArrayList i_content, ref bool i_include) => i_include = i_fi.Name.StartsWith("Trip")));
			ArrayList folders = lister.ListDirectories(root, 0);
			// 2004 is listed because it leads to Trip, Other is left out because nothing under it
			// matches, and the descending date order puts 2004 first.
			Assert.Equal(new string[] { "2004", "Trip2" }, Array.ConvertAll(folders.ToArray(), folder => ((DirectoryInfo)folder).Name));
			lister.AddFilter(new IncludeFilter(new DateFilter(7).DateFilterInclude));
			folders = lister.ListDirectories(root, 0);
			// Once DateFilter(7) is added, Trip2 at twenty days old drops out and 2004 remains.
			Assert.Equal(new string[] { "2004" }, Array.ConvertAll(folders.ToArray(), folder => ((DirectoryInfo)folder).Name));
		}
	}
}
