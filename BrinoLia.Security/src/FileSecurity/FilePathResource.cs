/*
 * Lowercases the path, turns backslashes into forward slashes and adds a trailing slash, so that
 * Matches can decide whether one path covers another with a plain prefix test.
 */
using System;

namespace BrinoLia.Security.FileSecurity
{
	[Serializable]
	public class FilePathResource : IResource
	{
		private string m_Path;
		
		public FilePathResource(string i_Path)
		{
			m_Path = NormalizePath(i_Path);
		}

		public string Path
		{
			get
			{
				return m_Path;
			}
		}

		bool IResource.Matches(object i_other)
		{
			if ( GetType() != i_other.GetType() )
			{
				return false;
			}

			// True when the other path starts with this one, so "c:/data/" matches "c:/data/docs/"
			// but not the reverse.
			if ( ((FilePathResource)i_other).Path.IndexOf(Path) == 0)
			{
				return true;
			}

			return false;
		}

		private string NormalizePath(string i_path)
		{
			// For example "C:\Data" becomes "c:/data/".
			string p = i_path.ToLower();
			p = p.Replace("\\", "/");

			// make sure it ends in a / otherwise we cannot
			// do decent match testing

			if ( p.LastIndexOf("/") != (p.Length - 1) )
			{
				p += "/";
			}

			return p;
		}

	}
}
