using System;
using System.Collections.Generic;
using CyneRix.ClientApp.Models;

namespace CyneRix.ClientApp.Services.Interfaces
{
    /// <summary>
    /// Reads keys of HKLM and HKCU and writes or deletes keys of HKLM.
    /// </summary>
    public interface IRegistryManager
    {
        List<RegistryObject> GetRegistryObjects(RegistryQuery query);
        RegistryObject? GetRegistryObject(RegistryQuery query, Func<RegistryObject, bool> filter);
        void UpdateRegistry(RegistryUpdateCommand command);
        void DeleteRegistry(RegistryDeleteCommand command);
        bool IsRegistryKeyExists(string node);
        bool HasSubKeys(string node);
    }
}
