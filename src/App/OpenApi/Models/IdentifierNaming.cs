using System.Text;

namespace App.OpenApi.Models
{
    /// <summary>
    /// Turns a registry key into a type name: a components key keeps only its last segment
    /// ("#/components/schemas/pet_store" gives "PetStore"); any other key joins all its segments
    /// ("#/paths/~1pets/get/requestBody" gives "PetsGetRequestBody"). Characters other than letters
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
                int lastSlash = text.LastIndexOf('/');
                text = text.Substring(lastSlash + 1);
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
