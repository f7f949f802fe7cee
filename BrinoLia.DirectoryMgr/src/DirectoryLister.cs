using System;
using System.Collections;
using System.IO;

namespace BrinoLia.DirectoryMgr
{
    /************************************************************************************
    * Class : DirectoryLister
    * functions to browse the directory with optional filter properties
    * eg. to list only the files changed in the last 7 days without exceeding the directory depth 4 level
    * DirectoryLister DL = new DirectoryLister();
    * DL.AddFilter(new IncludeFilter(new DateFilter(7).DateFilterInclude));
    * return DL.ListFiles("C:\\", 4);
    ************************************************************************************/
    public class DirectoryLister
    {
        private ArrayList m_Files = new ArrayList();

        //Properties
        private int m_filter = 0;

        private FileComparer m_comparer = null;
        /// <summary>
        /// Depth counters are static, so all instances share them; two listings running at once
        /// would disturb each other's depth.
        /// </summary>
        private static int m_curr_depth;
        private static int m_max_depth;
        public IncludeFilter m_Filters = null;

        // constructor
        public DirectoryLister()
        {
        }

        //functions
        public ArrayList ListFiles(string i_Dir, int i_depth)
        {
            return List(i_Dir, i_depth, false);
        }

        public ArrayList ListDirectories(string i_Dir, int i_depth)
        {
            return List(i_Dir, i_depth, true);
        }

        /// <summary>
        /// An Include Filter
        /// </summary>
        /// <param name="i_filter">an include filter</param>
        public void AddFilter(IncludeFilter i_filter)
        {
            // Filters are combined as a multicast delegate; adding to null starts the chain.
            m_Filters += i_filter;
        }

        protected ArrayList List(string i_Dir, int i_depth, bool i_directories)
        {
            //Clear
            m_Files.Clear();
            // The result list is reused and cleared on each call, so a list returned earlier is
            // emptied and refilled by the next listing.
            m_curr_depth = 0;
            m_max_depth = i_depth;

            // An empty or missing start folder yields an empty list, never an exception.
            if (i_Dir == "")
            {
                return m_Files;
            }
            DirectoryInfo di = new DirectoryInfo(i_Dir);
            if (!di.Exists)
            {
                return m_Files;
            }
            if (i_directories)
            {
                TraverseDirectories(di, false);
            }
            else
            {
                TraverseFiles(di);
            }

            //sort if the comparer is specified
            if (m_comparer != null)
            {
                // Sorting happens once after traversal; with no comparer, items stay in traversal
                // order.
                m_Files.Sort(m_comparer);
            }
            return m_Files;
        }//List

        protected void TraverseFiles(DirectoryInfo dir)
        {
            if (!dir.Exists)
            {
                return;
            }
            m_curr_depth++;

            // Folders with no filter set are always descended into in file mode; files are
            // filtered but folders are not.
            foreach (FileSystemInfo fi in dir.GetFileSystemInfos())
            {
                if (fi is FileInfo)
                {
                    FileInfo dFile = (FileInfo)fi;

                    if (ShouldDisplay(dFile))
                    {
                        m_Files.Add(dFile);
                    }
                }
                else
                {
                    // Depth counts the folder levels entered, starting at 1 for the root. A
                    // subfolder is entered only while the current depth is at most the max, so a
                    // depth of 0 lists only the root's own files.
                    if (m_curr_depth <= m_max_depth)
                    {
                        TraverseFiles((DirectoryInfo)fi);
                    }
                }
            }

            m_curr_depth--;
        }//TraverseFiles

        /// <summary>
        /// Display all the directories matching the filter criteria : a recursive procedure
        /// bool TraverseDirectories(in DirectoryInfo dir, bool i_isTest)
        /// </summary>
        /// <param name="dir">Current Directory to be analysed</param>
        /// <param name="i_isTest">
        /// A test run is done in all branches to check if there's any match
        /// If a match is found then the current directory being analysed is added
        /// so that the path to the match is listed
        /// </param>
        protected bool TraverseDirectories(DirectoryInfo dir, bool i_isTest)
        {
            if (!dir.Exists)
            {
                return false;
            }
            m_curr_depth++;

            foreach (FileSystemInfo fi in dir.GetFileSystemInfos())
            {
                if (!(fi is FileInfo))
                {
                    DirectoryInfo di = (DirectoryInfo)fi;
                    if (ShouldDisplay(di))
                    {
                        if (i_isTest)
                        {
                            // Depth must be decremented before every early return, or later
                            // siblings would be checked against a depth that is too high.
                            m_curr_depth--;
                            return true;
                        }
                        m_Files.Add(di);
                    }
                    else
                    {
                        // if there's an alternative filter
                        if (m_Filters != null)
                        {
                            // A test run searches below a folder that failed the filter; if
                            // anything under it matches, the folder is listed too, so the path
                            // down to the match shows.
                            bool doesContainMatch = TraverseDirectories(di, true);
                            if (i_isTest)
                            {
                                if (doesContainMatch)
                                {
                                    m_curr_depth--;
                                    return doesContainMatch;
                                }
                            }

                            if (doesContainMatch)
                            {
                                m_Files.Add(di);
                            }
                        }
                    }
                    // Recursion continues even when this folder was itself listed or found to hold
                    // a match, so deeper matches still get added. In a test run the depth limit is
                    // ignored so a match at any depth counts.
                    if (m_curr_depth <= m_max_depth || i_isTest)
                    {
                        TraverseDirectories(di, i_isTest);
                    }
                }
            }
            m_curr_depth--;
            return false;
        }

        protected bool ShouldDisplay(FileSystemInfo i_info)
        {
            bool include = true;
            if (m_Filters == null)
            {
                return include;
            }
            // Every delegate in the chain is called in order with the same ref flag; each one sees
            // what the previous one decided.
            m_Filters(i_info, m_Files, ref include);
            return include;
        }

        #region Properties
        public int Filter
        {
            get
            {
                return m_filter;
            }
            set
            {
                m_filter = value;
            }
        }
        public FileComparer Comparer
        {
            set
            {
                m_comparer = value;
            }
        }
        #endregion
    }//class DirectoryLister
}//Namespace
