/*
 * Turns a table given as columns (name -> values, one value per row) into CSV text: a header
 * line with the column names, then one line per row. A value containing a comma, a quote or a
 * line break is quoted with its quotes doubled; a missing value is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyneRix.ClientApp.Extensions;

public static class CsvExtensions
{
    public static string ToCsv(this Dictionary<string, List<string>> table)
    {
        var columns = table.ToList();
        int rows = columns.Count == 0 ? 0 : columns.Max(c => c.Value?.Count ?? 0);

        var lines = new List<string> { string.Join(",", columns.Select(c => Escape(c.Key))) };
        for (int row = 0; row < rows; row++)
        {
            lines.Add(string.Join(",", columns.Select(c => Escape(c.Value?.ElementAtOrDefault(row)))));
        }

        return string.Join(Environment.NewLine, lines);
    }

    private static string Escape(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return string.Empty;
        }

        return value.IndexOfAny([',', '"', '\r', '\n']) >= 0 ? $"\"{value.Replace("\"", "\"\"")}\"" : value;
    }
}
