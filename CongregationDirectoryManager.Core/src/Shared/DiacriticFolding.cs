/*
 * Gives case- and diacritic-insensitive matching for Polish text, plus word-level title casing.
 * Fold maps each character to exactly one character, so the output is as long as the input. It
 * lowercases the text and strips the Polish diacritics. Contains folds both sides before an
 * ordinal substring search.
 */
using System.Buffers;

namespace CongregationDirectoryManager.Core.Shared;

public static class DiacriticFolding
{
    public static string Fold(string? value)
    {
        if (string.IsNullOrEmpty(value)) return "";
        return string.Create(value.Length, value, (Span<char> dest, string src) =>
        {
            for (int i = 0; i < src.Length; i++) dest[i] = FoldChar(src[i]);
        });
    }

    public static bool Contains(string? haystack, string? needle)
    {
        // A null or empty needle matches anything, even a null haystack.
        if (string.IsNullOrEmpty(needle)) return true;
        if (string.IsNullOrEmpty(haystack)) return false;
        return Fold(haystack).Contains(Fold(needle), StringComparison.Ordinal);
    }

    public static string ToTitleCase(this string? value)
    {
        if (string.IsNullOrEmpty(value)) return value!;
        // Only ' ' splits words, so runs of spaces collapse to one and outer spaces drop, while
        // tabs stay inside words.
        var words = value.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        return string.Join(" ", words.Select(TitleCaseWord));
    }

    private static string TitleCaseWord(string word)
    {
        return string.Create(word.Length, word, (Span<char> dest, string src) =>
        {
            bool upperNext = true;
            for (int i = 0; i < src.Length; i++)
            {
                char ch = src[i];
                dest[i] = upperNext ? char.ToUpperInvariant(ch) : char.ToLowerInvariant(ch);
                // A letter after an apostrophe or a hyphen is capitalized too, so
                // "o'neil-kowalska" becomes "O'Neil-Kowalska".
                upperNext = ch == '\'' || ch == '-';
            }
        });
    }

    /// <summary>
    /// ASCII capitals are matched before the Polish cases. Any other character falls back to
    /// invariant lowercasing, so accents outside the listed letters are kept.
    /// </summary>
    private static char FoldChar(char c) => c switch
    {
        >= 'A' and <= 'Z' => (char)(c + ('a' - 'A')),
        'Ą' or 'ą' => 'a',
        'Ć' or 'ć' => 'c',
        'Ę' or 'ę' => 'e',
        'Ł' or 'ł' => 'l',
        'Ń' or 'ń' => 'n',
        'Ó' or 'ó' => 'o',
        'Ś' or 'ś' => 's',
        'Ź' or 'ź' => 'z',
        'Ż' or 'ż' => 'z',
        >= 'a' and <= 'z' => c,
        _ => char.ToLowerInvariant(c)
    };
}
