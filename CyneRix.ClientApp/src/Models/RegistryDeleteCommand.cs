/*
 * Deletes one HKLM key (with no subkeys) given by its path under HKEY_LOCAL_MACHINE.
 */
namespace CyneRix.ClientApp.Models;

public class RegistryDeleteCommand : RegistryOperationBase
{
    public RegistryDeleteCommand(string node)
    {
        Node = node;
    }

    public string Node { get; }

    public override string ToQueryInfo() => $"{base.ToQueryInfo()}, node: {Node}";
}
