// Stand-in for Microsoft Office's shared type library "office" (Microsoft.Office.Core, not served here): only the members this suite calls.
namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoFalse,
        msoTrue
    }
}
