/*
 * Reads one day's IIS W3C extended log through the IISLog scripting component and returns its
 * records as filtered objects. IISLogBrowser takes a log folder from the flashBack/IISService
 * config section and builds a file name from the filter's start date. It opens that file, or else
 * the previous day's, and turns each record into a LogEntry. The whole list then goes to
 * LogFilter.Filter, which narrows it first by date range and then by client IP. Only the start
 * date picks the file, so entries from later days are never read, even when EndDateTime lies
 * later.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Collections.Specialized;

namespace BrinoLia.IISHelper
{
    public class IISLogBrowser
    {

        /// <summary>
        /// Folder holding the log files. It stays null if the config section is missing, and then
        /// paths start with a bare backslash, because null concatenates as an empty string.
        /// </summary>
        string m_LogsLocation = null;

        public IISLogBrowser()
        {
            // Reads the LogFilePath key of the flashBack/IISService section; the cast requires the
            // section to yield a NameValueCollection.
            NameValueCollection settings = (NameValueCollection)ConfigurationSettings.GetConfig("flashBack/IISService");
            if (settings != null)
            {
                m_LogsLocation = settings["LogFilePath"];
            }
        }

        /// <summary>
        /// Get the log entries for the start date of a given filter
        /// </summary>
        /// <param name="i_filter"></param>
        /// <returns>ArrayList of IISHelper.LogEntry</returns>
        public ArrayList GetLogEntries(LogFilter i_filter)
        {
            // A default DateTime has year 1, so this detects an unset start date; the start date
            // is required because it selects the file.
            if (i_filter.StartDateTime.Year == 1)
            {
                throw new ArgumentException("Start DateTime in the supplied filter can't be NULL", "i_filter");
            }

            string l_logFile = GetLogFileLocation(i_filter.StartDateTime);

            ArrayList rc = new ArrayList();
            IISLog.LogScriptingClass l_log = new IISLog.LogScriptingClass();
            //Try Current Date
            try
            {
                // Opens the file for the start date's day; any exception here falls through to the
                // previous day's file.
                l_log.OpenLogFile(
                    l_logFile,
                    IISLog.IOMode.ForReading,
                    "W3SVC1",
                    1,
                    "W3C Extended Log File Format");
            }
            //Try Yesterday
            catch
            {
                try
                {
                    // Falls back to the day before the start date; if this fails too, the message
                    // shows this previous-day path, not the first one tried.
                    DateTime yesterday = i_filter.StartDateTime.AddDays(-1);
                    l_logFile = GetLogFileLocation(yesterday);
                    l_log.OpenLogFile(
                        l_logFile,
                        IISLog.IOMode.ForReading,
                        "W3SVC1",
                        1,
                        "W3C Extended Log File Format");
                }
                catch
                {
                    throw new InvalidOperationException("Unable to open log file for this date. (" + l_logFile + ")");
                }
            }

            try
            {
                // Reads records until the end. Each LogEntry is built from the component's current
                // field values, so ReadLogRecord must run before each LogEntry is created.
                while (!l_log.AtEndOfLog())
                {
                    l_log.ReadLogRecord();
                    rc.Add(new LogEntry(l_log));
                }
            }
            finally
            {
                // Closes the file even if building an entry throws, for example when a field's
                // cast fails; filtering happens only after the whole file is loaded.
                l_log.CloseLogFiles(IISLog.IOMode.ForReading);
            }

            //Apply the filter and return the collection
            return i_filter.Filter(rc);
        }

        string GetLogFileLocation(DateTime i_date)
        {
            string yrStr = i_date.Year.ToString();
            // Keeps the last two digits of a four-digit year. For example, a year ending in 09
            // with month 3 and day 7 gives ex090307.log, since month and day are zero-padded to
            // two digits.
            yrStr = yrStr.Substring(2, 2);
            string logfilename = String.Format("ex{0}{1:00}{2:00}.log", yrStr, i_date.Month, i_date.Day);
            return m_LogsLocation + "\\" + logfilename;
        }



    }

    #region Filter
    /// <summary>
    /// Criteria for narrowing a list of LogEntry objects; an unset member (a default DateTime or a
    /// null string) turns that criterion off.
    /// </summary>
    public class LogFilter
    {
        public DateTime StartDateTime;
        public DateTime EndDateTime;

        public string LogFile = null;
        public string ClientIP = null;

        public LogFilter()
        {
        }

        /// <summary>
        /// Applies the date range first, then the client IP, each to the result of the previous
        /// step. With no criteria set, the input list itself is returned, not a copy.
        /// </summary>
        public ArrayList Filter(ArrayList i_list)
        {
            ArrayList rc = FilterByDate(i_list);
            rc = FilterByClientIP(rc);
            return rc;
        }

        protected ArrayList FilterByClientIP(ArrayList i_list)
        {
            if (ClientIP != null)
            {
                ArrayList newCol = new ArrayList();
                foreach (LogEntry l_li in i_list)
                {
                    // Exact, case-sensitive string match; entries whose ClientIP stayed null never
                    // match a set filter.
                    if (l_li.ClientIP == ClientIP)
                    {
                        newCol.Add(l_li);
                    }
                }
                return newCol;
            }
            else
                return i_list;
        }

        protected ArrayList FilterByDate(ArrayList i_list)
        {
            // The range applies only when both ends are set; if either has year 1, the list passes
            // through unchanged.
            if (StartDateTime.Year != 1 && EndDateTime.Year != 1)
            {
                ArrayList newCol = new ArrayList();
                foreach (LogEntry l_li in i_list)
                {
                    // Both bounds are inclusive. An entry whose date was DBNull keeps year 1 and
                    // so falls before any set start.
                    if (l_li.dateTime >= StartDateTime && l_li.dateTime <= EndDateTime)
                    {
                        newCol.Add(l_li);
                    }
                }
                return newCol;
            }
            else
                return i_list;
        }
    }
    #endregion


    /// <summary>
    /// One log record, copied out of the scripting component into plain fields.
    /// </summary>
    public class LogEntry
    {
        public DateTime dateTime;

        public int BytesReceived = 0;
        public int BytesSent = 0;

        public string ClientIP = null;
        public string Cookie = null;
        public string Method = null;
        public int ProtocolStatus = 0;
        public string ProtocolVersion = null;
        public string Referer = null;
        
        public string ServerIP = null;
        ///<summary>ServerName</summary>
        public string ServerName = null;
        public int ServerPort = 0;
        public string ServiceName = null;
        
        public int TimeTaken = 0;
        public string URIQuery = null;
        public string URIStem = null;
        public string UserAgent = null;
        public string UserName = null;
        public int Win32Status = 0;
        
        /// <summary>
        /// Each field is copied only when the component reports a value other than DBNull;
        /// otherwise it keeps its default of null, zero or year 1. The casts expect boxed int,
        /// string and DateTime values of exactly those types and throw on anything else.
        /// </summary>
        public LogEntry(IISLog.LogScriptingClass i_log)
        {
            if (!Convert.IsDBNull(i_log.BytesReceived))
            {
                BytesReceived = (int)i_log.BytesReceived;
            }
            if (!Convert.IsDBNull(i_log.BytesSent))
            {
                BytesSent = (int)i_log.BytesSent;
            }
            if (!Convert.IsDBNull(i_log.ClientIP))
            {
                ClientIP = (string)i_log.ClientIP;
            }
            if (!Convert.IsDBNull(i_log.Cookie))
            {
                Cookie = (string)i_log.Cookie;
            }
            if (!Convert.IsDBNull(i_log.DateTime))
            {
                dateTime = (DateTime)i_log.DateTime;
            }
            if (!Convert.IsDBNull(i_log.Method))
            {
                Method = (string)i_log.Method;
            }
            if (!Convert.IsDBNull(i_log.ProtocolStatus))
            {
                ProtocolStatus = (int)i_log.ProtocolStatus;
            }
            if (!Convert.IsDBNull(i_log.ProtocolVersion))
            {
                ProtocolVersion = (string)i_log.ProtocolVersion;
            }
            if (!Convert.IsDBNull(i_log.Referer))
            {
                Referer = (string)i_log.Referer;
            }
            if (!Convert.IsDBNull(i_log.ServerIP))
            {
                ServerIP = (string)i_log.ServerIP;
            }
            if (!Convert.IsDBNull(i_log.ServerName))
            {
                ServerName = (string)i_log.ServerName;
            }
            if (!Convert.IsDBNull(i_log.ServerPort))
            {
                ServerPort = (int)i_log.ServerPort;
            }
            if (!Convert.IsDBNull(i_log.ServiceName))
            {
                ServiceName = (string)i_log.ServiceName;
            }
            if (!Convert.IsDBNull(i_log.TimeTaken))
            {
                TimeTaken = (int)i_log.TimeTaken;
            }
            if (!Convert.IsDBNull(i_log.URIQuery))
            {
                URIQuery = (string)i_log.URIQuery;
            }
            if (!Convert.IsDBNull(i_log.URIStem))
            {
                URIStem = (string)i_log.URIStem;
            }
            if (!Convert.IsDBNull(i_log.UserAgent))
            {
                UserAgent = (string)i_log.UserAgent;
            }
            if (!Convert.IsDBNull(i_log.UserName))
            {
                UserName = (string)i_log.UserName;
            }
            if (!Convert.IsDBNull(i_log.Win32Status))
            {
                Win32Status = (int)i_log.Win32Status;
            }
        }
    }
}
