using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using BrinoLia.Support.Diagnostics;

namespace BrinoLia.ApplicationTools.Common
{
	public class CommonHelper
	{
		private static readonly string[] MOVIE_EXTENSIONS = { ".mov", ".avi", ".mpg", ".mpeg", ".wmv", ".asf" };

		/// <summary>
		/// Logs a visit as an information entry of lines "Host: ...", "User: ..." and "From: ...",
		/// where Host is the HOSTED_FOR setting; ParseLogEntry reads it back.
		/// </summary>
		public static void LogUserLogin(string i_userName, string i_userHostName)
		{
			NameValueCollection dirConfig = (NameValueCollection)ConfigurationSettings.GetConfig("flashBack/directories");
			ApplicationLog.WriteInfo("Host: " + dirConfig["HOSTED_FOR"] + "\nUser: " + i_userName + "\nFrom: " + i_userHostName);
		}

		/// <summary>
		/// The "Key: value" lines of a log entry as a table; other lines are left out.
		/// </summary>
		public static Hashtable ParseLogEntry(string i_message)
		{
			Hashtable entry = new Hashtable();
			foreach (string line in i_message.Split('\n'))
			{
				int colon = line.IndexOf(": ");
				if (colon > 0)
				{
					entry[line.Substring(0, colon)] = line.Substring(colon + 2).TrimEnd('\r');
				}
			}
			return entry;
		}

		public static void LogException(Exception i_exception)
		{
			if (i_exception != null)
			{
				ApplicationLog.WriteError(ApplicationLog.FormatException(i_exception, "Application error:"));
			}
		}

		public static bool IsMovie(string i_path)
		{
			return Array.IndexOf(MOVIE_EXTENSIONS, Path.GetExtension(i_path).ToLower()) != -1;
		}
	}
}
