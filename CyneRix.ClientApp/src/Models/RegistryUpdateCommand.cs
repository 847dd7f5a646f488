/*
 * Writes values into one HKLM key, creating it when missing. Every value is stored as text.
 */
using System.Collections.Generic;
using System.Linq;

namespace CyneRix.ClientApp.Models;

public class RegistryUpdateCommand : RegistryOperationBase
{
    public RegistryUpdateCommand(string registryNode, params KeyValuePair<string, object>[] registryProperty)
    {
        Node = registryNode;
        Properties = registryProperty;
    }

    public string Node { get; }

    public IEnumerable<KeyValuePair<string, object>> Properties { get; }

    public override string ToQueryInfo() =>
        $"{base.ToQueryInfo()}, node: {Node}, values: {string.Join(", ", Properties.Select(p => p.Key))}";
}
