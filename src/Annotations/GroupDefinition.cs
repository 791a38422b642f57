/*
 * Two plain settings holders whose properties only store and return their backing fields, with no
 * checks or logic. GroupDefinition names a group and can carry a list of ItemInfo registrations
 * and a description. RuleOptions bundles an enabled flag, a pattern string, a tag list, an
 * optional target type and a required flag.
 */
#nullable enable
namespace Annotations
{
    internal class GroupDefinition
    {
        private string _name;
        /// <summary>
        /// The setter keeps the list reference it is given, so later changes to that list through
        /// the caller's reference show up here too.
        /// </summary>
        private System.Collections.Generic.List<ItemInfo>? _registrations;
        private string? _description;
        public string GroupName
        {
            get =>
                this._name;
            set =>
                this._name = value;
        }
        public System.Collections.Generic.List<ItemInfo>? Registrations
        {
            get =>
                this._registrations;
        set
            {
                this._registrations = value;
            }
        }
        public string? Description
        {
            get =>
                this._description;
        set
            {
                this._description = value;
            }
        }
        /// <summary>
        /// Assigns nothing, so the name and the lists start null until a caller sets them.
        /// </summary>
        public GroupDefinition()
        {
        }
    }
    internal class RuleOptions
    {
        private bool _isEnabled;
        private string _rulePattern;
        /// <summary>
        /// Like _rulePattern, stays null after construction unless Tags is assigned.
        /// </summary>
        private System.Collections.Generic.List<string> _tags;
        private System.Type? _appliesTo;
        private bool _isRequired;
        public bool IsEnabled
        {
            get =>
                this._isEnabled;
            set =>
                this._isEnabled = value;
        }
        public string RulePattern
        {
            get =>
                this._rulePattern;
            set =>
                this._rulePattern = value;
        }
        public System.Collections.Generic.List<string> Tags
        {
            get =>
                this._tags;
            set =>
                this._tags = value;
        }
        public System.Type? AppliesTo
        {
            get =>
                this._appliesTo;
            set =>
                this._appliesTo = value;
        }
        public bool IsRequired
        {
            get =>
                this._isRequired;
            set =>
                this._isRequired = value;
        }
        public RuleOptions()
        {
        }
    }
}
