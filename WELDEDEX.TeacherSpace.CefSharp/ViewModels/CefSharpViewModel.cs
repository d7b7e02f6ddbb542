using Prism.Mvvm;

namespace WELDEDEX.TeacherSpace.CefSharp.ViewModels
{
    public class CefSharpViewModel : BindableBase
    {
        private string _address;
        private double _zoomLevel;

        public string Address
        {
            get { return _address; }
            set { SetProperty(ref _address, value); }
        }

        public double ZoomLevel
        {
            get { return _zoomLevel; }
            set { SetProperty(ref _zoomLevel, value); }
        }
    }
}
