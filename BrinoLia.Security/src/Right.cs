/*
 * Pairs a resource with an access level, used both as a right granted to a Role and as a temporary
 * description of a request.
 */
using System;

namespace BrinoLia.Security
{
	[Serializable]
	public class Right
	{
		public enum AccessLevel
		{
			None      = 0,
			Read      = 1,
			Write     = 2,
		}

		private IResource m_Resource;
		public IResource Resource 
		{ 
			get 
			{
				return m_Resource;
			}
		}

		public AccessLevel Access
		{
			get
			{
				return m_AccessLevel;
			}
		}

		private AccessLevel m_AccessLevel = AccessLevel.None;

		public Right(IResource i_Resource, AccessLevel i_right) 
		{
			m_Resource = i_Resource;
			m_AccessLevel = i_right;
		}

		public bool Matches(IResource i_other)
		{
			return m_Resource.Matches(i_other);
		}

		public bool HasMinimumAccess(AccessLevel i_access)
		{
			int val = (int)i_access;
			int myval = (int)m_AccessLevel;

			// Compares the enum's integer values, so Write (2) satisfies a Read (1) request, and
			// any right satisfies None (0).
			return ( val <= myval );
		}

	}
}
