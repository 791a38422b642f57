/*
 * Holds one parameter's context: name, description, required flag, location, default value, schema
 * and item schema. Every field except the required flag is nullable and starts null, and the
 * required flag starts false. The accessors read or replace a field with no checks, so callers
 * must handle null from any getter but GetIsRequired.
 */
namespace App.OpenApi.Models;

internal partial class SchemaContext
{
    private string? _name;
    private string? _description;
    private bool _isRequired;
    private string? _location;
    /// <summary>
    /// Typed as object, so it can hold a value of any type and readers must check or cast it.
    /// </summary>
    private object? _defaultValue;
    private SchemaDefinition? _schema;
    /// <summary>
    /// Stored separately from the main schema; either one can be set without the other.
    /// </summary>
    private SchemaDefinition? _itemSchema;

    public string? GetName()
    {
        return this._name;
    }

    public void SetName(string? name)
    {
        this._name = name;
    }

    public string? GetDescription()
    {
        return this._description;
    }

    public void SetDescription(string? description)
    {
        this._description = description;
    }

    public bool GetIsRequired()
    {
        return this._isRequired;
    }

    public void SetIsRequired(bool isRequired)
    {
        this._isRequired = isRequired;
    }

    public string? GetLocation()
    {
        return this._location;
    }

    public void SetLocation(string? location)
    {
        this._location = location;
    }

    public object? GetDefaultValue()
    {
        return this._defaultValue;
    }

    public void SetDefaultValue(object? defaultValue)
    {
        this._defaultValue = defaultValue;
    }

    public SchemaDefinition? GetSchema()
    {
        return this._schema;
    }

    public void SetSchema(SchemaDefinition? schema)
    {
        this._schema = schema;
    }

    public SchemaDefinition? GetItemSchema()
    {
        return this._itemSchema;
    }

    public void SetItemSchema(SchemaDefinition? itemSchema)
    {
        this._itemSchema = itemSchema;
    }
}
