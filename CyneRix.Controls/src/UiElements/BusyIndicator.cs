/*
 * A templated control that holds a busy flag and a waiting message as dependency properties, so
 * both can be bound, styled and animated. Its whole appearance comes from a theme style found
 * through its type key.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using JetBrains.Annotations;

namespace CyneRix.Controls.UiElements
{
    [Localizable(false)]
    public class BusyIndicator : Control
    {
        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register(
                nameof(IsBusy),
                typeof(bool),
                typeof(BusyIndicator),
                new PropertyMetadata(false)
            );
        
        public static readonly DependencyProperty BusyContentProperty =
            DependencyProperty.Register(
                nameof(BusyContent),
                typeof(string),
                typeof(BusyIndicator),
                new PropertyMetadata(string.Empty)
            );
        
        /// <summary>
        /// These wrappers only forward to GetValue and SetValue. Bindings and XAML set the
        /// dependency property directly and skip them, so any logic added here would not run.
        /// </summary>
        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }
        
        public string BusyContent
        {
            get => (string)GetValue(BusyContentProperty);
            set => SetValue(BusyContentProperty, value);
        }

        /// <summary>
        /// Points the default style lookup at this type. Without it the control would take the base
        /// Control style, which has no template, and would render nothing.
        /// </summary>
        static BusyIndicator() => DefaultStyleKeyProperty.OverrideMetadata(
            typeof(BusyIndicator),
            new FrameworkPropertyMetadata(typeof(BusyIndicator))
        );
    }
}
