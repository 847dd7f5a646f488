using System.Text;

namespace CyneRix.Core.Models;

/// <summary>
/// In-memory copy of an .ini file: sections (kept with their brackets, as read) in file order,
/// each holding its key/value pairs in file order.
/// </summary>
public class IniFile
{
    private readonly List<KeyValuePair<string, List<KeyValuePair<string, object>>>> sections = [];

    public static bool IsSection(string line)
    {
        var trimmed = line?.Trim();
        return !string.IsNullOrEmpty(trimmed) && trimmed.StartsWith('[') && trimmed.EndsWith(']');
    }

    public void AddValues(string sectionName, params KeyValuePair<string, object>[] values)
    {
        var section = sections.FirstOrDefault(s => s.Key == sectionName).Value;

        if (section == null)
        {
            section = [];
            sections.Add(new KeyValuePair<string, List<KeyValuePair<string, object>>>(sectionName, section));
        }

        section.AddRange(values);
    }

    public object GetValue(string key)
    {
        return sections.SelectMany(s => s.Value).FirstOrDefault(v => v.Key == key).Value;
    }

    public void ReplaceValue(string key, object value)
    {
        foreach (var section in sections.Select(s => s.Value))
        {
            var index = section.FindIndex(v => v.Key == key);

            if (index >= 0)
            {
                section[index] = new KeyValuePair<string, object>(key, value);
                return;
            }
        }

        throw new KeyNotFoundException($"Key '{key}' was not found in the configuration");
    }

    public string ToWritable()
    {
        var builder = new StringBuilder();

        foreach (var section in sections)
        {
            if (!string.IsNullOrEmpty(section.Key))
            {
                builder.AppendLine(section.Key);
            }

            foreach (var value in section.Value)
            {
                builder.AppendLine($"{value.Key}={value.Value}");
            }
        }

        return builder.ToString();
    }
}
