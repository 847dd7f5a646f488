/*
 * Base of the registry reads and writes. ToQueryInfo describes the operation for the error log;
 * the text starts on a new line because the log appends it to the failing key.
 */
using System;

namespace CyneRix.ClientApp.Models;

public abstract class RegistryOperationBase
{
    public virtual string ToQueryInfo() => $"{Environment.NewLine}Operation: {GetType().Name}";
}
