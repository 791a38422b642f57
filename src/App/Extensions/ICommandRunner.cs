/*
 * An interface with no members, usable only as a type marker.
 */
using System;
using Annotations;

namespace App.Extensions
{
    internal interface ICommandRunner
    {
    }
}
