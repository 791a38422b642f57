/*
 * Builds JavaScript expression strings that read a named value from an `options` object.
 * HasRequiredOptions decides whether the object must exist, and GetOptionalMarker turns that into
 * "?" or an empty marker. The two builder methods then place that marker after `options`.
 */
using System.Linq;
using Abstractions;

namespace App.Bootstrap;

/// <summary>
/// Builds the expressions used to read values from an operation's options object.
/// </summary>
internal static class OptionsAccessHelper
{
    public static bool HasRequiredOptions(OperationParameters parameters)
    {
        // A null or ungrouped parameter set counts as having no required options, so callers get
        // the "?" marker.
        if (parameters == null || !parameters.GetIsGrouped())
            return false;

        if (parameters.GetRequiredCount() > 0)
            return true;

        if (parameters.GetGroupedParameters() != null)
        {
            // This still applies when the required count is zero: any grouped parameter flagged as
            // required makes options mandatory.
            if (parameters.GetGroupedParameters().Any(p => p.GetIsRequired()))
                return true;
        }

        return false;
    }

    public static string GetOptionalMarker(OperationParameters parameters)
    {
        if (!HasRequiredOptions(parameters))
            return "?";
        return "";
    }

    public static string GetOptionAccessor(string name, OperationParameters parameters)
    {
        string marker = GetOptionalMarker(parameters);
        // For example, name "limit" with no required options gives "options?.limit", and with
        // required options gives "options.limit".
        return "options" + marker + "." + name;
    }

    public static string GetOptionDefinedCheck(string name, OperationParameters parameters)
    {
        string marker = GetOptionalMarker(parameters);
        return "typeof options" + marker + "." + name + " !== 'undefined'";
    }
}
