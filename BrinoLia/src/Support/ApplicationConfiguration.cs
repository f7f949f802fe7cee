using System;
using System.Configuration;
using BrinoLia.Support.Diagnostics;

namespace BrinoLia.Support
{
	public class ApplicationConfiguration
	{
		/// <summary>
		/// Reads the site's flashBack/directories settings, so a broken web.config stops the start,
		/// and opens the application log. A failure is kept in ApplicationLog.InitException.
		/// </summary>
		public static void OnApplicationStart(string i_appPhysicalPath)
		{
			try
			{
				if (ConfigurationSettings.GetConfig("flashBack/directories") == null)
				{
					throw new ConfigurationErrorsException("The flashBack/directories section is missing from the web.config of " + i_appPhysicalPath);
				}
				ApplicationLog.Open();
			}
			catch (Exception ex)
			{
				ApplicationLog.InitException = ex;
			}
		}
	}
}
