/*
 * Provides an include-filter callback that keeps entries last written within the past m_days days;
 * an entry already excluded by an earlier filter stays excluded.
 */
using System;
using System.Collections;
using System.IO;

namespace BrinoLia.DirectoryMgr
{
    public class DateFilter
    {
        private int m_days;

        public DateFilter(int i_days)
        {
            m_days = i_days;
        }

        public void DateFilterInclude(FileSystemInfo i_di, ArrayList i_currentContent, ref bool i_include)
        {
            if (!i_include)
            {
                return;
            }

            DateTime currentDateTime = DateTime.Now;
            // The cutoff is now minus m_days, so 7 reaches back one week; only writes strictly
            // later than the cutoff pass.
            currentDateTime = currentDateTime.AddDays(-1 * m_days);
            if (i_di.LastWriteTime > currentDateTime)
            {
                i_include = true;
            }
            else
            {
                i_include = false;
            }
        }
    }
}
