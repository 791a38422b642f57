/*
 * Records everything known about one property: text fields such as title, description, notes and
 * label, several boolean flags, three SchemaDefinition slots, a tag list, count, amount and index
 * bounds, and two untyped values. Each field sits behind a Get/Set pair or, for Tags, a property,
 * and no member validates, copies or relates one field to another. Count and amount bounds are
 * written through SetIsApproved and SetIsArchived overloads, so the argument's type picks the
 * field.
 */
using System.Collections.Generic;

namespace App.OpenApi.Models
{
    internal partial class PropertyDefinition
    {
        private string title;
        private bool isActive;
        private bool isVisible;
        private bool isEnabled;
        private string description;
        private bool isLocked;
        private string notes;
        private object payload;
        private string code;
        private string label;
        private bool isDefault;
        /// <summary>
        /// Three independent SchemaDefinition references: setting one never touches the others, and
        /// each stays null until assigned.
        /// </summary>
        private SchemaDefinition primary;
        private SchemaDefinition secondary;
        private SchemaDefinition tertiary;
        private bool isHidden;
        private string comment;
        /// <summary>
        /// Not initialised, so Tags returns null until a list is assigned; the property hands out
        /// the stored list itself, so edits through it change this definition.
        /// </summary>
        private List<string> tags;
        /// <summary>
        /// Nullable bounds stay null until set, and no code checks that a minimum is at or below
        /// its maximum, so minCount 10 with maxCount 2 is kept as given.
        /// </summary>
        private int? minCount;
        private int? maxCount;
        private string reference;
        private decimal? minAmount;
        private decimal? maxAmount;
        private bool? isApproved;
        private bool? isArchived;
        /// <summary>
        /// startIndex and endIndex are likewise stored as given, with no ordering check between
        /// them.
        /// </summary>
        private int? startIndex;
        private int? endIndex;
        private object extra;
        private bool isReadOnly;

        public string GetTitle()
        {
            return title;
        }

        public void SetTitle(string value)
        {
            title = value;
        }

        public bool GetIsActive()
        {
            return isActive;
        }

        public void SetIsActive(bool value)
        {
            isActive = value;
        }

        public bool GetIsVisible()
        {
            return isVisible;
        }

        public void SetIsVisible(bool value)
        {
            isVisible = value;
        }

        public bool GetIsEnabled()
        {
            return isEnabled;
        }

        public void SetIsEnabled(bool value)
        {
            isEnabled = value;
        }

        public string GetDescription()
        {
            return description;
        }

        public void SetDescription(string value)
        {
            description = value;
        }

        public bool GetIsLocked()
        {
            return isLocked;
        }

        public void SetIsLocked(bool value)
        {
            isLocked = value;
        }

        public string GetNotes()
        {
            return notes;
        }

        public void SetNotes(string value)
        {
            notes = value;
        }

        public object GetPayload()
        {
            return payload;
        }

        public void SetPayload(object value)
        {
            payload = value;
        }

        public string GetCode()
        {
            return code;
        }

        public void SetCode(string value)
        {
            code = value;
        }

        public string GetLabel()
        {
            return label;
        }

        public void SetLabel(string value)
        {
            label = value;
        }

        public bool GetIsDefault()
        {
            return isDefault;
        }

        public void SetIsDefault(bool value)
        {
            isDefault = value;
        }

        public SchemaDefinition GetPrimary()
        {
            return primary;
        }

        public void SetPrimary(SchemaDefinition value)
        {
            primary = value;
        }

        public SchemaDefinition GetSecondary()
        {
            return secondary;
        }

        public void SetSecondary(SchemaDefinition value)
        {
            secondary = value;
        }

        public SchemaDefinition GetTertiary()
        {
            return tertiary;
        }

        public void SetTertiary(SchemaDefinition value)
        {
            tertiary = value;
        }

        public bool GetIsHidden()
        {
            return isHidden;
        }

        public void SetIsHidden(bool value)
        {
            isHidden = value;
        }

        public string GetComment()
        {
            return comment;
        }

        public void SetComment(string value)
        {
            comment = value;
        }

        public List<string> Tags
        {
            get
            {
                return tags;
            }
            set
            {
                tags = value;
            }
        }

        public int? GetMinCount()
        {
            return minCount;
        }

        /// <summary>
        /// Writes minCount: SetIsApproved(3) picks this int? overload, SetIsApproved(2.5m) reaches
        /// minAmount, and SetIsApproved((bool?)true) reaches isApproved.
        /// </summary>
        public void SetIsApproved(int? value)
        {
            minCount = value;
        }

        public int? GetMaxCount()
        {
            return maxCount;
        }

        /// <summary>
        /// Writes maxCount; together with the decimal? and bool? overloads below, SetIsArchived
        /// routes to maxCount, maxAmount or isArchived by argument type.
        /// </summary>
        public void SetIsArchived(int? value)
        {
            maxCount = value;
        }

        public string GetReference()
        {
            return reference;
        }

        public void SetReference(string value)
        {
            reference = value;
        }

        public decimal? GetMinAmount()
        {
            return minAmount;
        }

        /// <summary>
        /// Writes minAmount, not isApproved. A double literal such as 2.5 has no implicit
        /// conversion to decimal?, so callers need the m suffix or a cast.
        /// </summary>
        public void SetIsApproved(decimal? value)
        {
            minAmount = value;
        }

        public decimal? GetMaxAmount()
        {
            return maxAmount;
        }

        public void SetIsArchived(decimal? value)
        {
            maxAmount = value;
        }

        public bool? GetIsApproved()
        {
            return isApproved;
        }

        /// <summary>
        /// A bare null matches all three SetIsApproved overloads and fails to compile as ambiguous;
        /// a cast such as (bool?)null selects the field to clear.
        /// </summary>
        public void SetIsApproved(bool? value)
        {
            isApproved = value;
        }

        public bool? GetIsArchived()
        {
            return isArchived;
        }

        /// <summary>
        /// Only this bool? overload writes isArchived, so GetIsArchived reads nothing stored by the
        /// int? or decimal? overloads.
        /// </summary>
        public void SetIsArchived(bool? value)
        {
            isArchived = value;
        }

        public int? GetStartIndex()
        {
            return startIndex;
        }

        public void SetStartIndex(int? value)
        {
            startIndex = value;
        }

        public int? GetEndIndex()
        {
            return endIndex;
        }

        public void SetEndIndex(int? value)
        {
            endIndex = value;
        }

        public object GetExtra()
        {
            return extra;
        }

        /// <summary>
        /// Holds any object with no type check; callers must cast what GetExtra returns back to the
        /// type they stored.
        /// </summary>
        public void SetExtra(object value)
        {
            extra = value;
        }

        public bool GetIsReadOnly()
        {
            return isReadOnly;
        }

        public void SetIsReadOnly(bool value)
        {
            isReadOnly = value;
        }
    }
}
