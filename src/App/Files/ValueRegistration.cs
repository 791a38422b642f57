/*
 * A string-typed ItemInfo that also carries a factory producing a string. Its callback stays null
 * and its Context is never set.
 */
#nullable enable
using Annotations;

namespace App.Files
{
    internal class ValueRegistration : ItemInfo
    {
        private System.Func<string> _injectedFactoryMethod;
        public System.Func<string> Factory
        {
            get =>
                this._injectedFactoryMethod;
            set =>
                this._injectedFactoryMethod = value;
        }
        /// <summary>
        /// Passes typeof(string) to the base constructor, so TargetType is always string.
        /// </summary>
        public ValueRegistration(string identifier, System.Func<string> injectedFactoryMethod) : base(identifier, typeof(string))
        {
            this.Factory = injectedFactoryMethod;
        }
    }
}
