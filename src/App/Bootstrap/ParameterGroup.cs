/*
 * Describes a group of parameters: a required and an optional list of ParameterModel, array and
 * nullable flags, and a single ParameterModel in the Parameter property. Every value is stored as
 * given, with no checks.
 */
#nullable disable
using EvteNia.Http.Shared;
using Abstractions;
using System.Collections.Generic;

namespace App.Bootstrap;

internal class ParameterGroup
{
    private bool isArray;

    /// <summary>
    /// Both lists start empty rather than null; the getters return the live list, so adding to it
    /// changes this group, while the setters can replace it, even with null.
    /// </summary>
    private List<ParameterModel> requiredParameters = new List<ParameterModel>();

    private List<ParameterModel> optionalParameters = new List<ParameterModel>();

    private bool isNullable;

    private ParameterModel parameter;

    public bool IsArray()
    {
        return isArray;
    }

    public void IsArray(bool value)
    {
        isArray = value;
    }

    public List<ParameterModel> RequiredParameters()
    {
        return requiredParameters;
    }

    public void RequiredParameters(List<ParameterModel> value)
    {
        requiredParameters = value;
    }

    public List<ParameterModel> OptionalParameters()
    {
        return optionalParameters;
    }

    public void OptionalParameters(List<ParameterModel> value)
    {
        optionalParameters = value;
    }

    public bool IsNullable()
    {
        return isNullable;
    }

    public void IsNullable(bool value)
    {
        isNullable = value;
    }

    public ParameterModel Parameter
    {
        get
        {
            return parameter;
        }
        set
        {
            parameter = value;
        }
    }
}
