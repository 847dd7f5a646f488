/*
 * Holds one callback, which is set at construction and can afterwards change only through init or
 * a with-expression.
 */
using System;
using CyneRix.Core.Models;

namespace CyneRix.ClientApp.ViewModels;

public record ExportArgs(Action<AppCatalogTemplate> OnExported)
{
    /// <summary>
    /// Declaring this property explicitly stops the compiler from generating one, and the
    /// positional parameter supplies its initial value.
    /// </summary>
    public Action<AppCatalogTemplate> OnExported { get; init; } = OnExported;
}
