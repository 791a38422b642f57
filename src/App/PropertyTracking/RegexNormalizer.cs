/*
 * Normalizes names by applying each registered replacement rule in turn as a regex substitution,
 * then passing the result to the text sink and returning what the sink returns. Null or empty
 * names return an empty string without reaching the sink.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Annotations;
using App.Extensions;

namespace App.PropertyTracking;

class RegexNormalizer : IStringNormalizer
{
    private readonly ContextRegistration _contextRegistration;
    private readonly TextSink _textSink;

    public RegexNormalizer(
        ContextRegistration contextRegistration,
        TextSink textSink)
    {
        _contextRegistration = contextRegistration;
        _textSink = textSink;
    }

    public string Normalize(string name)
    {
        // The single-argument overload always applies the replacement rules.
        return this.Normalize(name, needRegex: true);
    }

    public string Normalize(string name, bool needRegex)
    {
        if (string.IsNullOrEmpty(name))
            return string.Empty;

        // Aggregate feeds each rule's output into the next, so rule order matters. Rule names are
        // used as regex patterns and aliases as replacement strings.
        var attributeUsedName = needRegex
            ? _contextRegistration.GetReplacements().Aggregate(name, (source, rule) => Regex.Replace(source, rule.GetName(), rule.GetAlias()))
            : name;

        return _textSink.Write(attributeUsedName);
    }
}
