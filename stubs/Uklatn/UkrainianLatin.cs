// Stand-in for paiv.uklatn.UkrainianLatin (the uklatn package): Ukrainian Cyrillic to Latin script by
// DSTU 9112:2021 system B (ASCII letters only); characters that are not Ukrainian letters pass unchanged.
namespace paiv.uklatn;

public class UkrainianLatin
{
    public enum Table
    {
        DSTU_9112_B
    }

    private const string Vowels = "аеєиіїоуюя";

    private static readonly Dictionary<char, string> SystemB = new()
    {
        ['а'] = "a", ['б'] = "b", ['в'] = "v", ['г'] = "gh", ['ґ'] = "g", ['д'] = "d", ['е'] = "e", ['є'] = "je",
        ['ж'] = "zh", ['з'] = "z", ['и'] = "y", ['і'] = "i", ['ї'] = "ji", ['й'] = "j", ['к'] = "k", ['л'] = "l",
        ['м'] = "m", ['н'] = "n", ['о'] = "o", ['п'] = "p", ['р'] = "r", ['с'] = "s", ['т'] = "t", ['у'] = "u",
        ['ф'] = "f", ['х'] = "kh", ['ц'] = "c", ['ч'] = "ch", ['ш'] = "sh", ['щ'] = "shch", ['ь'] = "j", ['ю'] = "ju",
        ['я'] = "ja", ['’'] = "'", ['ʼ'] = "'"
    };

    /// <summary>
    /// The table argument is never read and only system B is produced, whereas the uklatn package
    /// picks its transliteration table by this argument.
    /// </summary>
    public string Encode(string text, Table table)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }

        System.Text.StringBuilder latin = new();
        for (int i = 0; i < text.Length; i++)
        {
            char letter = char.ToLowerInvariant(text[i]);
            if (!SystemB.TryGetValue(letter, out string value))
            {
                latin.Append(text[i]);
                continue;
            }
            char previous = i > 0 ? char.ToLowerInvariant(text[i - 1]) : '\0';
            bool afterLetter = SystemB.ContainsKey(previous) && previous != '’' && previous != 'ʼ';
            if (letter == 'ь' && !afterLetter)
            {
                value = "hj";
            }
            else if ((previous == 'ь' && "аеіу".Contains(letter))
                || (letter == 'й' && afterLetter && previous != 'ь' && !Vowels.Contains(previous)))
            {
                value = "'" + value;
            }

            if (char.IsUpper(text[i]))
            {
                bool nextUpper = i + 1 < text.Length && char.IsUpper(text[i + 1]);
                bool nextLetter = i + 1 < text.Length && char.IsLetter(text[i + 1]);
                bool previousUpper = i > 0 && char.IsUpper(text[i - 1]);
                value = nextUpper || (!nextLetter && previousUpper)
                    ? value.ToUpperInvariant()
                    : value.Length > 0 && value[0] == '\'' ? "'" + char.ToUpperInvariant(value[1]) + value[2..] : char.ToUpperInvariant(value[0]) + value[1..];
            }
            latin.Append(value);
        }
        return latin.ToString();
    }
}
