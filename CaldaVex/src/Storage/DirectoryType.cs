/*
 * Names the kinds of storage directory; Reports and Cache each carry a Description text, and None
 * has none.
 */
using System.ComponentModel;
using CaldaVex.Base;

namespace CaldaVex.Storage
{
    public enum DirectoryType
    {
        None,
        [Description("Reports")]
        Reports,
        [Description("Cache")]
        Cache
    }
}
