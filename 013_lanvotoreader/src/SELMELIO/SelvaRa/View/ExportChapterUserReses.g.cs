#pragma warning disable 1591

namespace SELMELIO.SelvaRa.View {
    
    
    /// <summary>
    /// ExportChapterUserReses
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public partial class ExportChapterUserReses : System.Windows.Window, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        
        
        #line 24 "..\..\..\view\ExportChapterUserReses.xaml"
        internal System.Windows.Controls.TreeView mChapterTree;
        
        #line default
        #line hidden
        
        
        #line 101 "..\..\..\view\ExportChapterUserReses.xaml"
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
            System.Uri resourceLocater = new System.Uri("/lanvoto.reader;component/view/exportchapteruserreses.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\view\ExportChapterUserReses.xaml"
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
            
            #line 15 "..\..\..\view\ExportChapterUserReses.xaml"
            ((SELMELIO.SelvaRa.View.ExportChapterUserReses)(target)).Loaded += new System.Windows.RoutedEventHandler(this.Window_Loaded);
            
            #line default
            #line hidden
            
            #line 15 "..\..\..\view\ExportChapterUserReses.xaml"
            ((SELMELIO.SelvaRa.View.ExportChapterUserReses)(target)).MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.Window_MouseLeftButtonDown);
            
            #line default
            #line hidden
            
            #line 15 "..\..\..\view\ExportChapterUserReses.xaml"
            ((SELMELIO.SelvaRa.View.ExportChapterUserReses)(target)).ManipulationBoundaryFeedback += new System.EventHandler<System.Windows.Input.ManipulationBoundaryFeedbackEventArgs>(this.Window_ManipulationBoundaryFeedback);
            
            #line default
            #line hidden
            return;
            case 2:
            this.mChapterTree = ((System.Windows.Controls.TreeView)(target));
            return;
            case 4:
            
            #line 51 "..\..\..\view\ExportChapterUserReses.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.btnExport_Click);
            
            #line default
            #line hidden
            return;
            case 5:
            
            #line 66 "..\..\..\view\ExportChapterUserReses.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.btnCancel_Click);
            
            #line default
            #line hidden
            return;
            case 6:
            this.borCover = ((System.Windows.Controls.Border)(target));
            return;
            }
            this._contentLoaded = true;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
            if (connectionId == 3)
            {
            
            #line 30 "..\..\..\view\ExportChapterUserReses.xaml"
            ((System.Windows.Controls.CheckBox)(target)).Click += new System.Windows.RoutedEventHandler(this.mCkbChapter_Click);
            
            #line default
            #line hidden
            }
        }
    }
}

#pragma warning restore 1591
