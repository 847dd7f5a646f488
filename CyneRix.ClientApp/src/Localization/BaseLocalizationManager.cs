/*
 * Base of the per-view localization managers, whose properties read the current language's texts.
 * When TranslationSource switches the language, every property is reported as changed, so
 * bindings to a manager show the new texts.
 */
using System.ComponentModel;

namespace CyneRix.ClientApp.Localization;

public class BaseLocalizationManager : INotifyPropertyChanged
{
    public BaseLocalizationManager()
    {
        TranslationSource.Instance.PropertyChanged += (_, _) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
    }

    public event PropertyChangedEventHandler PropertyChanged;
}
