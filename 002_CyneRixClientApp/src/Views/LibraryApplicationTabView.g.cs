using CyneRix.Controls.UiElements;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;


namespace CyneRix.ClientApp.Views {
    /// <summary>
    /// LibraryApplicationTabView
    /// </summary>
    public partial class LibraryApplicationTabView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        
        
        #line 21 "..\..\..\..\..\views\tabviews\libraryapplicationtabview.xaml"
        internal CyneRix.ClientApp.Views.LibraryApplicationTabView Root;
        
        #line default
        #line hidden
        
        
        #line 30 "..\..\..\..\..\views\tabviews\libraryapplicationtabview.xaml"
        internal CyneRix.Controls.UiElements.CustomDataGrid Grid;
        
        #line default
        #line hidden
        
        
        #line 39 "..\..\..\..\..\views\tabviews\libraryapplicationtabview.xaml"
        internal System.Windows.Controls.CheckBox HeaderCheckBox;
        
        #line default
        #line hidden
        private bool _contentLoaded;

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.9.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/CyneRix.ClientApp;V5.4.5.0;component/views/tabviews/libraryapplication" +
                    "tabview.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\views\tabviews\libraryapplicationtabview.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.9.0")]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.9.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.Root = ((CyneRix.ClientApp.Views.LibraryApplicationTabView)(target));
            return;
            case 2:
            this.Grid = ((CyneRix.Controls.UiElements.CustomDataGrid)(target));
            
            #line 33 "..\..\..\..\..\views\tabviews\libraryapplicationtabview.xaml"
            this.Grid.Sorting += new System.Windows.Controls.DataGridSortingEventHandler(this.OnGridSorting);
            
            #line default
            #line hidden
            return;
            case 3:
            this.HeaderCheckBox = ((System.Windows.Controls.CheckBox)(target));
            return;
            }
            this._contentLoaded = true;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.9.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
            if (connectionId == 4)
            {
                System.Windows.Controls.Primitives.ButtonBase b8588Target = ((System.Windows.Controls.Primitives.ButtonBase)(target));
                
                #line 355 "..\..\..\..\..\views\tabviews\libraryapplicationtabview.xaml"
                b8588Target.Click += new System.Windows.RoutedEventHandler(this.OnInstallClick);
                
                #line default
                #line hidden
            }
        }
    }
}

#pragma warning restore 1591
