/*
 * Checks ToKebabCase: XMLParser splits into xml-parser, spaces and underscores become dashes, and
 * a trailing underscore stays a dash.
 */
using App.Bootstrap;
using Xunit;

namespace EvteNia.TypeScript.OpenApi.React.Tests
{
    public class NamingRuleTests
    {
        [Theory]
        [InlineData("XMLParser", "xml-parser")]
        [InlineData("userId", "user-id")]
        [InlineData("pet store_API", "pet-store-api")]
        [InlineData("name_", "name-")]
        public void KebabCaseSplitsWordsAndAcronyms(string input, string expected)
        {
            Assert.Equal(expected, KebabCaseHelper.ToKebabCase(input));
        }
    }
}
