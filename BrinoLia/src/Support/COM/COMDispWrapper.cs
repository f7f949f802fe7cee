/*
 * Gives late-bound access to a COM object, either one passed in or one created from a ProgID, by
 * routing each call through Type.InvokeMember on the stored type. Callers chain wrappers by
 * wrapping each returned object, as the recordset, fields and field objects are walked.
 */
using System;
using System.Reflection;

namespace BrinoLia.Support.COM
{
	public class COMDispWrapper
	{
		private object m_oCOM;
		private Type m_Type;

		public COMDispWrapper( object o )
		{
			m_oCOM = o;
			m_Type = m_oCOM.GetType();
		}

		public COMDispWrapper( string strProgId )
		{
			Type objType;

			// With an unregistered ProgID this returns null, so CreateInstance throws.
			objType = System.Type.GetTypeFromProgID(strProgId);
			m_oCOM = System.Activator.CreateInstance(objType);
			m_Type = m_oCOM.GetType();
		}

		public object GetProperty( string strPropName )
		{
			// Passing both GetProperty and InvokeMethod lets the name resolve as either a property
			// getter or a method.
			return m_Type.InvokeMember( strPropName, 
				BindingFlags.GetProperty | BindingFlags.InvokeMethod, 
				null, 
				m_oCOM, 
				new object[0] );
		}

		public object GetProperty( string strPropName, string strPropType )
		{
			return m_Type.InvokeMember( strPropName,
				BindingFlags.GetProperty | BindingFlags.InvokeMethod, 
				null,
				m_oCOM, 
				new object[] { strPropType } );
		}

		/// <summary>
		/// An integer argument reaches indexed members by position, such as a field collection's
		/// "item", 0 through Count minus 1.
		/// </summary>
		public object GetProperty( string strPropName, int iPropType )
		{
			return m_Type.InvokeMember( strPropName, 
				BindingFlags.GetProperty | BindingFlags.InvokeMethod, 
				null, 
				m_oCOM, 
				new object[] { iPropType } );
		}

		public void SetProperty( string strPropName, object[] args )
		{
			m_Type.InvokeMember( strPropName, 
				BindingFlags.SetProperty, 
				null, 
				m_oCOM, 
				args );
		}

		public object CallMethod( string strMethodName, object[] args )
		{
			return m_Type.InvokeMember( strMethodName, 
				BindingFlags.InvokeMethod, 
				null, 
				m_oCOM, 
				args ); 
		}

	}
}
