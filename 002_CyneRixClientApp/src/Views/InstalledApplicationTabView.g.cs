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
    /// InstalledApplicationTabView
    /// </summary>
    public partial class InstalledApplicationTabView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        
        
        #line 21 "..\..\..\..\..\views\tabviews\installedapplicationtabview.xaml"
        internal CyneRix.ClientApp.Views.InstalledApplicationTabView Root;
        
        #line default
        #line hidden
        
        
        #line 32 "..\..\..\..\..\views\tabviews\installedapplicationtabview.xaml"
        internal CyneRix.Controls.UiElements.CustomDataGrid DataGrid;
        
        #line default
        #line hidden
        
        
        #line 40 "..\..\..\..\..\views\tabviews\installedapplicationtabview.xaml"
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
            System.Uri resourceLocater = new System.Uri("/CyneRix.ClientApp;V5.4.5.0;component/views/tabviews/installedapplica" +
                    "tiontabview.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\views\tabviews\installedapplicationtabview.xaml"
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
            this.Root = ((CyneRix.ClientApp.Views.InstalledApplicationTabView)(target));
            return;
            case 2:
            this.DataGrid = ((CyneRix.Controls.UiElements.CustomDataGrid)(target));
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
            switch (connectionId)
            {
            case 4:
            System.Windows.Controls.Primitives.ButtonBase b3673Target = ((System.Windows.Controls.Primitives.ButtonBase)(target));
            
            #line 370 "..\..\..\..\..\views\tabviews\installedapplicationtabview.xaml"
            b3673Target.Click += new System.Windows.RoutedEventHandler(this.OnToggleScanClick);
            
            #line default
            #line hidden
            break;
            case 5:
            System.Windows.Controls.Primitives.ButtonBase b3674Target = ((System.Windows.Controls.Primitives.ButtonBase)(target));
            
            #line 389 "..\..\..\..\..\views\tabviews\installedapplicationtabview.xaml"
            b3674Target.Click += new System.Windows.RoutedEventHandler(this.OnToggleInstallClick);
            
            #line default
            #line hidden
            break;
            case 6:
            System.Windows.Controls.Primitives.ButtonBase b3675Target = ((System.Windows.Controls.Primitives.ButtonBase)(target));
            
            #line 421 "..\..\..\..\..\views\tabviews\installedapplicationtabview.xaml"
            b3675Target.Click += new System.Windows.RoutedEventHandler(this.OnToggleUpdateClick);
            
            #line default
            #line hidden
            break;
            }
        }
    }
}

#pragma warning restore 1591
