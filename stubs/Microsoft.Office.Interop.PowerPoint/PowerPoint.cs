// Stand-in for Microsoft.Office.Interop.PowerPoint (PowerPoint is not installed here): only the members this suite calls.
// Starting PowerPoint fails with a COMException, so the callers take their error path.
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public class ApplicationClass
    {
        public ApplicationClass()
        {
            throw new COMException("Office is not installed");
        }

        public Presentations Presentations { get; }

        public void Quit()
        {
        }
    }

    public class Presentations
    {
        public Presentation Open(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow)
        {
            throw new COMException("Office is not installed");
        }
    }

    public class Presentation
    {
        public void SaveAs(string FileName, PpSaveAsFileType FileFormat, MsoTriState EmbedTrueTypeFonts)
        {
            throw new COMException("Office is not installed");
        }

        public void Close()
        {
        }
    }

    public enum PpSaveAsFileType
    {
    }
}
