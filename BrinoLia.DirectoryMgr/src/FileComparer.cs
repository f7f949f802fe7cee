/*
 * Orders FileSystemInfo entries for ArrayList.Sort by name, creation time or last write time, with
 * optional reversal for descending order. The sort field and direction are held in fields set
 * through the constructors or properties, and Compare reads both on every call. CompareBy.None
 * makes every pair compare equal, so sorting with it gives no meaningful order.
 */
using System;
using System.Collections;
using System.IO;

namespace BrinoLia.DirectoryMgr
{
    /// <summary>
    /// Enum Sortorder
    /// </summary>
    public enum SortOrder
    {
        Ascending,
        Descending
    }

    /// <summary>
    /// Enum CompareBy
    /// </summary>
    public enum CompareBy
    {
        None,
        Name,
        CreationDate,
        ModificationDate
    }

    /// <summary>
    /// FileComparer
    /// </summary>
    public class FileComparer : IComparer
    {

        private CompareBy m_CompareBy;
        /// <summary>
        /// True means descending; Compare then swaps results of -1 and 1.
        /// </summary>
        private bool m_invert;

        /// <summary>
        /// With the default setup, all entries compare equal, in ascending direction.
        /// </summary>
        public FileComparer()
        {
            m_CompareBy = CompareBy.None;
            m_invert = false;
        }

        public FileComparer(CompareBy i_cb, SortOrder i_so)
        {
            m_CompareBy = i_cb;
            // Goes through the Sort setter so that m_invert is derived from the order.
            Sort = i_so;
        }

        public CompareBy compareBy
        {
            set
            {
                m_CompareBy = value;
            }

            get
            {
                return m_CompareBy;
            }
        }

        /// <summary>
        /// Write-only: the direction is kept only as the m_invert flag.
        /// </summary>
        public SortOrder Sort
        {
            set
            {
                if (value == SortOrder.Descending)
                {
                    m_invert = true;
                }
                else
                {
                    m_invert = false;
                }
            }
        }

        public int Compare(Object A, Object B)
        {
            // Non-null arguments of any other type make these casts throw InvalidCastException.
            FileSystemInfo A1 = (FileSystemInfo)A;
            FileSystemInfo B1 = (FileSystemInfo)B;
            int compareResult = 0;
            switch (m_CompareBy)
            {
                case CompareBy.CreationDate:
                    if (A1.CreationTime > B1.CreationTime)
                    {
                        compareResult = 1;
                    }
                    else if (A1.CreationTime == B1.CreationTime)
                    {
                        compareResult = 0;
                    }
                    else
                    {
                        compareResult = -1;
                    }
                    break;
                case CompareBy.ModificationDate:
                    if (A1.LastWriteTime > B1.LastWriteTime)
                    {
                        compareResult = 1;
                    }
                    else if (A1.LastWriteTime == B1.LastWriteTime)
                    {
                        compareResult = 0;
                    }
                    else
                    {
                        compareResult = -1;
                    }
                    break;
                case CompareBy.Name:
                    // Compares only the bare names, not full paths, using the culture-sensitive
                    // default comparer.
                    compareResult = Comparer.Default.Compare(A1.Name, B1.Name);
                    break;

                case CompareBy.None:
                    compareResult = 0;
                    break;

                default:
                    // Reached only for a CompareBy value outside the four named members, such as a
                    // cast integer.
                    throw (new ArgumentException("Invalid comparison type", "m_CompareBy"));
            }

            //Inverse if the sort order is Descending
            if (m_invert)
            {
                // Example: descending by name, "a" vs "b" gives -1, flipped to 1 so "b" sorts
                // first; 0 stays 0.
                if (compareResult == -1)
                {
                    compareResult = 1;
                }
                else if (compareResult == 1)
                {
                    compareResult = -1;
                }
            }
            return compareResult;
        }
    }//filecomparer
}//namespace
