using System.Text;

namespace App.OpenApi.Models
{
    /// <summary>
    /// Turns a registry key into a type name: a components key drops its section prefix
    /// ("#/components/schemas/pet_store" gives "PetStore"); any other key joins all its segments
    /// ("#/paths/~1pets/get/requestBody" gives "PathsPetsGetRequestBody"). Characters other than letters
    /// and digits split words, each word gets an upper-case first letter, and a leading digit gets
    /// a "_" prefix.
    /// </summary>
    internal static class IdentifierNaming
    {
        public static string ToTypeName(string key)
        {
            if (string.IsNullOrEmpty(key))
                return key;

            string text = key.Replace("~1", "/").Replace("~0", "~");
            if (text.StartsWith("#/components/"))
            {
                // Drops "#/components/<section>/", so "#/components/schemas/Pet" gives "Pet".
                int sectionEnd = text.IndexOf('/', "#/components/".Length);
                text = sectionEnd < 0 ? "" : text.Substring(sectionEnd + 1);
            }
            else if (text.StartsWith("#/"))
            {
                text = text.Substring(2);
            }

            var result = new StringBuilder();
            bool startOfWord = true;
            foreach (char c in text)
            {
                if (!char.IsLetterOrDigit(c))
                {
                    startOfWord = true;
                    continue;
                }
                result.Append(startOfWord ? char.ToUpperInvariant(c) : c);
                startOfWord = false;
            }

            if (result.Length > 0 && char.IsDigit(result[0]))
                result.Insert(0, '_');
            return result.ToString();
        }
    }
}
