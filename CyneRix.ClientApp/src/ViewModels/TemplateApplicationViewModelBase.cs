/*
 * Adds a nullable selection state that hides the base IsSelected and re-raises CanSelect on every
 * change, alongside plain settable CanSelect and IsInstalled flags.
 */
using CyneRix.ClientApp.Models;

namespace CyneRix.ClientApp.ViewModels
{
    public class TemplateApplicationViewModelBase : ApplicationViewModelBase
    {
        private bool? isSelected;

        public new virtual bool? IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value, () =>
            {
                RaisePropertyChanged(nameof(CanSelect));
            });
        }

        public virtual bool CanSelect { get; set; }

        public virtual bool IsInstalled { get; set; }
    }
}
