/*
 * Reports the version number of the assembly holding this class, as a string.
 */
namespace BrinoLia.Support
{
	public class VersionManager
	{
		public static string ApplicationVersion
		{
			get { return typeof(VersionManager).Assembly.GetName().Version.ToString(); }
		}
	}
}
