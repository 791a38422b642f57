/*
 * Pairs a name, stored by the NamedEntry base, with an alias, both fixed at construction.
 */
namespace App.Files
{
    internal class RegexReplacement : Annotations.NamedEntry
    {
        private readonly string alias;
        public string GetAlias() { return alias; }

        public RegexReplacement(string name, string alias)
            : base(name)
        {
            this.alias = alias;
        }
    }
}
