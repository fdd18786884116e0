// Replacement for FySystem's extension methods (FySystem is served by no registry).
using System.Collections.Generic;

namespace FySystem.Extension
{
    public static class FyExtension
    {
        public static bool IsNullOrEmpty<T>(this ICollection<T>? list) => list == null || list.Count == 0;

        public static string NVL(this string? value, string defaultValue) => value ?? defaultValue;
    }
}
