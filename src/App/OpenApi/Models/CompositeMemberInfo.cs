/*
 * Pairs a member name and a string value with a SchemaDefinition, each kept in a private field and
 * read or replaced through a Get/Set pair that performs no checks.
 */
namespace App.OpenApi.Models
{
    internal partial class CompositeMemberInfo
    {
        private string name;
        private string value;
        private SchemaDefinition metadata;

        public string GetName()
        {
            return name;
        }

        public void SetName(string value)
        {
            name = value;
        }

        public string GetValue()
        {
            return value;
        }

        public void SetValue(string value)
        {
            this.value = value;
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
