/*
 * Describes one named item, tied either to a Type or to an ExtensionResult context, with an
 * optional callback taking a string. The two constructors set one or the other, never both, so the
 * field that was not passed keeps its default.
 */
#nullable enable
using System;
using Builders;

namespace Annotations;

internal class ItemInfo
{
    private string _identifier;
    private Type _type;
    private ExtensionResult _context;

    public string Name
    {
        get =>
            this._identifier;
        set =>
            this._identifier = value;
    }

    public Type TargetType
    {
        get =>
            this._type;
        set =>
            this._type = value;
    }

    public ExtensionResult Context
    {
        get =>
            this._context;
        set =>
            this._context = value;
    }

    /// <summary>
    /// Auto-property; stays null when a constructor receives no callback.
    /// </summary>
    public Action<string>? PostResolutionCallback { get; set; }

    public ItemInfo(string identifier, Type type, Action<string>? postResolutionCallback = null)
    {
        this.Name = identifier;
        this.TargetType = type;
        this.PostResolutionCallback = postResolutionCallback;
    }

    /// <summary>
    /// Leaves TargetType at its default null, so code reading an item made here should use Context
    /// instead.
    /// </summary>
    public ItemInfo(string identifier, ExtensionResult context, Action<string>? postResolutionCallback = null)
    {
        this.Name = identifier;
        this.Context = context;
        this.PostResolutionCallback = postResolutionCallback;
    }
}
