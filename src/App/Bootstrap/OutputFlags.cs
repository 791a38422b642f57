/*
 * Records which kinds of generated output are switched on: models, clients, services and tests,
 * each read and set through a pair of same-named methods. A new instance starts with every flag
 * false, and CreateDefault gives the usual mix.
 */
#nullable disable
using EvteNia.Http.Shared;

namespace App.Bootstrap;

internal class OutputFlags
{
    private bool includeModels;
    private bool includeClients;
    private bool includeServices;
    private bool includeTests;

    public bool IncludeModels()
    {
        return includeModels;
    }

    public void IncludeModels(bool value)
    {
        includeModels = value;
    }

    public bool IncludeClients()
    {
        return includeClients;
    }

    public void IncludeClients(bool value)
    {
        includeClients = value;
    }

    public bool IncludeServices()
    {
        return includeServices;
    }

    public void IncludeServices(bool value)
    {
        includeServices = value;
    }

    public bool IncludeTests()
    {
        return includeTests;
    }

    public void IncludeTests(bool value)
    {
        includeTests = value;
    }

    /// <summary>
    /// Turns on models, clients and services and sets tests to false explicitly, so the result does
    /// not depend on the field's default.
    /// </summary>
    public static OutputFlags CreateDefault()
    {
        OutputFlags outputFlags = new OutputFlags();
        outputFlags.IncludeModels(true);
        outputFlags.IncludeClients(true);
        outputFlags.IncludeServices(true);
        outputFlags.IncludeTests(false);
        return outputFlags;
    }
}
