namespace BrinoLia.Support
{
	public class VersionManager
	{
		public static string ApplcationVersion
		{
			get { return typeof(VersionManager).Assembly.GetName().Version.ToString(); }
		}
	}
}
