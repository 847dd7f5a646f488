using System.Collections.Generic;

namespace CyneRix.ClientApp.Services.Interfaces
{
    /// <summary>
    /// Applies the chosen status label colors to the app's brushes.
    /// </summary>
    public interface IColorsBinder
    {
        void BindColors();
        Dictionary<string, string> GetAvailableColors();
    }
}
