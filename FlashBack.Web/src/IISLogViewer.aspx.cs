using System;
using System.Collections;
using System.Data;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;
using BrinoLia.IISHelper;

namespace FlashBack.Web
{
	/// <summary>
	/// Summary description for FlashBack.
	/// </summary>
	public class IISLogViewer : PageBase
	{
		protected DataGrid LogsGrid;
		protected Label ErrorText;
		protected String m_UserName = @"<Unknown>";

		private String m_UserIP = null;
		
		/// <summary>
		/// This is the date that the request event was logged on the server
		/// </summary>
		private DateTime m_RequestDate;
		
		#region Page Setup
		/// <summary>
		/// Reached through Server.Transfer from LogsViewer, which puts the selected grid row in
		/// Session["CurrentLogEntry"].
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// we don't want this page to be cached
			Response.Expires = -1;

			// Ensure current user the administrator User.
			if( !CurrentUser.IsAdministrator() )
			{
				Response.Write( "You are not authorized to see this page!" );
				// Response.End stops the request here, so nothing below runs for
				// non-administrators.
				Response.End();
			}

			if ( Session["CurrentLogEntry"] == null)
			{
				Response.Write( "This page can not be requested directly!" );
				Response.End();
			}

			DataGridItem item = (DataGridItem) Session["CurrentLogEntry"];
			// Cell 0 holds the entry date in server local time. It is parsed with the current
			// culture, so it must match the culture the grid rendered it in.
			m_RequestDate = DateTime.Parse(item.Cells[0].Text);

			// allow for 1 minute from the logged event that we are interested in
			m_RequestDate = m_RequestDate.AddMinutes(-1);

			// The user in the log entry page is stored as local time
			// We need to store it as UTC which is what is used in the log
			// files
			m_RequestDate = m_RequestDate.ToUniversalTime();

			// item.Cells[1] will be a string in the form: 
			// <user name>@<authenctication -method>
			// <user name> will be considered although we will only show it 
			// in context.
			// We want to look for the IP address

			Regex r = new Regex( @"\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}");

			Match m = r.Match(item.Cells[2].Text );
			
			if ( m.Success )
			{
				m_UserIP = m.Captures[0].Value;
				m_UserName = item.Cells[1].Text + " (" + m_UserIP + ")";
				
				if( !IsPostBack )
				{
					BuildTable();
				}
			}
			else
			{
				ErrorText.Visible = true;
				ErrorText.Text = @"Unable to query log files. No user information was available.";
			}
		}

		protected void BuildTable()
		{
			ArrayList logHits;

			try
			{
				IISLogBrowser logBrowser = new IISLogBrowser();

				LogFilter logFilter = new LogFilter();
				logFilter.ClientIP        = m_UserIP;
				// Example: an event logged at 14:30 local gives a search from 14:29 to 15:29, with
				// both ends in UTC.
				logFilter.StartDateTime = m_RequestDate;
				
				// 1-hour window
				logFilter.EndDateTime    = m_RequestDate.AddHours(1);
	
				logHits = logBrowser.GetLogEntries(logFilter);
			}
			catch ( Exception ex)
			{
				ErrorText.Visible = true;
				ErrorText.Text = ex.Message;
				return;
			}
			
			DataTable dataTable = new DataTable();
			dataTable.Columns.Add(new DataColumn("Date/Time (Local)", typeof(string)));
			dataTable.Columns.Add(new DataColumn ("Resource",       typeof(string)));
			dataTable.Columns.Add(new DataColumn ("Status", typeof(string)));
			dataTable.Columns.Add(new DataColumn ("Time Taken", typeof(string)));

			foreach(LogEntry entry in logHits)
			{
				DataRow tempRow;
				tempRow = dataTable.NewRow();
				
				// Year 1 is the default DateTime, meaning the entry carried no date.
				if (entry.dateTime.Year != 1)
				{
					tempRow[0] = entry.dateTime.ToLocalTime().ToString();
				}
				else
				{
					tempRow[0] = "<N/A>";
				}

				if (entry.Method != null)
				{
					tempRow[1] = entry.Method + " " + entry.URIStem;
				}
				else
				{
					tempRow[1]  = "<N/A>";
				}
				
				if (entry.ProtocolStatus != 0)
				{
					tempRow[2] = entry.ProtocolStatus;
				}
				else
				{
					tempRow[2] = "<N/A>";
				}

				// TimeTaken is in milliseconds. For example, 1534 shows as "1.53 sec" and 0 shows
				// as "0 sec".
				float flt = ((float)entry.TimeTaken)/1000;
				tempRow[3] = flt.ToString("##0.##")+" sec"; 

				dataTable.Rows.Add(tempRow);
			}

			LogsGrid.DataSource = new DataView(dataTable);
			LogsGrid.DataBind();
		}

		protected void ChangePageIndex(Object Sender, DataGridPageChangedEventArgs e)
		{
			//Set CurrentPageIndex to the page the user clicked.
			LogsGrid.CurrentPageIndex = e.NewPageIndex;
			// Each page change queries the log files again, because the hits are not kept between
			// requests.
			BuildTable();
		}
		#endregion

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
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
