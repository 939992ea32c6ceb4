// Stand-in for System.DirectoryServices.DirectoryEntry / AuthenticationTypes / DirectoryServicesCOMException
// (Active Directory). The "server" is a JSON directory file: the environment variable DIRECTORY_FILE,
// else directory.json in the application's base directory. Format:
// { "users": [ { "password": "..", "sAMAccountName": "..", "givenName": "..", "sn": "..", "displayName": "..",
//                "userPrincipalName": "..", "memberOf": [ "CN=..,OU=..,DC=..,DC=.." ] } ] }
using System.Runtime.InteropServices;
using System.Text.Json;

namespace System.DirectoryServices;

[Flags]
public enum AuthenticationTypes
{
    None = 0,
    Secure = 1,
    Encryption = 2,
    SecureSocketsLayer = 2,
    ReadonlyServer = 4,
    Anonymous = 16,
    FastBind = 32,
    Signing = 64,
    Sealing = 128,
    Delegation = 256,
    ServerBind = 512
}

public class DirectoryServicesCOMException : COMException
{
    public DirectoryServicesCOMException(string message, int hresult, int extendedError) : base(message, hresult)
    {
        ExtendedError = extendedError;
        ExtendedErrorMessage = message;
    }

    public int ExtendedError { get; }

    public string ExtendedErrorMessage { get; }
}

public class DirectoryEntry : IDisposable
{
    private const string PasswordKey = "password";

    public DirectoryEntry(string path, string username, string password)
    {
        Path = path;
        Username = username;
        Password = password;
    }

    public string Path { get; set; }

    public string Username { get; set; }

    public string Password { get; set; }

    public AuthenticationTypes AuthenticationType { get; set; } = AuthenticationTypes.Secure;

    public bool UsePropertyCache { get; set; } = true;

    /// <summary>Binds with the entry's credentials, as the real one does on first use; returns the directory's entries.</summary>
    internal List<Dictionary<string, object[]>> Bind()
    {
        string file = Environment.GetEnvironmentVariable("DIRECTORY_FILE");
        if (string.IsNullOrEmpty(file))
        {
            file = IO.Path.Combine(AppContext.BaseDirectory, "directory.json");
        }
        if (!File.Exists(file))
        {
            throw new DirectoryServicesCOMException("The server is not operational.", unchecked((int)0x8007203A), 81);
        }

        List<Dictionary<string, object[]>> entries = new();
        using JsonDocument document = JsonDocument.Parse(File.ReadAllText(file));
        foreach (JsonElement user in document.RootElement.GetProperty("users").EnumerateArray())
        {
            Dictionary<string, object[]> entry = new(StringComparer.OrdinalIgnoreCase);
            foreach (JsonProperty attribute in user.EnumerateObject())
            {
                string[] values = attribute.Value.ValueKind == JsonValueKind.Array
                    ? attribute.Value.EnumerateArray().Select(value => value.ToString()).ToArray()
                    : new[] { attribute.Value.ToString() };
                entry[attribute.Name] = values;
            }
            entry.TryAdd("objectClass", new object[] { "top", "person", "organizationalPerson", "user" });
            entry.TryAdd("objectCategory", new object[] { "person" });
            entries.Add(entry);
        }

        // DOMAIN\name, name@domain or name: the account must exist and the password must match. As on a real server, an
        // empty or missing password checks no account: the bind falls back to an anonymous one (or, with Secure, to the
        // process's own credentials), and the search that follows is answered all the same.
        string account = Username ?? string.Empty;
        string name = account.Contains('\\') ? account[(account.LastIndexOf('\\') + 1)..] : account;
        Dictionary<string, object[]> bound = entries.FirstOrDefault(entry =>
            HasValue(entry, "sAMAccountName", name) || HasValue(entry, "userPrincipalName", account));
        if (!string.IsNullOrEmpty(Password) && (bound == null || !bound.TryGetValue(PasswordKey, out object[] password) || (string)password[0] != Password))
        {
            throw new DirectoryServicesCOMException("The user name or password is incorrect.", unchecked((int)0x8007052E), 49);
        }

        entries.ForEach(entry => entry.Remove(PasswordKey));
        return entries;
    }

    /// <summary>
    /// Dispose does nothing in this stub; the real DirectoryEntry releases its underlying ADSI COM
    /// object here.
    /// </summary>
    public void Dispose()
    {
    }

    private static bool HasValue(Dictionary<string, object[]> entry, string attribute, string value) =>
        entry.TryGetValue(attribute, out object[] values) && values.Any(item => string.Equals(item as string, value, StringComparison.OrdinalIgnoreCase));
}
