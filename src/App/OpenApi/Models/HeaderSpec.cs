/*
 * Mutable holder for one parameter: name, an HttpVerbKind location, required flag, description,
 * optional pattern and format, the raw OpenApiSchema and a ResponseEntry of schema details. Every
 * Get/Set pair reads or replaces one field with no checks, so the code that builds it decides
 * whether the raw schema and the entry agree.
 */
using Microsoft.OpenApi.Models;

namespace App.OpenApi.Models;

internal class HeaderSpec
{
    private string _name = "";
    private HttpVerbKind _location;
    private bool _isRequired;
    private string _description = "";
    /// <summary>
    /// Starts null behind the null-forgiving initializer, so GetSchema returns null until SetSchema
    /// runs.
    /// </summary>
    private OpenApiSchema _schema = null!;
    /// <summary>
    /// Starts as a fresh empty entry, so GetSchemaInfo returns null only if SetSchemaInfo was given
    /// null.
    /// </summary>
    private ResponseEntry _schemaInfo = new ResponseEntry();

    public string GetName()
    {
        return this._name;
    }

    public void SetName(string name)
    {
        this._name = name;
    }

    public string? Pattern { get; set; }

    public HttpVerbKind GetLocation()
    {
        return this._location;
    }

    public void SetLocation(HttpVerbKind location)
    {
        this._location = location;
    }

    public bool GetIsRequired()
    {
        return this._isRequired;
    }

    public void SetIsRequired(bool isRequired)
    {
        this._isRequired = isRequired;
    }

    public string GetDescription()
    {
        return this._description;
    }

    public void SetDescription(string description)
    {
        this._description = description;
    }

    public OpenApiSchema GetSchema()
    {
        return this._schema;
    }

    public void SetSchema(OpenApiSchema schema)
    {
        this._schema = schema;
    }

    public ResponseEntry GetSchemaInfo()
    {
        return this._schemaInfo;
    }

    public void SetSchemaInfo(ResponseEntry schemaInfo)
    {
        this._schemaInfo = schemaInfo;
    }

    public string? Format { get; set; }
}
