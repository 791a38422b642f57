namespace App.OpenApi.Filters;

using System;
using System.Text;
using Annotations;


internal class DocCommentFormatter : DocFormatterBase
{

    public string FormatComment(string comment, string context)
    {
        if (string.IsNullOrWhiteSpace(comment))
        {
            return string.Empty;
        }

        return FormatComment(comment);
    }

    /// <summary>
    /// Форматирует комментарий для TypeScript, используя стиль JSDoc
    /// </summary>
    public string FormatComment(string comment)
    {
        if (string.IsNullOrWhiteSpace(comment))
        {
            return string.Empty;
        }

        // Экранирование символов, которые могут вызывать проблемы в комментариях
        comment = comment.Replace("/*", "/\\*").Replace("*/", "*\\/");

        // Разделяем комментарий на строки
        string[] lines = comment.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
        
        // Если только одна строка, форматируем как однострочный JSDoc-комментарий
        if (lines.Length == 1)
        {
            return $"/** {comment.Trim()} */";
        }
        
        // Для многострочных комментариев
        StringBuilder sb = new StringBuilder();
        // A trailing line break still makes the comment multi-line: "abc\n" gives "abc" and a
        // blank " *" line. AppendLine uses Environment.NewLine, so the separator depends on the
        // platform.
        sb.AppendLine("/**");
        
        foreach (var line in lines)
        {
            // Убираем пробелы по краям строки
            string cleanLine = line.Trim();
            
            // Добавляем строку комментария
            if (!string.IsNullOrEmpty(cleanLine))
            {
                sb.AppendLine($" * {cleanLine}");
            }
            else
            {
                sb.AppendLine(" *");
            }
        }
        
        sb.Append(" */");
        
        return sb.ToString();
    }
}
