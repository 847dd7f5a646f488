/*
 * Stand-in for Prism's Prism.Modularity.ModuleInfo (the Prism package is not served here).
 * One catalog entry: the module type and when it is initialized.
 */
using System;

namespace Prism.Modularity
{
    public class ModuleInfo
    {
        public ModuleInfo(Type moduleType, InitializationMode initializationMode)
        {
            ModuleType = moduleType;
            InitializationMode = initializationMode;
        }

        public Type ModuleType { get; }

        public InitializationMode InitializationMode { get; }
    }
}
