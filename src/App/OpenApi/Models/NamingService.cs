using System;
using System.Linq;
using System.Text;
using Annotations;

namespace App.OpenApi.Models;

/// <summary>
/// Turns an OpenAPI parameter name into a camel-case identifier for generated code:
/// "page_size" gives "pageSize", "X-Request-Id" gives "xRequestId", "2fa" gives "_2fa".
/// </summary>
internal class NamingService : INamingService
{
    public string GetName(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return name;
        }

        // Every character that cannot stand in an identifier separates two words.
        var words = new string(name.Select(c => char.IsLetterOrDigit(c) ? c : ' ').ToArray())
            .Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return "_";
        }

        var builder = new StringBuilder();
        builder.Append(char.ToLowerInvariant(words[0][0])).Append(words[0], 1, words[0].Length - 1);
        foreach (var word in words.Skip(1))
        {
            builder.Append(char.ToUpperInvariant(word[0])).Append(word, 1, word.Length - 1);
        }

        if (char.IsDigit(builder[0]))
        {
            builder.Insert(0, '_');
        }

        return builder.ToString();
    }
}
