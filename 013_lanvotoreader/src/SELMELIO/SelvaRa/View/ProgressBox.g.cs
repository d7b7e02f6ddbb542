#pragma warning disable 1591

namespace SELMELIO.SelvaRa.View {
    
    
    /// <summary>
    /// ProgressBox
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public partial class ProgressBox : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        
        #line 16 "..\..\..\view\ProgressBox.xaml"
        internal SELMELIO.SelvaRa.View.ProgressBox ObjSelf;
        
        #line default
        #line hidden
        
        
        #line 28 "..\..\..\view\ProgressBox.xaml"
        internal System.Windows.Controls.TextBlock mProgressTitle;
        
        #line default
        #line hidden
        
        
        #line 55 "..\..\..\view\ProgressBox.xaml"
        internal System.Windows.Controls.Button btncancel;
        
        #line default
        #line hidden
        
        
        #line 77 "..\..\..\view\ProgressBox.xaml"
        internal System.Windows.Controls.Border borCover;
        
        #line default
        #line hidden
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/lanvoto.reader;component/view/progressbox.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\view\ProgressBox.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.ObjSelf = ((SELMELIO.SelvaRa.View.ProgressBox)(target));
            
            #line 16 "..\..\..\view\ProgressBox.xaml"
            this.ObjSelf.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.Window_MouseDown);
            
            #line default
            #line hidden
            return;
            case 2:
            this.mProgressTitle = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 3:
            this.btncancel = ((System.Windows.Controls.Button)(target));
            
            #line 62 "..\..\..\view\ProgressBox.xaml"
            this.btncancel.Click += new System.Windows.RoutedEventHandler(this.btncancel_Click);
            
            #line default
            #line hidden
            return;
            case 4:
            this.borCover = ((System.Windows.Controls.Border)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
