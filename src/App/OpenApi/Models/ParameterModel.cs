/*
 * Describes one schema property as a node in a tree: title, description, an ErrorCategory
 * reference, enum values, nullable, read-only and required flags, an optional maximum length and
 * child models. Accessors read or replace fields directly, while HasChildren and HasEnumValues
 * answer whether the current lists are non-empty. A model with no children is a leaf, so walking
 * the structure means recursing through GetChildren until HasChildren returns false.
 */
using System.Collections.Generic;

namespace App.OpenApi.Models;

internal class ParameterModel
{
    private string _title = string.Empty;
    private string _description = string.Empty;
    private ErrorCategory _reference;
    private List<string> _enumValues = new List<string>();
    private bool _isNullable;
    private bool _isReadOnly;
    /// <summary>
    /// Starts empty, so a new model is a leaf until children are added or set.
    /// </summary>
    private List<ParameterModel> _children = new List<ParameterModel>();
    /// <summary>
    /// Null means no maximum length was given, which is different from a limit of 0.
    /// </summary>
    private int? _maxLength;
    private bool _isRequired;

    public string GetTitle()
    {
        return this._title;
    }

    public void SetTitle(string title)
    {
        this._title = title;
    }

    public string GetDescription()
    {
        return this._description;
    }

    public void SetDescription(string description)
    {
        this._description = description;
    }

    public ErrorCategory GetReference()
    {
        return this._reference;
    }

    public void SetReference(ErrorCategory reference)
    {
        this._reference = reference;
    }

    public List<string> GetEnumValues()
    {
        return this._enumValues;
    }

    public void SetEnumValues(List<string> enumValues)
    {
        this._enumValues = enumValues;
    }

    public bool GetIsNullable()
    {
        return this._isNullable;
    }

    public void SetIsNullable(bool isNullable)
    {
        this._isNullable = isNullable;
    }

    public bool GetIsReadOnly()
    {
        return this._isReadOnly;
    }

    public void SetIsReadOnly(bool isReadOnly)
    {
        this._isReadOnly = isReadOnly;
    }

    public List<ParameterModel> GetChildren()
    {
        return this._children;
    }

    public void SetChildren(List<ParameterModel> children)
    {
        this._children = children;
    }

    public int? GetMaxLength()
    {
        return this._maxLength;
    }

    public void SetMaxLength(int? maxLength)
    {
        this._maxLength = maxLength;
    }

    public bool GetIsRequired()
    {
        return this._isRequired;
    }

    public void SetIsRequired(bool isRequired)
    {
        this._isRequired = isRequired;
    }

    /// <summary>
    /// Counts whatever list is stored now, so it throws if SetChildren was given null.
    /// </summary>
    public bool HasChildren()
    {
        return this.GetChildren().Count > 0;
    }

    /// <summary>
    /// For example, after SetEnumValues with a list holding "a" and "b" this returns true; with an
    /// empty list it returns false.
    /// </summary>
    public bool HasEnumValues()
    {
        return this.GetEnumValues().Count > 0;
    }
}
