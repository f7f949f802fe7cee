/*
 * Filters share this signature and chain, passing one include flag by reference.
 */
using System.Collections;
using System.IO;

namespace BrinoLia.DirectoryMgr
{
    public delegate void IncludeFilter(FileSystemInfo i_di, ArrayList i_currentContent, ref bool i_include);
}
