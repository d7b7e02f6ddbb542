/*
 * Holds three bindable flags for a dialog: RbVbNoClose, RbClose and CkRemember. Each setter goes
 * through SetProperty, which raises a property-change notification only when the value actually
 * changes.
 */
using WELDEDEX.TeacherSpace.Interface;
using Prism.Mvvm;

namespace WELDEDEX.TeacherSpace.ViewModels
{
    public class QuiteDialogViewModel : BindableBase
    {
        bool _rbVbNoClose;
        public bool RbVbNoClose
        {
            get
            {
                return _rbVbNoClose;
            }
            set
            {
                SetProperty(ref _rbVbNoClose, value);
            }
        }
        bool _rbClose;
        public bool RbClose
        {
            get
            {
                return _rbClose;
            }
            set
            {
                SetProperty(ref _rbClose, value);
            }
        }
        bool _ckRemember;
        public bool CkRemember
        {
            get
            {
                return _ckRemember;
            }
            set
            {
                SetProperty(ref _ckRemember, value);
            }
        }
        public QuiteDialogViewModel()
        {
        }
        /// <summary>
        /// The ILog argument is ignored, so this constructor behaves like the parameterless one and
        /// leaves all flags false.
        /// </summary>
        public QuiteDialogViewModel(ILog log)
        { 
        
        }
    }

}
