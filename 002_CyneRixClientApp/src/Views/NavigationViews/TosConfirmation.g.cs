#pragma warning disable 1591

namespace CyneRix.ClientApp.Views.NavigationViews {
    
    
    /// <summary>
    /// TosConfirmation
    /// </summary>
    public partial class TosConfirmation : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        
        #line 12 "..\..\..\..\..\..\views\navigationviews\tosconfirmation.xaml"
        internal System.Windows.Controls.RichTextBox Rtb;
        
        #line default
        #line hidden
        
        
        #line 54 "..\..\..\..\..\..\views\navigationviews\tosconfirmation.xaml"
        internal System.Windows.Controls.CheckBox Chb_AcceptAll;
        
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
            System.Uri resourceLocater = new System.Uri("/CyneRix.ClientApp;V5.4.5.0;component/views/navigationviews/tosconfirmat" +
                    "ion.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\..\views\navigationviews\tosconfirmation.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.9.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.Rtb = ((System.Windows.Controls.RichTextBox)(target));
            
            #line 24 "..\..\..\..\..\..\views\navigationviews\tosconfirmation.xaml"
            this.Rtb.AddHandler(System.Windows.Documents.Hyperlink.RequestNavigateEvent, new System.Windows.Navigation.RequestNavigateEventHandler(this.OnRequestNavigate));
            
            #line default
            #line hidden
            
            #line 25 "..\..\..\..\..\..\views\navigationviews\tosconfirmation.xaml"
            this.Rtb.SizeChanged += new System.Windows.SizeChangedEventHandler(this.OnSizeChanged);
            
            #line default
            #line hidden
            return;
            case 2:
            this.Chb_AcceptAll = ((System.Windows.Controls.CheckBox)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
