using System;

namespace Annotations
{
    /// <summary>
    /// 식별자로 그대로 사용할 수 없는 문자열을 사용 가능한 이름으로 변환하는 유틸리티 클래스입니다.
    /// </summary>
    internal static class Sanitizer
    {
        /// <summary>
        ///  주어진 문자열에서 부등호(예: &lt;=, &gt;=, &lt;, &gt;) 기호가 존재하는 경우 이를 영어 명칭으로 대체하여 수정된 문자열을 반환합니다.
        /// </summary>
        public static string SpellOutComparisons(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return input ?? string.Empty;

            // The two-character operators must be replaced first; otherwise "<=" would become
            // "LessThan=".
            return input.Replace("<=", "LessThanOrEqual")
                        .Replace(">=", "GreaterThanOrEqual")
                        .Replace("<", "LessThan")
                        .Replace(">", "GreaterThan");
        }

        /// <summary>
        /// 주어진 문자열에서 공백, 괄호 등 기호를 지정한 문자로 대체하여 수정된 문자열을 반환합니다.
        /// </summary>
        /// <param name="input">원본 문자열</param>
        /// <param name="replacement">공백, 괄호 등 기호를 대체할 문자 (기본값: '_')</param>
        /// <returns>기호가 대체된 문자열</returns>
        public static string ReplaceSymbols(string input, char replacement = '_')
        {
            // Null becomes empty, and whitespace-only input is returned as it is, so a blank name
            // keeps its spaces.
            if (string.IsNullOrWhiteSpace(input))
                return input ?? string.Empty;

            string rep = replacement.ToString();
            // Each symbol becomes one replacement character, so "a.b(c)" gives "a_b_c_" and the
            // length is unchanged.
            return input.Replace(" ", rep)
                        .Replace("[", rep)
                        .Replace("]", rep)
                        .Replace("(", rep)
                        .Replace(")", rep)
                        .Replace("{", rep)
                        .Replace("}", rep)
                        .Replace("+", rep)
                        .Replace("*", rep)
                        .Replace(".", rep)
                        .Replace(":", rep)
                        .Replace("/", rep)
                        .Replace("\\", rep)
                        .Replace("~", rep)
                        .Replace("!", rep)
                        .Replace("?", rep)
                        .Replace("#", rep)
                        .Replace("%", rep)
                        .Replace("^", rep)
                        .Replace("&", rep)
                        .Replace("=", rep)
                        .Replace("|", rep)
                        .Replace(",", rep)
                        .Replace(";", rep)
                        .Replace("'", rep)
                        .Replace("\"", rep)
                        .Replace("`", rep);
        }

        /// <summary>
        /// 문자열이 단항 연산자(예: +, -)로 시작하고 그 뒤에 숫자가 오는 경우,
        /// 해당 기호를 영어 단어(plus, minus)로 대체하여 수정된 문자열을 반환합니다.
        /// </summary>
        public static string SpellOutSign(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return input ?? string.Empty;

            // Only a sign followed directly by a digit is spelled out: "+1" gives "plus1", while
            // "+" or "+a" stay unchanged.
            if (input.Length >= 2)
            {
                if (input.StartsWith("+") && char.IsDigit(input[1]))
                {
                    return "plus" + input.Substring(1);
                }
                if (input.StartsWith("-") && char.IsDigit(input[1]))
                {
                    return "minus" + input.Substring(1);
                }
            }

            return input;
        }

        /// <summary>
        /// 메서드 매개변수명을 C# 명명 규칙에 맞도록 정제합니다.
        /// 1. 문자열이 비어있으면 "param"을 반환합니다.
        /// 2. 문자열의 맨 앞자리가 숫자인 경우(예: "3name"), 앞에 접두어(기본값: 언더바)를 붙여 숫자로 시작하지 않게 합니다("_3name").
        /// 3. 그 외에는 원본을 반환합니다.
        /// </summary>
        public static string PrefixDigitStart(string input, string prefixOnStartNumber = "_")
        {
            // Blank input gets a fixed fallback name, unlike the other methods, which return it
            // empty or unchanged.
            if (string.IsNullOrWhiteSpace(input))
                return "param";

            if (input.Length > 0 && char.IsDigit(input[0]))
            {
                // C#에서 메서드 인자명 앞자리가 숫자일 수 없으므로 접두어를 맨 앞에 붙입니다.
                return prefixOnStartNumber + input;
            }

            return input;
        }

        /// <summary>
        /// 주어진 문자열의 맨 앞에 있는 '@' 기호를 모두 제거하고 정제된 문자열을 반환합니다.
        /// </summary>
        public static string TrimAtSign(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return input ?? string.Empty;

            // Every leading '@' is removed ("@@x" gives "x"); an '@' later in the string is kept.
            return input.TrimStart('@');
        }
    }
}
