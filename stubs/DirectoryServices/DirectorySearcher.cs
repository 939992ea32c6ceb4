// Stand-in for System.DirectoryServices.DirectorySearcher / SearchResult / ResultPropertyCollection /
// ResultPropertyValueCollection (Active Directory): searches the entries of the directory file that
// DirectoryEntry binds to. Filters: (attribute=value) terms, joined by (&...), with \XX escapes.
using System.Collections;
using System.Collections.Specialized;
using System.Text;

namespace System.DirectoryServices;

public class DirectorySearcher : IDisposable
{
    public DirectorySearcher(DirectoryEntry searchRoot)
    {
        SearchRoot = searchRoot;
    }

    public DirectoryEntry SearchRoot { get; set; }

    public string Filter { get; set; } = "(objectClass=*)";

    public StringCollection PropertiesToLoad { get; } = new();

    public SearchResult FindOne()
    {
        List<Dictionary<string, object[]>> entries = SearchRoot.Bind();
        Func<Dictionary<string, object[]>, bool> match = Parse(Filter.Trim(), out int end);
        if (end != Filter.Trim().Length)
        {
            throw new ArgumentException("The search filter is invalid.");
        }

        Dictionary<string, object[]> found = entries.FirstOrDefault(match);
        if (found == null)
        {
            return null;
        }
        ResultPropertyCollection properties = new();
        foreach (KeyValuePair<string, object[]> attribute in found)
        {
            if (PropertiesToLoad.Count == 0 || PropertiesToLoad.Cast<string>().Contains(attribute.Key, StringComparer.OrdinalIgnoreCase))
            {
                properties.Add(attribute.Key, attribute.Value);
            }
        }
        return new SearchResult(properties);
    }

    public void Dispose()
    {
    }

    /// <summary>
    /// Only (attribute=value) terms and (&amp;...) are parsed. LDAP's | and ! and its &gt;=, &lt;=
    /// and ~= terms are not supported. A * matches any value only when it is the whole value,
    /// whereas Active Directory also accepts substring terms such as (cn=ab*). An attribute missing
    /// from an entry never matches.
    /// </summary>
    private static Func<Dictionary<string, object[]>, bool> Parse(string filter, out int end)
    {
        if (filter.Length < 2 || filter[0] != '(')
        {
            throw new ArgumentException("The search filter is invalid.");
        }
        if (filter[1] == '&')
        {
            List<Func<Dictionary<string, object[]>, bool>> terms = new();
            int position = 2;
            while (position < filter.Length && filter[position] == '(')
            {
                terms.Add(Parse(filter[position..], out int length));
                position += length;
            }
            if (position >= filter.Length || filter[position] != ')')
            {
                throw new ArgumentException("The search filter is invalid.");
            }
            end = position + 1;
            return entry => terms.All(term => term(entry));
        }

        int close = filter.IndexOf(')');
        int equals = filter.IndexOf('=');
        if (close < 0 || equals < 0 || equals > close)
        {
            throw new ArgumentException("The search filter is invalid.");
        }
        string attribute = filter[1..equals];
        string value = Unescape(filter[(equals + 1)..close]);
        end = close + 1;
        return entry => entry.TryGetValue(attribute, out object[] values)
            && (value == "*" || values.Any(item => string.Equals(item as string, value, StringComparison.OrdinalIgnoreCase)));
    }

    private static string Unescape(string value)
    {
        StringBuilder text = new();
        for (int i = 0; i < value.Length; i++)
        {
            if (value[i] == '\\' && i + 2 < value.Length)
            {
                text.Append((char)Convert.ToInt32(value.Substring(i + 1, 2), 16));
                i += 2;
            }
            else
            {
                text.Append(value[i]);
            }
        }
        return text.ToString();
    }
}

public class SearchResult
{
    internal SearchResult(ResultPropertyCollection properties)
    {
        Properties = properties;
    }

    public ResultPropertyCollection Properties { get; }
}

public class ResultPropertyCollection : DictionaryBase
{
    public ResultPropertyValueCollection this[string name] =>
        (ResultPropertyValueCollection)Dictionary[name.ToLowerInvariant()] ?? new ResultPropertyValueCollection(Array.Empty<object>());

    public ICollection PropertyNames => Dictionary.Keys;

    internal void Add(string name, object[] values) => Dictionary.Add(name.ToLowerInvariant(), new ResultPropertyValueCollection(values));
}

public class ResultPropertyValueCollection : ReadOnlyCollectionBase
{
    internal ResultPropertyValueCollection(object[] values)
    {
        InnerList.AddRange(values);
    }

    public object this[int index] => InnerList[index];
}
