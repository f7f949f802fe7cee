using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Security;
using System.Web;
using System.Web.UI.WebControls;
using System.Diagnostics;
using BrinoLia.Support.Diagnostics;
using BrinoLia.IISHelper;
using BrinoLia.ApplicationTools.Common;
using System.Configuration;

namespace FlashBack.Web
{
	/// <summary>
	/// Summary description for FlashBack.
	/// </summary>
	public class LogsViewer : PageBase
	{
		protected Label ErrorMsg;
		protected DataGrid LogsGrid;

		public LogsViewer()
		{
			this.Init += new System.EventHandler(Page_Init);
		}

		#region Page Setup
		private void Page_Load(object sender, System.EventArgs e)
		{
			// we don't want this page to be cached
			Response.Expires = -1;

			// Ensure current user the administrator User.
			if( !CurrentUser.IsAdministrator() )
				throw new SecurityException( "You are not authorized to view this page" );

			// Build the table for the first time
			if( !IsPostBack )
			{
				BuildTable();
			}

		}

		protected void BuildTable()
		{
			DataTable dataTable = new DataTable();
			dataTable.Columns.Add(new DataColumn ("Date", typeof(DateTime) ));
			dataTable.Columns.Add(new DataColumn ("User", typeof(string) ));
			dataTable.Columns.Add(new DataColumn ("Domain Address", typeof(string)));

			DataRow tempRow;
			
			// Get appconfig setting for machine name 
			// which is the corp.
			NameValueCollection dirConfig = (NameValueCollection) ConfigurationSettings.GetConfig("flashBack/directories");
			// Only entries whose Host equals HOSTED_FOR are listed.
			string machine = dirConfig["HOSTED_FOR"];

			EventLog appLog = ApplicationLog.Log;

			if ( appLog == null)
			{
				ErrorMsg.Text = "Unable to open Flashback log file. This happens if the application does not have a permission to access the registry to create a log file";
				ErrorMsg.Visible = true;
				return;
			}
				
			foreach ( EventLogEntry entry in appLog.Entries)
			{
				if ( entry.Source != "FlashBack")
					continue;
				Hashtable userData;

				// Information entries are parsed for Host, User and From. Other entries show their
				// message as the user and take this host, so they always pass the host check
				// below.
				if ( entry.EntryType == EventLogEntryType.Information)
				{
					userData = CommonHelper.ParseLogEntry(entry.Message);
				}
				else
				{
					userData = new Hashtable();
					userData["Host"] = machine;
					userData["From"] = "";
					userData["User"] = entry.Message;
				}
				
				string mc = (string)userData["Host"];
				
				if ( mc != machine )
					continue;
				
				tempRow = dataTable.NewRow();
				tempRow[0] = entry.TimeGenerated;
				string user = (string)userData["User"];
				if ( user != null)
					tempRow[1] = user;
				string dom = (string)userData["From"];
				if ( dom != null)
					tempRow[2] = dom;
				// Each row is inserted at the top, so the grid lists entries in the reverse of the
				// log's order.
				dataTable.Rows.InsertAt(tempRow,0);
			}
			LogsGrid.DataSource = new DataView(dataTable);
			LogsGrid.DataBind();
		}


		protected void ChangePageIndex(Object Sender, DataGridPageChangedEventArgs e)
		{
			//Set CurrentPageIndex to the page the user clicked.
			LogsGrid.CurrentPageIndex = e.NewPageIndex;
			BuildTable();
		}
		#endregion

		#region Web Form Designer generated code
		private void Page_Init(object sender, System.EventArgs e)
		{
			InitializeComponent();
		}

		/// <summary>
		/// Shows the web server activity for the selected log entry.
		/// </summary>
		/// <param name="sender">not used</param>
		/// <param name="e">used to retrieve command name and the selected item</param>
		public void ItemCommand(Object sender, DataGridCommandEventArgs e)
		{
			if ( e.CommandName == "SeeActivity" )
			{
				// IISLogViewer reads this row's cells by position: 0 date, 1 user, 2 domain
				// address. Reordering the columns in BuildTable breaks it.
				Session["CurrentLogEntry"] = e.Item;

				Server.Transfer("IISLogViewer.aspx");
			}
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
