/*
 * Carries a class name behind IHttpClientClass, throwing ArgumentNullException when it is null.
 */
#nullable disable
using System;
using EvteNia.Http.Shared;

namespace App.Codegen;

internal class HttpClientClass : IHttpClientClass
{
    private readonly string name;

    public string Name => name;

    public HttpClientClass(string name)
    {
        this.name = name ?? throw new ArgumentNullException("name");
    }
}
