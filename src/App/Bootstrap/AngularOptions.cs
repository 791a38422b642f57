/*
 * Holds mutable settings for Angular client generation, read and written through pairs of
 * same-named methods, or through properties for the name resolver, return wrapper and client
 * suffix. Setters store values as given with no checks, so null, blank or negative values pass
 * straight through. JsDocGenerator reads the authentication flag and the return wrapper.
 */
#nullable disable
using System;
using EvteNia.Http.Shared;

namespace App.Bootstrap;

internal class AngularOptions
{
    /// <summary>
    /// Maps a naming context, such as a MethodNameContext, to a method name; stays null unless a
    /// caller assigns it.
    /// </summary>
    private Func<IMethodNameContext, string> methodNameResolver;

    /// <summary>
    /// False by default, and while false JsDocGenerator.BuildOperationComment returns an empty
    /// string for every operation.
    /// </summary>
    private bool useAuthentication;

    private string returnTypeWrapper;

    private bool emitDocComments;

    private string clientSuffix;

    private bool generateComments;

    /// <summary>
    /// Initial values used until the matching setter is called.
    /// </summary>
    private string baseUrlVariable = "BASE_URL";

    private int indentSize = 4;

    private string defaultServiceName = "service";

    public string BaseUrlVariable()
    {
        return baseUrlVariable;
    }

    public void BaseUrlVariable(string value)
    {
        baseUrlVariable = value;
    }

    public Func<IMethodNameContext, string> MethodNameResolver
    {
        get
        {
            return methodNameResolver;
        }
        set
        {
            methodNameResolver = value;
        }
    }

    public bool UseAuthentication()
    {
        return useAuthentication;
    }

    public void UseAuthentication(bool value)
    {
        useAuthentication = value;
    }

    public int IndentSize()
    {
        return indentSize;
    }

    public void IndentSize(int value)
    {
        indentSize = value;
    }

    public string ReturnTypeWrapper
    {
        get
        {
            return returnTypeWrapper;
        }
        set
        {
            returnTypeWrapper = value;
        }
    }

    public bool EmitDocComments()
    {
        return emitDocComments;
    }

    public void EmitDocComments(bool value)
    {
        emitDocComments = value;
    }

    public string ClientSuffix
    {
        get
        {
            return clientSuffix;
        }
        set
        {
            clientSuffix = value;
        }
    }

    public string DefaultServiceName()
    {
        return defaultServiceName;
    }

    public void DefaultServiceName(string value)
    {
        defaultServiceName = value;
    }

    public bool GenerateComments()
    {
        return generateComments;
    }

    public void GenerateComments(bool value)
    {
        generateComments = value;
    }
}
