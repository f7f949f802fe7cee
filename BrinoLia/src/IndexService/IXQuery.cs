using System;
using Cisso;

namespace BrinoLia.IndexService
{
	using BrinoLia.Support.COM;

	/// <summary>
	/// Runs an Indexing Service query and copies the recordset into a DataTable held by this
	/// instance; each query clears the earlier results.
	/// </summary>
	public class IXQuery
	{
		private Cisso.CissoQuery m_Query;
		private Cisso.CissoUtil  m_Util;
		private System.Data.DataTable m_ResultTable = new System.Data.DataTable();

		#region Public Properties
		public string DefaultCatalog
		{
			get
			{
                // Reads INDEX_CATALOG from the flashBack/directories config section.
                System.Collections.Specialized.NameValueCollection section = (System.Collections.Specialized.NameValueCollection) System.Configuration.ConfigurationSettings.GetConfig("flashBack/directories");
                return section["INDEX_CATALOG"];
			}
		}
		public string Catalog
		{
			get { return m_Query.Catalog; }
			set { m_Query.Catalog = value; }
		}
		public string Columns
		{
			get { return m_Query.Columns; }
			set { m_Query.Columns = value; }
		}
		public string QueryString
		{
			get { return m_Query.Query; }
			set { m_Query.Query = value; }
		}

		public System.Data.DataTable QueryResult
		{
			get { return m_ResultTable; }
		}

		public int FoundCount
		{
			get { return m_ResultTable.Rows.Count; }
		}

		public System.Collections.ArrayList FileList
		{
			get
			{
				System.Collections.ArrayList LstFiles = new System.Collections.ArrayList();

				// Rows are read by the column names "DIRECTORY" and "FILENAME", so a query whose
				// result table lacks them throws here.
				foreach (System.Data.DataRow oRow in m_ResultTable.Rows)
				{
					string strDir    = (string)oRow["DIRECTORY"];
					string strFname  = (string)oRow["FILENAME"];

					if (strDir != null && strFname != null)
					{
						System.IO.FileInfo fi = new System.IO.FileInfo(strDir+"\\"+strFname);
						// Only files that are still on disk are returned, so the count can be
						// lower than FoundCount.
						if (fi.Exists)
						{
							LstFiles.Add(fi);
						}
					}
				}
				return LstFiles;
			}
		}
		#endregion

		public IXQuery(string i_Catalog)
		{
			m_Query = new CissoQueryClass();
			m_Util  = new CissoUtilClass();
			// An empty string selects the configured default catalog.
			if (i_Catalog != "")
			{
				this.Catalog = i_Catalog;
			}
			else
			{
				this.Catalog = DefaultCatalog;
			}
			m_Query.Columns = "directory, filename";
			
			// Add Columns for Picture selection
			AddExtraProps();
		}

		protected void AddExtraProps()
		{
			// Adds three photo properties as wide-string columns so they can be asked for in
			// Columns.
			string PropName = "DateTaken (dbtype_wstr) = 14b81da1-0135-4d31-96d9-6cbfc9671a99 0x132";
			m_Query.DefineColumn(PropName);
			PropName = "CameraMake (dbtype_wstr) = 14b81da1-0135-4d31-96d9-6cbfc9671a99 0x10f";
			m_Query.DefineColumn(PropName);
			PropName = "CameraModel (dbtype_wstr) = 14b81da1-0135-4d31-96d9-6cbfc9671a99 0x110";
			m_Query.DefineColumn(PropName);
		}

		public void FromURL(string i_url)
		{
			m_Query.SetQueryFromURL(i_url);
		}

		public System.Data.DataTable Query(string i_queryString)
		{
			m_Query.Query = i_queryString;
			return this.Query();
		}

		public System.Data.DataTable Query()
		{
			// Columns are cleared too, because the column set is built again from the first record
			// of each query.
			m_ResultTable.Clear();
			m_ResultTable.Columns.Clear();

			bool first = true;

			// A catalog must be specified
			if (m_Query.Catalog == null || m_Query.Catalog == "")
			{
				throw new ArgumentNullException("Catalog", "You must provide a catalog to query");
			}

			// A query must be specified
			if (m_Query.Query == null || m_Query.Query == "")
			{
				throw new ArgumentNullException("Query", "The query string can't be empty");
			}

			// Search the full directory tree (deep search)
			m_Util.AddScopeToQuery(m_Query, @"\", "deep");

			// Create an ADODB recordset for the query
			object recordset = m_Query.CreateRecordset("nonsequential");

			// Wrap it to manipulate via reflection
			COMDispWrapper rs = new COMDispWrapper(recordset);

			try
			{
				// Loop throug the results
				while( ! (bool)(rs.GetProperty("EOF")) )
				{
					// Get the fields collection
					object fields = rs.GetProperty("Fields");

					// Wrap it too
					COMDispWrapper oFields = new COMDispWrapper(fields);

					// Get the number of returned fields
					int count = (int)oFields.GetProperty("Count");

					// The first time, we create the columns in the Datatable
					if (first)
					{
						// Columns come only from the first record; a field whose Value is empty there
						// (null or DBNull) gets an object column, so later fields keep their positions.
						for(int i=0; i<count; i++)
						{
							// Get the field item in the collection
							object oField = oFields.GetProperty("item", i);

							// Wrap it too
							COMDispWrapper field = new COMDispWrapper(oField);

							// Get the name and type
							object name = field.GetProperty("Name");
							object val = field.GetProperty("Value");

							if (name != null)
							{
								// The column type follows the first record's value, so a later value
								// of another type may fail to store.
								m_ResultTable.Columns.Add(new System.Data.DataColumn( (string)name, (val == null || val is DBNull) ? typeof(object) : val.GetType()) );
							}
						}
					}
					first = false;

					// Add a new row to the Datatable
					System.Data.DataRow oRow = m_ResultTable.NewRow();

					// Loop through the fields
					for(int i=0; i<count; i++)
					{
						// Get the field item in the collection
						object oField = oFields.GetProperty("item", i);

						// Wrap it too
						COMDispWrapper field = new COMDispWrapper(oField);

						object val = field.GetProperty("Value");

						// Values are written by position, not by name, so they depend on columns and
						// fields keeping the same order.
						oRow[i] = val;
					}
					// Add the row to the Datatable
					m_ResultTable.Rows.Add(oRow);

					// Progress to the next item
					rs.CallMethod("MoveNext", new object[0]);
				}
			}
			finally
			{
				// Release the recordset and its query resources.
				rs.CallMethod("Close", new object[0]);
			}

			// Return the results was a DataTable
			return m_ResultTable;

		}
	}
}
