/*
 * Fetches a document's text over HTTP through one HttpClient with a 30-second timeout; ReadAsync
 * returns the response body as a string, and Dispose releases the client.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using App.OpenApi.Models;

namespace App.OpenApi.Filters;

internal class HttpStringClient : IHttpDocumentReader, IDisposable
{
    private readonly HttpClient httpClient;

    public HttpStringClient()
    {
        this.httpClient = new HttpClient()
        {
            Timeout = TimeSpan.FromSeconds(30)
        };
    }

    public Task<string> ReadAsync(string requestPath)
    {
        return this.httpClient.GetStringAsync(requestPath);
    }

    public void Dispose()
    {
        this.httpClient?.Dispose();
    }
}
