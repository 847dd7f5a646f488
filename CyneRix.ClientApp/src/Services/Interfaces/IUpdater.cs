/*
 * Declares updater launching from one argument string or key-value argument pairs.
 */
using System.Collections.Generic;

namespace CyneRix.ClientApp.Services.Interfaces
{
    public interface IUpdater
    {
        void RunUpdaterApp(string args);
        void RunUpdaterPortableApp(Dictionary<string, string> args);
    }
}
