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

        public COMAddIns COMAddIns { get; }

        public event EApplication_SlideShowNextSlideEventHandler SlideShowNextSlide;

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

    public delegate void EApplication_SlideShowNextSlideEventHandler(SlideShowWindow Wn);

    public class Presentation
    {
        public PageSetup PageSetup { get; }

        public Slides Slides { get; }

        public SlideShowSettings SlideShowSettings { get; }

        public void SaveAs(string FileName, PpSaveAsFileType FileFormat, MsoTriState EmbedTrueTypeFonts)
        {
            throw new COMException("Office is not installed");
        }

        public void Close()
        {
        }
    }

    public class PageSetup
    {
        public float SlideWidth { get; set; }
        public float SlideHeight { get; set; }
    }

    public class Slides
    {
        public int Count { get; }
    }

    public class SlideShowSettings
    {
        public PpSlideShowType ShowType { get; set; }

        public SlideShowWindow Run()
        {
            throw new COMException("Office is not installed");
        }
    }

    public class SlideShowWindow
    {
        public int HWND { get; }
        public SlideShowView View { get; }

        public void Activate()
        {
        }
    }

    public class SlideShowView
    {
        public int CurrentShowPosition { get; }

        public void Next()
        {
        }

        public void Previous()
        {
        }

        public void GotoSlide(int Index, MsoTriState ResetSlide = MsoTriState.msoTrue)
        {
        }

        public void Exit()
        {
        }
    }

    public enum PpSlideShowType
    {
        ppShowTypeSpeaker = 1,
        ppShowTypeWindow = 2,
        ppShowTypeKiosk = 3
    }

    public enum PpSaveAsFileType
    {
    }
}
