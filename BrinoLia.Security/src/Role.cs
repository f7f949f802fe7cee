/*
 * A named role holding a list of allow rights. A permission check takes the first right whose
 * resource covers the requested one and compares access levels. Changes to the list lock the role.
 */
using System;
using System.Collections;

namespace BrinoLia.Security
{
	[Serializable]
	public class Role
	{
		private string   m_Name;
		private string   m_Description;
		private ArrayList m_AllowRights = new ArrayList();

		public Role(string i_name, string i_description)
		{
			m_Name = i_name;
			m_Description = i_description;
		}

		public string Name 
		{ 
			get 
			{
				return m_Name;
			}
		}
		
		public string Description
		{
			get
			{
				return m_Description;
			}
		}

		public void AddAllowRight(Right i_right)
		{
			// if this resource is currently specified, remove it. This way we make
			// sure we are not ""overlapping" rols
			// (a right on a parent folder matches too, but it is another resource and stays)
			Right oldres = GetResourceRight(i_right.Resource);

			lock (this)
			{
				// The found right's resource covers the new one. It is removed only when the new
				// resource also covers it, that is, when both name the same path. So "c:/data/"
				// Read is replaced by "c:/data/" Write, but stays when "c:/data/docs/" is added.
				if ( oldres != null && i_right.Matches(oldres.Resource) )
				{
					m_AllowRights.Remove(oldres);
				}

				m_AllowRights.Add(i_right);
			}
		}

		public void RemoveAllowRight(IResource i_res)
		{
			Right res = GetResourceRight(i_res);

			lock (this)
			{
				if ( res != null )
				{
					m_AllowRights.Remove(res);
				}
				else
				{
					throw new ArgumentOutOfRangeException("Unable to find supplied right", "Unable to find supplied right");
				}
			}
		}

		public void RemoveAllAllowRights()
		{
			lock (this)
			{
				m_AllowRights.Clear();
			}
		}

		public bool HasAtLeastRight(Right i_needed)
		{
			Right res = GetResourceRight(i_needed.Resource);

			// Worked example: with only "c:/data/" Read granted, a Write request on
			// "c:/data/docs/" finds that right and tests 2 <= 1, which gives false.
			return ( (res != null) && res.HasMinimumAccess(i_needed.Access) );
		}

		private Right GetResourceRight(IResource i_res)
		{
			foreach (Right r in m_AllowRights)
			{
				if ( r.Matches(i_res) )
				{
					return r;
				}
			}

			return null;
		}

		public int NumAllowRights
		{
			get
			{
				return m_AllowRights.Count;
			}
		}
	}
}
