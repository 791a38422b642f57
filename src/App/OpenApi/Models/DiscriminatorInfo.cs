/*
 * Holds an optional summary and a string-to-string extension map; GetExtensions returns the live
 * dictionary, and SetExtensions swaps in the caller's own instance.
 */
using System.Collections.Generic;

namespace App.OpenApi.Models;

internal partial class DiscriminatorInfo
{
    public string? Summary { get; set; }

    private Dictionary<string, string> _extensions = new Dictionary<string, string>();

    public Dictionary<string, string> GetExtensions()
    {
        return this._extensions;
    }

    public void SetExtensions(Dictionary<string, string> extensions)
    {
        this._extensions = extensions;
    }
}
