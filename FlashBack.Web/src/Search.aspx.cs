/*
 * Shows the saved searches from the flashBack/savedSearches configuration section as a list of
 * name and query pairs. On every request each key in the section becomes a row, with the key as
 * Name and its value as Query.
 */
namespace FlashBack.Web
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Configuration;
	using System.Collections.Specialized;

	/// <summary>
	///		Summary description for Search.
	/// </summary>
	public class Search : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DataList searchList;

		public Search()
		{
			this.Page.Init += new System.EventHandler(this.Page_Init);
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			NameValueCollection list = (NameValueCollection)ConfigurationSettings.GetConfig("flashBack/savedSearches");
			//Create the Table instance. 
			DataTable dt = new DataTable();

			//Add a Title Column
			dt.Columns.Add(new DataColumn("Name", typeof(string)));
			dt.Columns.Add(new DataColumn("Query", typeof(string)));				

			DataRow r;

			// Enumerating a NameValueCollection yields its keys, and list[name] returns the value;
			// a key listed more than once yields its values joined by commas.
			foreach ( string name in list )
			{
				r = dt.NewRow();

				r[0] = name;
				r[1] = list[name];				

				dt.Rows.Add(r);
			}

			// Define the DataGrid
			searchList.DataSource = dt;
			searchList.DataBind();
		}

		#region Web Form Designer generated code
		private void Page_Init(object sender, System.EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
