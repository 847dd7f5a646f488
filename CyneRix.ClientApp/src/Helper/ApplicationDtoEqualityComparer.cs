/*
 * Treats two catalog entries as the same app when their names are equal ignoring case, the way
 * the app lists identify their rows.
 */
using System;
using System.Collections.Generic;
using CyneRix.Core.Models;

namespace CyneRix.ClientApp.Helper;

public class ApplicationDtoEqualityComparer : IEqualityComparer<ApplicationDto>
{
    public static ApplicationDtoEqualityComparer Default { get; } = new();

    public bool Equals(ApplicationDto? x, ApplicationDto? y) =>
        ReferenceEquals(x, y) || (x != null && y != null && string.Equals(x.Name, y.Name, StringComparison.OrdinalIgnoreCase));

    public int GetHashCode(ApplicationDto obj) => StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Name ?? string.Empty);
}
