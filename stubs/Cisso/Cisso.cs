// Stand-in for the Windows Indexing Service query interop (Cisso), which can't be had here.
// It holds only the members IXQuery calls. A catalog is a folder: the query walks the scope below
// it and returns each file whose path below the catalog holds every word of the query (case
// insensitive). The recordset is read late-bound, so its members keep the names IXQuery spells.
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;

namespace Cisso
{
	public interface CissoQuery
	{
		string Catalog { get; set; }
		string Columns { get; set; }
		string Query { get; set; }
		void DefineColumn(string i_definition);
		void SetQueryFromURL(string i_url);
		object CreateRecordset(string i_type);
	}

	public interface CissoUtil
	{
		void AddScopeToQuery(object i_query, string i_scope, string i_depth);
	}

	public class CissoQueryClass : CissoQuery
	{
		private string m_Catalog;
		private string m_Columns;
		private string m_Query;
		private ArrayList m_Defined = new ArrayList();
		internal ArrayList m_Scopes = new ArrayList();

		public string Catalog { get { return m_Catalog; } set { m_Catalog = value; } }
		public string Columns { get { return m_Columns; } set { m_Columns = value; } }
		public string Query { get { return m_Query; } set { m_Query = value; } }

		/// <summary>
		/// "Name (type) = guid propid": only the name is kept; its column reads DBNull.
		/// </summary>
		public void DefineColumn(string i_definition)
		{
			m_Defined.Add(i_definition.Split('(', '=')[0].Trim().ToLower());
		}

		/// <summary>
		/// Takes the query (qu) and the catalog (ct) from the URL's query string.
		/// </summary>
		public void SetQueryFromURL(string i_url)
		{
			string[] parts = i_url.Split('?');
			foreach (string pair in parts[parts.Length - 1].Split('&'))
			{
				string[] kv = pair.Split('=');
				string val = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
				if (kv[0] == "qu")
					m_Query = val;
				else if (kv[0] == "ct")
					m_Catalog = val;
			}
		}

		public object CreateRecordset(string i_type)
		{
			string root = Path.GetFullPath(m_Catalog);
			if (!Directory.Exists(root))
			{
				throw new COMException("The catalog " + m_Catalog + " does not exist");
			}
			string[] columns = m_Columns.Split(',');
			for (int i = 0; i != columns.Length; i++)
			{
				columns[i] = columns[i].Trim().ToLower();
				if (columns[i] != "directory" && columns[i] != "filename" && !m_Defined.Contains(columns[i]))
				{
					throw new COMException("Unknown column " + columns[i]);
				}
			}
			string[] words = m_Query.ToLower().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			ArrayList rows = new ArrayList();
			foreach (string[] scope in m_Scopes)
			{
				string dir = Path.Combine(root, scope[0].Replace('\\', '/').TrimStart('/'));
				if (!Directory.Exists(dir))
				{
					continue;
				}
				SearchOption depth = scope[1] == "deep" ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
				foreach (string file in Directory.GetFiles(dir, "*", depth))
				{
					string below = file.Substring(root.Length).ToLower();
					bool match = true;
					foreach (string word in words)
					{
						match = match && below.IndexOf(word) != -1;
					}
					if (match)
					{
						Field[] fields = new Field[columns.Length];
						for (int i = 0; i != columns.Length; i++)
						{
							object val = DBNull.Value;
							if (columns[i] == "directory")
								val = Path.GetDirectoryName(file);
							else if (columns[i] == "filename")
								val = Path.GetFileName(file);
							fields[i] = new Field(columns[i], val);
						}
						rows.Add(new Fields(fields));
					}
				}
			}
			return new Recordset(rows);
		}
	}

	public class CissoUtilClass : CissoUtil
	{
		/// <summary>
		/// The scope is a folder below the catalog ("\" is the catalog itself); depth is "deep" or
		/// "shallow".
		/// </summary>
		public void AddScopeToQuery(object i_query, string i_scope, string i_depth)
		{
			((CissoQueryClass)i_query).m_Scopes.Add(new string[] { i_scope, i_depth.ToLower() });
		}
	}

	public class Recordset
	{
		private ArrayList m_Rows;
		private int m_Current = 0;

		internal Recordset(ArrayList i_rows)
		{
			m_Rows = i_rows;
		}

		public bool EOF { get { return m_Current >= m_Rows.Count; } }
		public object Fields { get { return m_Rows[m_Current]; } }

		public void MoveNext()
		{
			m_Current++;
		}

		public void Close()
		{
			m_Rows.Clear();
		}
	}

	public class Fields
	{
		private Field[] m_Fields;

		internal Fields(Field[] i_fields)
		{
			m_Fields = i_fields;
		}

		public int Count { get { return m_Fields.Length; } }

		public object item(int i_index)
		{
			return m_Fields[i_index];
		}
	}

	public class Field
	{
		private string m_Name;
		private object m_Value;

		internal Field(string i_name, object i_value)
		{
			m_Name = i_name;
			m_Value = i_value;
		}

		public string Name { get { return m_Name; } }
		public object Value { get { return m_Value; } }
	}
}
