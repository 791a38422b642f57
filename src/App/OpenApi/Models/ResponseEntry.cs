/*
 * Carries details of one schema entry: a SchemaDefinition type, name, nullable, deprecated and
 * read-only flags, a comment, the raw OpenApiSchema, an OperationDetails flags object, an optional
 * example and an optional item type. The plain accessors store values with no checks; HasFlags is
 * the only member that tests a value before using it.
 */
using Microsoft.OpenApi.Models;

namespace App.OpenApi.Models;

internal partial class ResponseEntry
{
    /// <summary>
    /// The schema type, the raw schema and the flags all start null behind null-forgiving
    /// initializers, so their getters return null until the matching setters run.
    /// </summary>
    private SchemaDefinition _schemaType = null!;
    private string _name = "";
    private bool _isNullable;
    private bool _isDeprecated;
    private bool _isReadOnly;
    /// <summary>
    /// Defaults to an empty string rather than null.
    /// </summary>
    private string _comment = "";
    private OpenApiSchema _schemaDefinition = null!;
    private OperationDetails _flags = null!;

    public SchemaDefinition GetSchemaType()
    {
        return this._schemaType;
    }

    public void SetSchemaType(SchemaDefinition schemaType)
    {
        this._schemaType = schemaType;
    }

    public string GetName()
    {
        return this._name;
    }

    public void SetName(string name)
    {
        this._name = name;
    }

    public bool GetIsNullable()
    {
        return this._isNullable;
    }

    public void SetIsNullable(bool isNullable)
    {
        this._isNullable = isNullable;
    }

    public bool GetIsDeprecated()
    {
        return this._isDeprecated;
    }

    public void SetIsDeprecated(bool isDeprecated)
    {
        this._isDeprecated = isDeprecated;
    }

    public bool GetIsReadOnly()
    {
        return this._isReadOnly;
    }

    public void SetIsReadOnly(bool isReadOnly)
    {
        this._isReadOnly = isReadOnly;
    }

    public string GetComment()
    {
        return this._comment;
    }

    public void SetComment(string comment)
    {
        this._comment = comment;
    }

    public OpenApiSchema GetSchemaDefinition()
    {
        return this._schemaDefinition;
    }

    public void SetSchemaDefinition(OpenApiSchema schemaDefinition)
    {
        this._schemaDefinition = schemaDefinition;
    }

    public OperationDetails GetFlags()
    {
        return this._flags;
    }

    public void SetFlags(OperationDetails flags)
    {
        this._flags = flags;
    }

    /// <summary>
    /// Checks for null first, so an entry whose flags were never set reports false instead of
    /// throwing; otherwise the result is the flags' HasParameters value.
    /// </summary>
    public bool HasFlags()
    {
        return this.GetFlags() != null && this.GetFlags().HasParameters;
    }

    public string? Example { get; set; }

    public SchemaDefinition? ItemType { get; set; }
}
