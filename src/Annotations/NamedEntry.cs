/*
 * Wraps one name, fixed at construction and read only through GetName.
 */
namespace Annotations
{
    internal class NamedEntry
    {
        private readonly string name;
        public string GetName() { return name; }

        public NamedEntry(string name)
        {
            this.name = name;
        }
    }
}
