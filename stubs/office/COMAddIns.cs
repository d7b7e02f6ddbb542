// Stand-in for Microsoft Office's shared type library "office" (Microsoft.Office.Core, not served here): only the members this suite calls.
using System.Collections;

namespace Microsoft.Office.Core
{
    public class COMAddIns : IEnumerable
    {
        public IEnumerator GetEnumerator()
        {
            yield break;
        }
    }

    public class COMAddIn
    {
        public bool Connect { get; set; }
    }
}
