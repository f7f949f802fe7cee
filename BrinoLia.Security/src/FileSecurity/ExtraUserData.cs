/*
 * Serializable holder of a per-user upload flag, set once in the constructor and readable only
 * afterwards.
 */
using System;

namespace BrinoLia.Security.FileSecurity
{
	[Serializable]
	public class ExtraUserData
	{
		private bool m_CanUpload = false;
		public bool CanUpload
		{
			get
			{
				return m_CanUpload;
			}
		}

		public ExtraUserData(bool i_canUpload)
		{
			m_CanUpload = i_canUpload;
		}
	}
}
