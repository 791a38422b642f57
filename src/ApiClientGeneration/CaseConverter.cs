/*
 * Converts tag names, dotted names and snake_case names into PascalCase identifiers. ToTypeName
 * chooses a path by separator: dotted names go to ConvertDotNotationToPascalCase, underscored
 * names go to ConvertSnakeCaseToPascalCase, and other names starting lowercase get their first
 * letter raised unless they are in a fixed keyword list. ToPascalName strips at most one trailing
 * suffix, splits on hyphens and underscores, and joins the pieces through CapitalizeWord. The
 * class keeps no state, so its methods can be called in any order.
 */
using System;
using System.Linq;
using Abstractions;

namespace ApiClientGeneration
{
    internal class CaseConverter : ICaseConverter
    {
        /// <summary>
        /// Lowers everything after the first letter only when the whole word is uppercase, so "PG"
        /// becomes "Pg". Any other word gets just its first letter raised.
        /// </summary>
        public string CapitalizeWord(string input)
        {
            if (string.IsNullOrEmpty(input))
                return input;
                
            // 如果已经是 PascalCase（自定义名称），直接返回
            if (input.Length > 1 && char.IsUpper(input[0]) && char.IsLower(input[1]))
                return input;
                
            // Digits are not uppercase, so "PG2" fails this test and is returned as "PG2". A
            // single lowercase letter like "a" becomes "A".
            if (input.All(char.IsUpper))
            {
                return char.ToUpper(input[0]) + input.Substring(1).ToLower();
            }
            else if (input.All(char.IsLower))
            {
                return char.ToUpper(input[0]) + input.Substring(1);
            }
            return char.ToUpper(input[0]) + input.Substring(1);
        }

        public string ToTypeName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;

            // 如果包含点分隔符，转换为 PascalCase
            if (name.Contains('.'))
            {
                // Dots are checked before underscores, so "a.b_c" takes the dotted path, and its
                // underscore part is handled inside ConvertToPascalCase.
                return ConvertDotNotationToPascalCase(name);
            }
            
            // 如果包含下划线分隔符，转换为 PascalCase
            if (name.Contains('_'))
            {
                return ConvertSnakeCaseToPascalCase(name);
            }
            
            // 对于普通的字符串，将第一个字母大写（内置类型关键字除外）
            if (char.IsLower(name[0]))
            {
                // Names that already start uppercase, or with a non-letter, fall through and are
                // returned unchanged.
                return CapitalizeUnlessBuiltInType(name);
            }

            return name;
        }

        /// <summary>
        /// 将 OpenAPI 标签名称转换为 PascalCase 名称
        /// </summary>
        /// <param name="tag">OpenAPI 标签，如 "Pg-Terminal"</param>
        /// <returns>PascalCase 名称，如 "PgTerminal"</returns>
        public string? ToPascalName(string tag)
        {
            // Returns null for empty input, whereas ToTypeName hands the same input back
            // unchanged.
            if (string.IsNullOrEmpty(tag))
                return null;

            // 移除常见的 API 后缀
            var cleanTag = tag;
            // Separator-prefixed suffixes come before bare "Api"/"API", and the break removes only
            // the first match. For example, "Pg-Terminal-Api" becomes "Pg-Terminal", and a tag of
            // exactly "Api" becomes an empty string.
            var suffixes = new[] { " API", " Api", " api", "-API", "-Api", "-api", "_API", "_Api", "_api", "Api", "API" };
            foreach (var suffix in suffixes)
            {
                if (cleanTag.EndsWith(suffix))
                {
                    cleanTag = cleanTag.Substring(0, cleanTag.Length - suffix.Length);
                    break;
                }
            }

            // 处理连字符或下划线分隔的标签 (Pg-Terminal -> PgTerminal)
            if (cleanTag.Contains("-") || cleanTag.Contains("_"))
            {
                // Empty pieces from doubled separators are dropped, so "Pg--Terminal" becomes
                // "PgTerminal". Spaces are not split on.
                var parts = cleanTag.Split(new[] { '-', '_' }, StringSplitOptions.RemoveEmptyEntries);
                // 每个部分首字母大写并连接
                return string.Join("", parts.Select(part => CapitalizeWord(part)));
            }

            // 简单标签直接转换
            return CapitalizeWord(cleanTag);
        }


        private string ConvertDotNotationToPascalCase(string dotNotation)
        {
            var parts = dotNotation.Split('.');
            // Only names with exactly two parts get special handling. For example, "a.b.c" becomes
            // "ABC".
            if (parts.Length == 2)
            {
                // 特殊处理常见的命名模式
                var context = parts[0]; // 如 "pTerminal", "fTerminal"
                var action = parts[1];  // 如 "getTerminalList", "updateTerminal"
                
                return ConvertWithSpecialHandling(context, action);
            }
            else
            {
                // 多于2个部分的情况，继续连接
                return string.Join("", parts.Select(part => ConvertToPascalCase(part)));
            }
        }

        private string ConvertWithSpecialHandling(string context, string action)
        {
            // 将 context 和 action 转换为 PascalCase
            var contextPascal = ConvertToPascalCase(context);
            var actionPascal = ConvertToPascalCase(action);
            
            // The raw context is compared before conversion, so "terminal.getList" yields
            // "TerminalGetListGetList".
            if (context == "terminal")
            {
                return contextPascal + actionPascal + actionPascal;
            }
            else if (context == "deleted_terminal")
            {
                // For example, "deleted_terminal.getList" yields "TerminalGetListDeletedGetList".
                // The converted context is not used on this path.
                return "Terminal" + actionPascal + "Deleted" + actionPascal;
            }
            
            // 通用情况：简单连接
            return contextPascal + actionPascal;
        }

        private string ConvertToPascalCase(string input)
        {
            // 如果包含下划线，按下划线分割并直接连接（不添加下划线）
            if (input.Contains('_'))
            {
                // Each underscore piece is lowercased after its first letter, so
                // "deleted_terminal" becomes "DeletedTerminal". Without underscores, only the
                // first character is raised, so "getTerminalList" becomes "GetTerminalList".
                var parts = input.Split('_');
                return string.Join("", parts.Select(part => ConvertSnakeCasePartToPascalCase(part)));
            }

            if (string.IsNullOrEmpty(input))
                return "";
            
            // 简单情况，直接大写首字母
            return char.ToUpper(input[0]) + input.Substring(1);
        }

        private string ConvertSnakeCaseToPascalCase(string snakeCase)
        {
            var parts = snakeCase.Split('_');
            // For example, "terminal_ID" becomes "TerminalId", while a mixed piece like
            // "TerminalId" is kept as it is.
            return string.Join("", parts.Select(part => CapitalizeUnlessMixed(part)));
        }

        private string ConvertSnakeCasePartToPascalCase(string part)
        {
            // 首字母大写，其余字母小写
            if (string.IsNullOrEmpty(part))
                return "";
                
            // ToLowerInvariant keeps the result independent of the current culture.
            return char.ToUpper(part[0]) + part.Substring(1).ToLowerInvariant();
        }

        private string CapitalizeUnlessMixed(string part)
        {
            if (string.IsNullOrEmpty(part))
                return "";

            // 如果已经是大写开头且其余部分含有小写字母（mixed case），保留原样
            if (char.IsUpper(part[0]) && part.Length > 1)
            {
                if (part.Skip(1).Any(char.IsLower))
                {
                    return part;
                }
            }

            // 否则将首字母大写，其余小写（如 TERMINALID -> Terminalid）
            return char.ToUpper(part[0]) + part.Substring(1).ToLowerInvariant();
        }

        private string CapitalizeUnlessBuiltInType(string name)
        {
            // These lowercase type keywords are kept as they are, so "string" stays "string" while
            // "order" becomes "Order".
            if (name == "any" || name == "string" || name == "number" || name == "boolean" || name == "void" || name == "never" || name == "unknown" || name == "object")
            {
                return name;
            }

            return char.ToUpper(name[0]) + name.Substring(1);
        }
    }
}
