/*
 * Enumerates which message directions a filter selects: incoming, outgoing, both, or neither.
 */
using System.Windows.Forms;

using DataModelBase;
using DataModelBase.plugin.IM;

namespace LeafMessenger.windows
{
    public enum FilterType
    {
        Incoming = 0,
        Outgoing = 1,
        All = 2,
        None = 3
    }
}
