using System;
using System.Diagnostics;
using System.Text;

namespace BrinoLia.Support.Diagnostics
{
	/// <summary>
	/// The application's log: trace messages go to the trace listeners; information and error
	/// entries go to the "FlashBack" event log, which ApplicationConfiguration opens at start.
	/// </summary>
	public class ApplicationLog
	{
		public const string LOG_NAME = "FlashBack";
		public const string LOG_SOURCE = "FlashBack";

		private static EventLog m_Log = null;
		private static Exception m_InitException = null;

		/// <summary>
		/// The event log, or null when it could not be opened.
		/// </summary>
		public static EventLog Log
		{
			get { return m_Log; }
		}

		/// <summary>
		/// What made the initialisation fail, or null.
		/// </summary>
		public static Exception InitException
		{
			get { return m_InitException; }
			internal set { m_InitException = value; }
		}

		/// <summary>
		/// Opens the event log, creating its source when it is missing; a log that can't be
		/// opened leaves Log null.
		/// </summary>
		internal static void Open()
		{
			try
			{
				if (!EventLog.SourceExists(LOG_SOURCE))
				{
					EventLog.CreateEventSource(LOG_SOURCE, LOG_NAME);
				}
				m_Log = new EventLog(LOG_NAME, ".", LOG_SOURCE);
			}
			catch (Exception ex)
			{
				m_Log = null;
				Trace.WriteLine("Unable to open the " + LOG_NAME + " event log: " + ex.Message);
			}
		}

		public static void WriteTrace(string i_message)
		{
			Trace.WriteLine(i_message, LOG_SOURCE);
		}

		public static void WriteInfo(string i_message)
		{
			Write(i_message, EventLogEntryType.Information);
		}

		public static void WriteError(string i_message)
		{
			Write(i_message, EventLogEntryType.Error);
		}

		private static void Write(string i_message, EventLogEntryType i_type)
		{
			WriteTrace(i_message);
			if (m_Log != null)
			{
				m_Log.WriteEntry(i_message, i_type);
			}
		}

		/// <summary>
		/// The heading, then each exception from the outermost in: its type, message and stack.
		/// </summary>
		public static string FormatException(Exception i_exception, string i_heading)
		{
			StringBuilder text = new StringBuilder(i_heading);
			for (Exception ex = i_exception; ex != null; ex = ex.InnerException)
			{
				text.Append("\n" + ex.GetType().FullName + ": " + ex.Message + "\n" + ex.StackTrace);
			}
			return text.ToString();
		}
	}
}
