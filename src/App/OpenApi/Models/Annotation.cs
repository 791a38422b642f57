/*
 * Holds one annotation's state in private fields behind Get/Set method pairs, plus an Items
 * property for its list. No member validates, copies or derives anything, so each getter returns
 * exactly what its matching setter last stored.
 */
using System.Collections.Generic;

namespace App.OpenApi.Models
{
    internal partial class Annotation
    {
        private AnnotationKind section;
        private bool isSealed;
        private object value;
        private string prefix;
        private string suffix;
        /// <summary>
        /// Not initialised, so Items returns null until a list is assigned; callers must check for
        /// null before adding to it.
        /// </summary>
        private List<object> items;
        private bool isEnabled;

        public AnnotationKind GetSection()
        {
            return section;
        }

        public void SetSection(AnnotationKind value)
        {
            section = value;
        }

        public bool GetIsSealed()
        {
            return isSealed;
        }

        public void SetIsSealed(bool value)
        {
            isSealed = value;
        }

        public object GetValue()
        {
            return value;
        }

        public void SetValue(object value)
        {
            this.value = value;
        }

        public string GetPrefix()
        {
            return prefix;
        }

        public void SetPrefix(string value)
        {
            prefix = value;
        }

        public string GetSuffix()
        {
            return suffix;
        }

        public void SetSuffix(string value)
        {
            suffix = value;
        }

        /// <summary>
        /// Hands out and takes the list by reference, so changes made through a returned list show
        /// up in this annotation too.
        /// </summary>
        public List<object> Items
        {
            get
            {
                return items;
            }
            set
            {
                items = value;
            }
        }

        public bool GetIsEnabled()
        {
            return isEnabled;
        }

        public void SetIsEnabled(bool value)
        {
            isEnabled = value;
        }
    }
}
