/*
 * Mutable record of one API operation: its path, an HttpMethod group, summary, operation id, tag,
 * display name, deprecation flag, parameter list, response and the source OpenApiOperation. Each
 * Get/Set pair reads or replaces one field with no validation or copying, so the object is filled
 * in step by step by whoever builds it.
 */
using System.Collections.Generic;
using Microsoft.OpenApi.Models;

namespace App.OpenApi.Models;

internal class Operation
{
    private string _path = "";
    private HttpMethod _group;
    private string _summary = "";
    private string _operationId = "";
    private string _tag = "";
    private string _displayName = "";
    private bool _isDeprecated;
    /// <summary>
    /// The parameter list and the response start as empty instances, so callers can add to them
    /// without calling their setters first.
    /// </summary>
    private List<HeaderSpec> _parameters = new List<HeaderSpec>();
    private ResponseResult _response = new ResponseResult();
    /// <summary>
    /// Null until SetOperation runs, despite the null-forgiving initializer.
    /// </summary>
    private OpenApiOperation _operation = null!;

    public string GetPath()
    {
        return this._path;
    }

    public void SetPath(string path)
    {
        this._path = path;
    }

    public HttpMethod GetGroup()
    {
        return this._group;
    }

    public void SetGroup(HttpMethod group)
    {
        this._group = group;
    }

    public string GetSummary()
    {
        return this._summary;
    }

    public void SetSummary(string summary)
    {
        this._summary = summary;
    }

    public string GetOperationId()
    {
        return this._operationId;
    }

    public void SetOperationId(string operationId)
    {
        this._operationId = operationId;
    }

    public string GetTag()
    {
        return this._tag;
    }

    public void SetTag(string tag)
    {
        this._tag = tag;
    }

    public string GetDisplayName()
    {
        return this._displayName;
    }

    public void SetDisplayName(string displayName)
    {
        this._displayName = displayName;
    }

    public bool GetIsDeprecated()
    {
        return this._isDeprecated;
    }

    public void SetIsDeprecated(bool isDeprecated)
    {
        this._isDeprecated = isDeprecated;
    }

    /// <summary>
    /// Returns the stored list itself, so parameters a caller adds appear in this operation.
    /// </summary>
    public List<HeaderSpec> GetParameters()
    {
        return this._parameters;
    }

    /// <summary>
    /// Keeps the given list by reference; later changes the caller makes to that list show up here.
    /// </summary>
    public void SetParameters(List<HeaderSpec> parameters)
    {
        this._parameters = parameters;
    }

    public ResponseResult GetResponse()
    {
        return this._response;
    }

    public void SetResponse(ResponseResult response)
    {
        this._response = response;
    }

    public OpenApiOperation GetOperation()
    {
        return this._operation;
    }

    public void SetOperation(OpenApiOperation operation)
    {
        this._operation = operation;
    }
}
