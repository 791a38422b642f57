/*
 * Joins two path segments with forward slashes; if either is null or empty, the other is returned
 * unchanged.
 */
using System.IO;

namespace App.Extensions;

static class PathExtensions {
    public static string CombinePath(this string originPath, string path) {
        if (string.IsNullOrEmpty(originPath)) {
            return path;
        }
        if (string.IsNullOrEmpty(path)) {
            return originPath;
        }
        return Path.Combine(originPath, path).Replace('\\', '/');
    }
}
