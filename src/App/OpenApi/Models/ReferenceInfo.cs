/*
 * Describes one reference: a key, a ReferenceKind, a path, a required flag, text, a cached flag
 * and a SchemaDefinition, each in a private field read and replaced through a Get/Set pair. No
 * member checks, copies or relates these values, so setting the path, for instance, leaves
 * metadata and the cached flag unchanged.
 */
namespace App.OpenApi.Models
{
    internal partial class ReferenceInfo
    {
        private string key;
        private ReferenceKind header;
        private string path;
        private bool isRequired;
        private string text;
        private bool isCached;
        /// <summary>
        /// Stays null until SetMetadata is called; GetMetadata returns the same SchemaDefinition
        /// instance that was stored.
        /// </summary>
        private SchemaDefinition metadata;

        public string GetKey()
        {
            return key;
        }

        public void SetKey(string value)
        {
            key = value;
        }

        public ReferenceKind GetHeader()
        {
            return header;
        }

        public void SetHeader(ReferenceKind value)
        {
            header = value;
        }

        public string GetPath()
        {
            return path;
        }

        public void SetPath(string value)
        {
            path = value;
        }

        public bool GetIsRequired()
        {
            return isRequired;
        }

        public void SetIsRequired(bool value)
        {
            isRequired = value;
        }

        public string GetText()
        {
            return text;
        }

        public void SetText(string value)
        {
            text = value;
        }

        public bool GetIsCached()
        {
            return isCached;
        }

        public void SetIsCached(bool value)
        {
            isCached = value;
        }

        public SchemaDefinition GetMetadata()
        {
            return metadata;
        }

        public void SetMetadata(SchemaDefinition value)
        {
            metadata = value;
        }
    }
}
