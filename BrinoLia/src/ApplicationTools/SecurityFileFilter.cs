using System.Collections;
using System.IO;
using System.Web;
using BrinoLia.Security;
using BrinoLia.Security.FileSecurity;

namespace BrinoLia.ApplicationTools
{
	/// <summary>
	/// An IncludeFilter that keeps what the user may read: the item's URL path in the originals
	/// tree, the form in which rights are stored, must be granted to the user's role.
	/// </summary>
	public class SecurityFileFilter
	{
		private User m_User;
		private DirectoryHelper m_dirHelper;

		public SecurityFileFilter(User i_user, HttpContext i_context)
		{
			m_User = i_user;
			m_dirHelper = new DirectoryHelper(i_context);
		}

		public void SecurityFileFilterInclude(FileSystemInfo i_di, ArrayList i_currentContent, ref bool i_include)
		{
			// Like DateFilter, an earlier exclusion in the chain stays.
			if (!i_include)
			{
				return;
			}
			i_include = SecurityMgr.Instance.CanRead(m_User, new FilePathResource(m_dirHelper.ToOriginalPath(i_di.FullName)));
		}
	}
}
