namespace DORBENO.Signature;

/// <summary>
/// Settings of one certification authority (CA), as listed in SignatureAssets/CAs.All.json.
/// </summary>
public class CASettings
{
    public string[] issuerCNs;
    public string ocspAccessPointAddress;
    public string ocspAccessPointPort;
    /// <summary>
    /// An empty cmpAddress disables the CMP certificate lookup for this CA.
    /// </summary>
    public string cmpAddress;
}
