/*
 * Describes one schema node: a kind, an optional range, several flags, and references to
 * sub-models such as FormatFacet, ArrayConstraints and ObjectSchema, all kept in private fields
 * behind Get/Set method pairs. The setters store whatever they are given, without checks or side
 * effects, so the caller decides which sub-models to fill. Through the options field of
 * ArrayConstraints, a definition can contain further definitions. Code that walks this tree must
 * therefore stop at nulls and at cycles, because nothing here rules out either one.
 */
using System.Collections.Generic;

namespace App.OpenApi.Models
{
    internal partial class SchemaDefinition
    {
        /// <summary>
        /// Until SetKind runs, kind holds the default value of the SchemaKind type.
        /// </summary>
        private SchemaKind kind;

        private SchemaValueType? range;

        /// <summary>
        /// Every bool field starts as false, so isEnabled, isLocked, isRootType, includeHidden and
        /// isExpanded are all false in a new instance until their setters run.
        /// </summary>
        private bool isEnabled;

        /// <summary>
        /// Each sub-model field is null until it is set, and nothing keeps these fields consistent
        /// with kind, so any number of them can be set at the same time.
        /// </summary>
        private FormatFacet format;

        private ArrayConstraints arrayType;

        private ObjectSchema objectType;

        private ReferenceInfo reference;

        private Annotation annotation;

        private CompositionSchema composition;

        private PrimitiveSchema primitive;

        private SchemaContext dictionary;

        /// <summary>
        /// SetIsLocked only stores the flag; no setter in this class reads it, so a locked
        /// definition can still be changed through them.
        /// </summary>
        private bool isLocked;

        private FacetKind facetKind;

        private bool isRootType;

        private bool includeHidden;

        /// <summary>
        /// ownerScriptName has no initializer, so GetOwnerScriptName returns null until it is set,
        /// unlike SourceName and DisplayName.
        /// </summary>
        private string ownerScriptName;

        private bool isExpanded;

        public string SourceName { get; set; } = string.Empty;

        public string DisplayName { get; set; } = string.Empty;

        public SchemaKind GetKind()
        {
            return kind;
        }

        public void SetKind(SchemaKind value)
        {
            kind = value;
        }

        public SchemaValueType? GetRange()
        {
            return range;
        }

        public void SetRange(SchemaValueType? value)
        {
            range = value;
        }

        /// <summary>
        /// Tags has no initializer, so it is null in a new instance, and a list must be assigned
        /// before anything can be added to it.
        /// </summary>
        public List<string> Tags { get; set; }

        public bool GetIsEnabled()
        {
            return isEnabled;
        }

        public void SetIsEnabled(bool value)
        {
            isEnabled = value;
        }

        public FormatFacet GetFormat()
        {
            return format;
        }

        public void SetFormat(FormatFacet value)
        {
            format = value;
        }

        public ArrayConstraints GetArrayType()
        {
            return arrayType;
        }

        public void SetArrayType(ArrayConstraints value)
        {
            arrayType = value;
        }

        public ObjectSchema GetObjectType()
        {
            return objectType;
        }

        public void SetObjectType(ObjectSchema value)
        {
            objectType = value;
        }

        public ReferenceInfo GetReference()
        {
            return reference;
        }

        public void SetReference(ReferenceInfo value)
        {
            reference = value;
        }

        public Annotation GetAnnotation()
        {
            return annotation;
        }

        public void SetAnnotation(Annotation value)
        {
            annotation = value;
        }

        public CompositionSchema GetComposition()
        {
            return composition;
        }

        public void SetComposition(CompositionSchema value)
        {
            composition = value;
        }

        public PrimitiveSchema GetPrimitive()
        {
            return primitive;
        }

        public void SetPrimitive(PrimitiveSchema value)
        {
            primitive = value;
        }

        public SchemaContext GetDictionary()
        {
            return dictionary;
        }

        /// <summary>
        /// Stores the reference it is given, so one context can be shared by several definitions,
        /// and a change made to it is seen through every holder.
        /// </summary>
        public void SetDictionary(SchemaContext value)
        {
            dictionary = value;
        }

        public bool GetIsLocked()
        {
            return isLocked;
        }

        public void SetIsLocked(bool value)
        {
            isLocked = value;
        }

        public FacetKind GetFacetKind()
        {
            return facetKind;
        }

        public void SetFacetKind(FacetKind value)
        {
            facetKind = value;
        }

        public bool GetIsRootType()
        {
            return isRootType;
        }

        public void SetIsRootType(bool value)
        {
            isRootType = value;
        }

        public bool GetIncludeHidden()
        {
            return includeHidden;
        }

        public void SetIncludeHidden(bool value)
        {
            includeHidden = value;
        }

        public string GetOwnerScriptName()
        {
            return ownerScriptName;
        }

        public void SetOwnerScriptName(string value)
        {
            ownerScriptName = value;
        }

        public bool GetIsExpanded()
        {
            return isExpanded;
        }

        public void SetIsExpanded(bool value)
        {
            isExpanded = value;
        }
    }
}
