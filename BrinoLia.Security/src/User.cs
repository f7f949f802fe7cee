/*
 * An account record holding a lowercased name and e-mail, a password passed through
 * EncryptPassword, a role reference and opaque extra data. The constructor is internal, so
 * instances come from code in this assembly such as SecurityMgr.AddUser.
 */
using System;

namespace BrinoLia.Security
{
	[Serializable()]
	public class User
	{
		private string m_Name;
		private string m_Password;
		private string m_Email;
		private Role m_Role;
		private object m_ExtraData;

		internal User(string i_name, string i_password, string i_email, Role i_role, object i_extraData)
		{
			// Lowercasing here is what lets SecurityMgr's lookups, which lowercase their query,
			// match regardless of case.
			m_Name = i_name.ToLower();
			m_Password = EncryptPassword(i_password);
			m_Role = i_role;
			m_Email = i_email.ToLower();
			m_ExtraData = i_extraData;
		}

		internal bool ValidatePassword(string i_password)
		{
			// Both sides pass through EncryptPassword, which returns its input unchanged, so this
			// is an exact, case-sensitive string comparison.
			if ( m_Password == EncryptPassword(i_password) )
			{
				return true;
			}

			return false;
		}

		private string EncryptPassword(string i_password)
		{
			return i_password;
		}

		private string DecryptPassword(string i_password)
		{
			return i_password;
		}

		public string Name 
		{ 
			get 
			{
				return m_Name;
			}
		}

		public string Email
		{
			get
			{
				return m_Email;
			}
		}

		public Role UserRole
		{
			get
			{
				return m_Role;
			}
			set
			{
				m_Role = value;
			}
		}

		public object ExtraData
		{
			get
			{
				return m_ExtraData;
			}
		}

		public string Password
		{
			get
			{
				return DecryptPassword(m_Password);
			}
			set
			{
				m_Password = EncryptPassword(value);
			}
		}

		public bool IsAdministrator()
		{
			// The comparison is case-insensitive, so a role named "Administrator" or
			// "ADMINISTRATOR" qualifies.
			if (m_Role.Name.ToLower() == "administrator")
			{
				return true;
			}

			return false;
		}
	}
}
