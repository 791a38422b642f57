namespace App.OpenApi.Filters;

using System;
using System.Linq;
using System.Text;
using Annotations;


internal class CodeFormatter : FormatterBase
{

    /// <summary>
    /// Two spaces per level. A negative level throws ArgumentOutOfRangeException from the string
    /// constructor.
    /// </summary>
    public string Indent(int level)
    {
        return new String(' ', level * 2);
    }
    
    /// <summary>
    /// Splits TypeScript methods whose non-empty body is written on a single line
    /// into separate lines for the header, the body and the closing brace.
    /// </summary>
    private string SplitInlineBodies(string script)
    {
        string[] lines = script.Split('\n');
        StringBuilder sb = new StringBuilder();
        foreach (string line in lines)
        {
            string trimmedLine = line.Trim();
            
            // Если строка содержит и открывающую и закрывающую фигурную скобку,
            // проверим, не является ли это методом с телом в одной строке
            if (trimmedLine.Contains("{") && trimmedLine.Contains("}"))
            {
                // Проверяем что это не шаблонная строка TypeScript
                int braceIndex = trimmedLine.IndexOf('{');
                // Only the first "{" is checked, so a "${" later in the line does not prevent a
                // split.
                if (braceIndex > 0 && trimmedLine[braceIndex - 1] == '$')
                {
                    // Это шаблонная строка, не разделяем ее
                    sb.Append(line);
                    sb.Append("\n");
                    continue;
                }
                
                // Проверяем не является ли строка комментарием
                if (trimmedLine.StartsWith("*") || trimmedLine.StartsWith("/**") || 
                    trimmedLine.Contains("@param") || trimmedLine.Contains("@returns") || 
                    trimmedLine.Contains("@type"))
                {
                    // Это комментарий, не разделяем его
                    sb.Append(line);
                    sb.Append("\n");
                    continue;
                }
                
                // Проверяем не является ли строка свойством интерфейса с типом объекта
                if (trimmedLine.Contains(":") && 
                    !trimmedLine.Contains("()") && 
                    !trimmedLine.Contains("Observable") && 
                    !trimmedLine.Contains("Promise"))
                {
                    // Это возможно свойство интерфейса с типом объекта
                    // Не разделяем такие строки
                    sb.Append(line);
                    sb.Append("\n");
                    continue;
                }
                
                // Ищем метод с непустым телом
                int firstBrace = trimmedLine.IndexOf('{');
                int lastBrace = trimmedLine.LastIndexOf('}');
                
                // Проверяем, что это действительно метод/функция, а не объект
                bool isMethod = false;
                // trimmedLine has no trailing whitespace, so this passes only when the last "}" is
                // the final character.
                if (lastBrace == trimmedLine.Length - 1 || (lastBrace < trimmedLine.Length - 1 && trimmedLine.Substring(lastBrace + 1).Trim() == ""))
                {
                    string beforeBrace = trimmedLine.Substring(0, firstBrace);
                    // Requires a parameter list before the first "{", which separates "run() {
                    // go(); }" from "x = { a }".
                    if (beforeBrace.Contains("(") && beforeBrace.Contains(")"))
                    {
                        isMethod = true;
                    }
                }
                
                if (!isMethod)
                {
                    // Если это не метод, просто добавляем строку без обработки
                    sb.Append(line);
                    sb.Append("\n");
                    continue;
                }
                
                // Если есть код между скобками, разделяем строку на три части
                if (lastBrace > firstBrace + 1)
                {
                    // Only the outermost pair is split. "f() { if (x) { y(); } }" yields the body
                    // line "if (x) { y(); }", which is not split again.
                    string innerContent = trimmedLine.Substring(firstBrace + 1, lastBrace - firstBrace - 1).Trim();
                    
                    // Если внутреннее содержимое не пустое
                    if (!string.IsNullOrWhiteSpace(innerContent))
                    {
                        string beforeFirstBrace = trimmedLine.Substring(0, firstBrace).TrimEnd();
                        string afterLastBrace = lastBrace < trimmedLine.Length - 1 ? 
                            trimmedLine.Substring(lastBrace + 1).Trim() : string.Empty;
                        
                        // Добавляем первую строку
                        sb.Append(beforeFirstBrace);
                        sb.Append(" {");
                        sb.Append("\n");
                        
                        // Добавляем внутренний код
                        sb.Append(innerContent);
                        sb.Append("\n");
                        
                        // Добавляем закрывающую скобку
                        sb.Append("}");
                        
                        // Если после скобки что-то есть (например, ";" или "()")
                        if (!string.IsNullOrEmpty(afterLastBrace))
                        {
                            sb.Append(" ");
                            sb.Append(afterLastBrace);
                        }
                        
                        sb.Append("\n");
                        continue;
                    }
                }
            }
            
            // Если не нужно разделять строку, добавляем как есть
            sb.Append(line);
            sb.Append("\n");
        }
        
        // Удаляем лишний перенос строки в конце
        string result = sb.ToString();
        // Splitting text that ends in "\n" leaves a trailing empty element, so "a\n" becomes
        // "a\n\n" here and one "\n" is dropped. The result always ends with "\n", even for input
        // "a".
        if (result.EndsWith("\n\n"))
        {
            result = result.Substring(0, result.Length - 1);
        }
        
        return result;
    }

    public string Format(string script, bool compact)
    {
        script = SplitInlineBodies(script); // Предварительная обработка скрипта
        
        int currentIndent = 0;
        StringBuilder sb = new StringBuilder();
        
        // Базовый отступ - используется только если compact = false
        string baseIndent = compact ? string.Empty : "  ";
        
        // Разделяем скрипт на строки и обрабатываем каждую
        var lines = script.Split('\n').Select(line => 
        {
            // Если compact = true, не добавляем базовый отступ, просто оставляем строку как есть
            if (compact) {
                return line; // Оставляем строку без изменений
            } else {
                // Non-compact mode discards each line's own indentation, and all depth comes from
                // the bracket counting below, on top of a two-space base.
                return baseIndent + line.Trim(); // Добавляем базовый отступ
            }
        }).ToList();
        
        for (int i = 0; i < lines.Count; i++)
        {
            var line = lines[i];
            
            // Если compact = true, пропускаем только полностью пустые строки
            // Не удаляем пробелы
            if (compact)
            {
                if (string.IsNullOrEmpty(line.Trim()))
                    continue;
            }
            else
            {
                // Для обычного режима пропускаем строки с пробелами
                if (string.IsNullOrWhiteSpace(line))
                    continue;
            }
            
            // Вычисляем отступ для текущей строки на основе количества закрывающих скобок подряд в её начале
            string trimmedLine = line.TrimStart();
            string trimmedLineEnd = line.TrimEnd();
            
            // Проверяем, начинается ли строка с закрывающей скобки
            bool isClosingBraceLine = false;
            int consecutiveClosingBraces = 0;
            
            // The loop below would stop at "(" and count "})()" as two closers, so it is forced to
            // one level.
            if (trimmedLine.StartsWith("})()"))
            {
                isClosingBraceLine = true;
                consecutiveClosingBraces = 1;
            }
            else if (trimmedLine == "));" || trimmedLine.StartsWith("));"))
            {
                isClosingBraceLine = true;
                consecutiveClosingBraces = 1;
            }
            else if (trimmedLine.StartsWith("}") || trimmedLine.StartsWith(")"))
            {
                isClosingBraceLine = true;
                
                // Считаем сколько всего идет подряд закрывающих скобок
                foreach (char c in trimmedLine)
                {
                    if (c == '}' || c == ')')
                    {
                        consecutiveClosingBraces++;
                    }
                    else if (c != ';' && c != ',' && !char.IsWhiteSpace(c))
                    {
                        // Если встретили какой-то другой символ, заканчиваем подсчет
                        break;
                    }
                }
            }
            
            // Уменьшаем отступ для строк с закрывающими скобками
            if (isClosingBraceLine)
            {
                // Lowering the level before the line is written puts a closing bracket at the
                // depth of the line that opened its block. The level never goes below zero.
                currentIndent -= consecutiveClosingBraces;
                if (currentIndent < 0) currentIndent = 0;
            }
            
            // Если текущий отступ равен 0, просто добавляем строку
            if (currentIndent == 0)
            {
                if (compact)
                {
                    // В режиме compact=true - вставляем с сохранением пробелов строк
                    if (i == lines.Count - 1 && line.Contains("}"))
                    {
                        // Для последней строки если содержит закрывающую скобку - добавляем новую строку перед ней
                        sb.AppendLine();
                        sb.Append(line);
                    }
                    else
                    {
                        // Все остальные строки добавляем как есть, сохраняя любые пробелы
                        sb.Append(line);
                    }
                }
                else
                {
                    sb.Append("\r\n" + line);
                }
                
                // Добавляем отступ для следующей строки, если текущая заканчивается открывающей скобкой
                if (trimmedLineEnd.EndsWith("{") || trimmedLineEnd.EndsWith("("))
                {
                    currentIndent++;
                }
            }
            else
            {
                // Формируем строку с нужным отступом
                string indentedLine = baseIndent;
                // Each level adds two spaces after the base indent, so level 2 in non-compact mode
                // gives six spaces.
                for (int j = 0; j < currentIndent; j++)
                {
                    indentedLine += "  ";
                }
                
                // Добавляем строку с отступом
                sb.Append("\r\n" + indentedLine + trimmedLine);
                
                // Логика изменения отступа для следующей строки
                if (!isClosingBraceLine) // Если это не строка с закрывающей скобкой
                {
                    // Считаем сбалансированность для текущей строки
                    int openBraces = line.Count(c => c == '{');
                    int closeBraces = line.Count(c => c == '}');
                    int openParens = line.Count(c => c == '(');
                    int closeParens = line.Count(c => c == ')');
                    
                    // Brackets inside strings and comments are counted too. A positive balance
                    // never adds a level by itself: "x = f(a" leaves the level as it is, and
                    // "foo(a, {" adds only one.
                    int balance = (openBraces - closeBraces) + (openParens - closeParens);
                    
                    // Если в текущей строке есть лишние закрывающие скобки, уменьшаем отступ перед следующей строкой
                    if (balance < 0)
                    {
                        currentIndent += balance;
                        if (currentIndent < 0) currentIndent = 0;
                    }
                    // Иначе проверяем открывающие скобки в конце строки для увеличения отступа
                    else if (trimmedLineEnd.EndsWith("{") || trimmedLineEnd.EndsWith("("))
                    {
                        currentIndent++;
                    }
                }
                // Для строк с закрывающими скобками отступ уже был уменьшен до форматирования
                // Но нужно проверить, не открывается ли новый блок после закрывающей скобки
                else if (trimmedLineEnd.EndsWith("{") || trimmedLineEnd.EndsWith("("))
                {
                    currentIndent++;
                }
            }
        }
        
        return sb.ToString();
    }
    /// <summary>
    /// Matches the "\r\n" that Format writes before each line.
    /// </summary>
    public string NewLine() => "\r\n";
}
