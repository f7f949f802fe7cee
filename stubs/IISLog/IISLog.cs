// Stand-in for IIS's log-scripting COM component (IISLog), which can't be had here. It holds only
// the members IISLogBrowser and LogEntry call, and reads W3C extended log files itself by the
// names of their #Fields lines. A field reads DBNull where the record lacks it or holds "-".
using System;
using System.Collections;
using System.Globalization;
using System.IO;

namespace IISLog
{
	public enum IOMode
	{
		ForReading = 1,
		ForWriting = 2
	}

	public class LogScriptingClass
	{
		private ArrayList m_Records = new ArrayList();
		private int m_Next = 0;
		private Hashtable m_Record = new Hashtable();

		/// <summary>
		/// Reads the whole file; throws when it can't be opened. Service, instance and format are
		/// not needed to read a W3C file.
		/// </summary>
		public void OpenLogFile(string i_file, IOMode i_mode, string i_service, int i_instance, string i_format)
		{
			string[] names = new string[0];
			m_Records.Clear();
			m_Next = 0;
			foreach (string line in File.ReadAllLines(i_file))
			{
				if (line.StartsWith("#Fields:"))
				{
					names = line.Substring(8).Trim().Split(' ');
				}
				else if (!line.StartsWith("#") && line.Trim() != "")
				{
					string[] values = line.Split(' ');
					Hashtable record = new Hashtable();
					for (int i = 0; i != names.Length && i != values.Length; i++)
					{
						if (values[i] != "-")
							record[names[i]] = values[i];
					}
					m_Records.Add(record);
				}
			}
		}

		/// <summary>
		/// The file was read whole and closed at open; this lets its records go.
		/// </summary>
		public void CloseLogFiles(IOMode i_mode)
		{
			m_Records.Clear();
			m_Next = 0;
		}

		public bool AtEndOfLog()
		{
			return m_Next >= m_Records.Count;
		}

		public void ReadLogRecord()
		{
			m_Record = (Hashtable)m_Records[m_Next++];
		}

		private object Text(string i_name)
		{
			object val = m_Record[i_name];
			return val == null ? DBNull.Value : val;
		}

		private object Number(string i_name)
		{
			object val = m_Record[i_name];
			return val == null ? DBNull.Value : (object)int.Parse((string)val, CultureInfo.InvariantCulture);
		}

		public object DateTime
		{
			get
			{
				if (m_Record["date"] == null || m_Record["time"] == null)
					return DBNull.Value;
				return System.DateTime.ParseExact(m_Record["date"] + " " + m_Record["time"], "yyyy-MM-dd HH:mm:ss",
					CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
			}
		}

		public object ClientIP { get { return Text("c-ip"); } }
		public object UserName { get { return Text("cs-username"); } }
		public object ServiceName { get { return Text("s-sitename"); } }
		public object ServerName { get { return Text("s-computername"); } }
		public object ServerIP { get { return Text("s-ip"); } }
		public object ServerPort { get { return Number("s-port"); } }
		public object Method { get { return Text("cs-method"); } }
		public object URIStem { get { return Text("cs-uri-stem"); } }
		public object URIQuery { get { return Text("cs-uri-query"); } }
		public object ProtocolStatus { get { return Number("sc-status"); } }
		public object Win32Status { get { return Number("sc-win32-status"); } }
		public object BytesSent { get { return Number("sc-bytes"); } }
		public object BytesReceived { get { return Number("cs-bytes"); } }
		public object TimeTaken { get { return Number("time-taken"); } }
		public object ProtocolVersion { get { return Text("cs-version"); } }
		public object UserAgent { get { return Text("cs(User-Agent)"); } }
		public object Cookie { get { return Text("cs(Cookie)"); } }
		public object Referer { get { return Text("cs(Referer)"); } }
	}
}
