// Stand-in for the EUSignCP vendor library (IEUSignCP: qualified e-signature keys, CAdES signing and
// verifying, the CA's servers). It signs and verifies for real with .NET's CMS (System.Security.Cryptography.Pkcs)
// on a PKCS#12 key container and the certificate it holds; a wrong password is refused as a bad private key.
// It reaches no server: the OCSP, TSP, CMP, LDAP and proxy settings are taken and not used, and
// certificates are answered from those saved with SaveCertificate(s). It verifies signatures, not certificate chains.
using System.Formats.Asn1;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;

namespace EUSignCP;

public static partial class IEUSignCP
{
    private const string SigningTimeOid = "1.2.840.113549.1.9.5";
    private const string SigningCertificateOid = "1.2.840.113549.1.9.16.2.12";
    private const string SigningCertificateV2Oid = "1.2.840.113549.1.9.16.2.47";
    private const string SignatureTimeStampOid = "1.2.840.113549.1.9.16.2.14";

    private static readonly object Sync = new();
    private static readonly Dictionary<IntPtr, X509Certificate2[]> Handles = new();
    private static readonly X509Certificate2Collection Certificates = new();
    private static long lastHandle;
    private static bool throwExceptions;
    private static bool initialized;

    public static void SetThrowExceptions(bool enable) => throwExceptions = enable;

    public static int Initialize()
    {
        initialized = true;
        return EU_ERROR_NONE;
    }

    // Settings of the vendor's UI, file store and servers: the stand-in has no UI and reaches no server.
    public static int SetUIMode(bool enable) => EU_ERROR_NONE;

    public static int SetRuntimeParameter(string name, int value) => EU_ERROR_NONE;

    public static int SetModeSettings(bool offlineMode) => EU_ERROR_NONE;

    public static int SetFileStoreSettings(string path, bool checkCRLs, bool autoRefresh, bool ownCRLsOnly,
        bool fullAndDeltaCRLs, bool autoDownloadCRLs, bool saveLoadedCerts, int expireTime) => EU_ERROR_NONE;

    public static int SetProxySettings(bool useProxy, bool anonymous, string address, string port,
        string user, string password, bool savePassword) => EU_ERROR_NONE;

    public static int SetOCSPSettings(bool useOCSP, bool beforeStore, string address, string port) => EU_ERROR_NONE;

    public static int SetOCSPAccessInfoModeSettings(bool enabled) => EU_ERROR_NONE;

    public static int SetOCSPAccessInfoSettings(string issuerCN, string address, string port) => EU_ERROR_NONE;

    public static int SetTSPSettings(bool getStamps, string address, string port) => EU_ERROR_NONE;

    public static int SetLDAPSettings(bool useLDAP, string address, string port, bool anonymous, string user, string password) => EU_ERROR_NONE;

    public static int SetCMPSettings(bool useCMP, string address, string port, string commonName) => EU_ERROR_NONE;

    /// <summary>Saves the certificates of a PKCS#7 certificate bundle (.p7b).</summary>
    public static int SaveCertificates(byte[] certificates)
    {
        SignedCms bundle = new();
        try
        {
            bundle.Decode(certificates);
        }
        catch (CryptographicException)
        {
            return Error(EU_ERROR_BAD_PARAMETER);
        }
        foreach (X509Certificate2 certificate in bundle.Certificates)
        {
            Save(certificate);
        }
        return EU_ERROR_NONE;
    }

    public static int SaveCertificate(byte[] certificate)
    {
        try
        {
            Save(X509CertificateLoader.LoadCertificate(certificate));
        }
        catch (CryptographicException)
        {
            return Error(EU_ERROR_BAD_PARAMETER);
        }
        return EU_ERROR_NONE;
    }

    public static int CtxCreate(out IntPtr context)
    {
        context = IntPtr.Zero;
        if (!initialized)
        {
            return Error(EU_ERROR_NOT_INITIALIZED);
        }
        context = NewHandle(Array.Empty<X509Certificate2>());
        return EU_ERROR_NONE;
    }

    /// <summary>Key stores: the stand-in reads PKCS#12 containers, which hold key and certificates together,
    /// so the container is the key; its certificates are read with its password when the key is read.</summary>
    public static int GetJKSPrivateKey(byte[] keyStore, string alias, out byte[] privateKey, out byte[][] certificates)
    {
        privateKey = null;
        certificates = Array.Empty<byte[]>();
        try
        {
            Pkcs12Info.Decode(keyStore, out _);
        }
        catch (CryptographicException)
        {
            return Error(EU_ERROR_NOT_SUPPORTED);
        }
        // The alias is not read and certificates stays empty: the whole container is handed back
        // as the key. In a Java KeyStore, the alias selects the entry.
        privateKey = keyStore;
        return EU_ERROR_NONE;
    }

    /// <summary>Reads the private key of a PKCS#12 container with its password.</summary>
    public static int CtxReadPrivateKeyBinary(IntPtr context, byte[] privateKey, string password,
        out EU_CERT_OWNER_INFO ownerInfo, out IntPtr pkContext)
    {
        ownerInfo = default;
        pkContext = IntPtr.Zero;
        bool known;
        lock (Sync)
        {
            known = Handles.ContainsKey(context);
        }
        if (!known)
        {
            return Error(EU_ERROR_BAD_PARAMETER);
        }
        X509Certificate2[] keys = ReadKey(privateKey, password);
        if (keys == null)
        {
            return Error(EU_ERROR_BAD_PRIVATE_KEY);
        }
        ownerInfo = new EU_CERT_OWNER_INFO
        {
            issuerCN = keys[0].GetNameInfo(X509NameType.SimpleName, true),
            subjCN = keys[0].GetNameInfo(X509NameType.SimpleName, false)
        };
        pkContext = NewHandle(keys);
        return EU_ERROR_NONE;
    }

    public static int CtxGetOwnCertificate(IntPtr pkContext, int keyType, int keyUsage,
        out EU_CERT_INFO_EX certInfo, out byte[] certificate)
    {
        certInfo = default;
        certificate = null;
        X509Certificate2 own = OwnCertificate(pkContext, keyUsage);
        if (own == null)
        {
            return Error(EU_ERROR_CERT_NOT_FOUND);
        }
        certInfo = CertInfo(own);
        certificate = own.RawData;
        return EU_ERROR_NONE;
    }

    public static int CtxFreePrivateKey(IntPtr pkContext)
    {
        lock (Sync)
        {
            Handles.Remove(pkContext);
        }
        return EU_ERROR_NONE;
    }

    /// <summary>Signs data as CAdES-BES (CMS, SHA-256, signing time and signing certificate attributes).</summary>
    public static int CtxSignData(IntPtr pkContext, int signAlgo, byte[] data, bool external, bool appendCert, out byte[] signedData)
    {
        signedData = null;
        // signAlgo is not read: the signature is always SHA-256 with the certificate's own key,
        // whereas the library signs with the algorithm that signAlgo names.
        X509Certificate2 own = OwnCertificate(pkContext, EU_KEY_USAGE_DIGITAL_SIGNATURE);
        if (own == null)
        {
            return Error(EU_ERROR_CERT_NOT_FOUND);
        }
        AsnWriter signingCertificate = new(AsnEncodingRules.DER);
        using (signingCertificate.PushSequence())
        using (signingCertificate.PushSequence())
        using (signingCertificate.PushSequence())
        {
            signingCertificate.WriteOctetString(SHA256.HashData(own.RawData));
        }
        CmsSigner signer = new(SubjectIdentifierType.IssuerAndSerialNumber, own)
        {
            DigestAlgorithm = new Oid("2.16.840.1.101.3.4.2.1"),
            IncludeOption = appendCert ? X509IncludeOption.EndCertOnly : X509IncludeOption.None
        };
        signer.SignedAttributes.Add(new Pkcs9SigningTime(DateTime.UtcNow));
        signer.SignedAttributes.Add(new AsnEncodedData(SigningCertificateV2Oid, signingCertificate.Encode()));
        SignedCms cms = new(new ContentInfo(data), external);
        cms.ComputeSignature(signer, true);
        signedData = cms.Encode();
        return EU_ERROR_NONE;
    }

    public static bool IsSignedData(byte[] data) => data != null && Decode(data, null) != null;

    public static int CtxIsDataInSignedDataAvailable(IntPtr context, byte[] signedData, out bool available)
    {
        SignedCms cms = Decode(signedData, null);
        available = cms != null && HasContent(signedData);
        return cms == null ? Error(EU_ERROR_BAD_PARAMETER) : EU_ERROR_NONE;
    }

    public static int CtxGetDataFromSignedData(IntPtr context, byte[] signedData, out byte[] data)
    {
        SignedCms cms = Decode(signedData, null);
        data = cms == null || !HasContent(signedData) ? null : cms.ContentInfo.Content;
        return data == null ? Error(EU_ERROR_BAD_PARAMETER) : EU_ERROR_NONE;
    }

    public static int CtxGetSignsCount(IntPtr context, byte[] signedData, out int count)
    {
        SignedCms cms = Decode(signedData, null);
        count = cms?.SignerInfos.Count ?? 0;
        return cms == null ? Error(EU_ERROR_BAD_PARAMETER) : EU_ERROR_NONE;
    }

    /// <summary>Verifies signature number index of signed data (data: the signed content of a detached signature).</summary>
    public static int VerifyDataSpecific(byte[] data, int index, byte[] signedData, out EU_SIGN_INFO signInfo)
    {
        signInfo = default;
        int result = Signer(signedData, data, index, out SignerInfo signer);
        if (result != EU_ERROR_NONE)
        {
            return result;
        }
        try
        {
            signer.CheckSignature(Certificates, true);
        }
        catch (CryptographicException)
        {
            return Error(EU_ERROR_BAD_SIGNATURE);
        }
        X509Certificate2 certificate = SignerCertificate(signer);
        signInfo = new EU_SIGN_INFO
        {
            issuerCN = certificate.GetNameInfo(X509NameType.SimpleName, true),
            subjCN = certificate.GetNameInfo(X509NameType.SimpleName, false)
        };
        return EU_ERROR_NONE;
    }

    public static int GetSignType(int index, byte[] signedData, out int signType)
    {
        signType = EU_SIGN_TYPE_UNKNOWN;
        int result = Signer(signedData, null, index, out SignerInfo signer);
        if (result != EU_ERROR_NONE)
        {
            return result;
        }
        if (Attribute(signer.UnsignedAttributes, SignatureTimeStampOid) != null)
        {
            signType = EU_SIGN_TYPE_CADES_T;
        }
        else if ((Attribute(signer.SignedAttributes, SigningCertificateV2Oid) ?? Attribute(signer.SignedAttributes, SigningCertificateOid)) != null)
        {
            signType = EU_SIGN_TYPE_CADES_BES;
        }
        return EU_ERROR_NONE;
    }

    public static int GetSignTimeInfo(int index, byte[] signedData, out EU_TIME_INFO timeInfo)
    {
        timeInfo = default;
        int result = Signer(signedData, null, index, out SignerInfo signer);
        if (result != EU_ERROR_NONE)
        {
            return result;
        }
        AsnEncodedData signingTime = Attribute(signer.SignedAttributes, SigningTimeOid);
        if (signingTime != null)
        {
            timeInfo.timeAvail = true;
            timeInfo.time = ToSystemTime(new Pkcs9SigningTime(signingTime.RawData).SigningTime.ToLocalTime());
        }
        AsnEncodedData timeStamp = Attribute(signer.UnsignedAttributes, SignatureTimeStampOid);
        if (timeStamp != null && Rfc3161TimestampToken.TryDecode(timeStamp.RawData, out Rfc3161TimestampToken token, out _))
        {
            timeInfo.signTimeStampAvail = true;
            timeInfo.signTimeStamp = ToSystemTime(token.TokenInfo.Timestamp.LocalDateTime);
        }
        return EU_ERROR_NONE;
    }

    public static int GetSignerInfo(int index, byte[] signedData, out EU_CERT_INFO_EX signerInfo, ref byte[] certificate)
    {
        signerInfo = default;
        int result = Signer(signedData, null, index, out SignerInfo signer);
        if (result != EU_ERROR_NONE)
        {
            return result;
        }
        X509Certificate2 signerCertificate = SignerCertificate(signer);
        if (signerCertificate == null)
        {
            return Error(EU_ERROR_CERT_NOT_FOUND);
        }
        signerInfo = CertInfo(signerCertificate);
        certificate = signerCertificate.RawData;
        return EU_ERROR_NONE;
    }

    public static int GetKeyInfoBinary(byte[] privateKey, string password, out byte[] keyInfo)
    {
        X509Certificate2[] keys = ReadKey(privateKey, password);
        keyInfo = keys?[0].PublicKey.ExportSubjectPublicKeyInfo();
        return keys == null ? Error(EU_ERROR_BAD_PRIVATE_KEY) : EU_ERROR_NONE;
    }

    /// <summary>The certificates of a key, as a PKCS#7 bundle: answered from the saved certificates, not a CMP server.</summary>
    public static int GetCertificatesByKeyInfo(byte[] keyInfo, string[] serverAddresses, string[] serverPorts, out byte[] certificates)
    {
        certificates = null;
        X509Certificate2Collection bundle = new();
        lock (Sync)
        {
            bundle.AddRange(Certificates.Where(certificate =>
                certificate.PublicKey.ExportSubjectPublicKeyInfo().AsSpan().SequenceEqual(keyInfo)).ToArray());
        }
        if (bundle.Count == 0)
        {
            return Error(EU_ERROR_CERT_NOT_FOUND);
        }
        certificates = bundle.Export(X509ContentType.Pkcs7);
        return EU_ERROR_NONE;
    }

    public static int GetCertificateFromSignedData(int index, byte[] signedData, out EU_CERT_INFO_EX certInfo, out byte[] certificate)
    {
        certInfo = default;
        certificate = null;
        SignedCms cms = Decode(signedData, null);
        if (cms == null)
        {
            return Error(EU_ERROR_BAD_PARAMETER);
        }
        if (index < 0 || index >= cms.Certificates.Count)
        {
            return Error(EU_WARNING_END_OF_ENUM);
        }
        certInfo = CertInfo(cms.Certificates[index]);
        certificate = cms.Certificates[index].RawData;
        return EU_ERROR_NONE;
    }

    private static int Error(int errorCode)
    {
        if (throwExceptions)
        {
            string message = errorCode switch
            {
                EU_ERROR_NOT_SUPPORTED => "Not supported",
                EU_ERROR_NOT_INITIALIZED => "Library is not initialized",
                EU_WARNING_END_OF_ENUM => "End of enumeration",
                EU_ERROR_BAD_PRIVATE_KEY => "Private key is damaged or the password is incorrect",
                EU_ERROR_CERT_NOT_FOUND => "Certificate not found",
                EU_ERROR_BAD_SIGNATURE => "Signature is not valid",
                _ => "Bad parameter"
            };
            throw new EUSignCPException(errorCode, message);
        }
        return errorCode;
    }

    private static IntPtr NewHandle(X509Certificate2[] keys)
    {
        lock (Sync)
        {
            IntPtr handle = new(++lastHandle);
            Handles[handle] = keys;
            return handle;
        }
    }

    private static void Save(X509Certificate2 certificate)
    {
        lock (Sync)
        {
            if (!Certificates.Contains(certificate))
            {
                Certificates.Add(certificate);
            }
        }
    }

    /// <summary>The certificates with private keys of a PKCS#12 container, or null for a wrong password or no key.</summary>
    private static X509Certificate2[] ReadKey(byte[] privateKey, string password)
    {
        try
        {
            X509Certificate2[] keys = X509CertificateLoader.LoadPkcs12Collection(privateKey, password)
                .Where(certificate => certificate.HasPrivateKey).ToArray();
            return keys.Length > 0 ? keys : null;
        }
        catch (CryptographicException)
        {
            return null;
        }
    }

    /// <summary>The key's certificate for a usage: digital signature (1) or key agreement (16), as its key usage allows.</summary>
    private static X509Certificate2 OwnCertificate(IntPtr pkContext, int keyUsage)
    {
        X509Certificate2[] keys;
        lock (Sync)
        {
            Handles.TryGetValue(pkContext, out keys);
        }
        X509KeyUsageFlags wanted = keyUsage == EU_KEY_USAGE_KEY_AGREEMENT
            ? X509KeyUsageFlags.KeyAgreement | X509KeyUsageFlags.KeyEncipherment
            : X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.NonRepudiation;
        return keys?.FirstOrDefault(key =>
            key.Extensions.OfType<X509KeyUsageExtension>().FirstOrDefault() is not X509KeyUsageExtension usage
            || (usage.KeyUsages & wanted) != 0);
    }

    private static SignedCms Decode(byte[] signedData, byte[] data)
    {
        SignedCms cms = data == null ? new SignedCms() : new SignedCms(new ContentInfo(data), true);
        try
        {
            cms.Decode(signedData);
            return cms;
        }
        catch (CryptographicException)
        {
            return null;
        }
    }

    /// <summary>Whether signed data holds its content (enveloped) or not (detached): SignedCms does not tell after decoding.</summary>
    private static bool HasContent(byte[] signedData)
    {
        AsnReader contentInfo = new AsnReader(signedData, AsnEncodingRules.BER).ReadSequence();
        contentInfo.ReadObjectIdentifier();
        AsnReader signed = contentInfo.ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 0, true)).ReadSequence();
        signed.ReadInteger();
        signed.ReadSetOf();
        AsnReader encapsulated = signed.ReadSequence();
        encapsulated.ReadObjectIdentifier();
        return encapsulated.HasData;
    }

    private static int Signer(byte[] signedData, byte[] data, int index, out SignerInfo signer)
    {
        SignedCms cms = Decode(signedData, data);
        signer = null;
        if (cms == null)
        {
            return Error(EU_ERROR_BAD_PARAMETER);
        }
        if (index < 0 || index >= cms.SignerInfos.Count)
        {
            return Error(EU_WARNING_END_OF_ENUM);
        }
        signer = cms.SignerInfos[index];
        return EU_ERROR_NONE;
    }

    private static X509Certificate2 SignerCertificate(SignerInfo signer)
    {
        if (signer.Certificate != null || signer.SignerIdentifier.Value is not X509IssuerSerial issuerSerial)
        {
            return signer.Certificate;
        }
        lock (Sync)
        {
            return Certificates.FirstOrDefault(certificate => certificate.SerialNumber == issuerSerial.SerialNumber
                && certificate.IssuerName.Name == issuerSerial.IssuerName);
        }
    }

    private static AsnEncodedData Attribute(CryptographicAttributeObjectCollection attributes, string oid) =>
        attributes.Cast<CryptographicAttributeObject>().FirstOrDefault(attribute => attribute.Oid.Value == oid)?.Values[0];

    private static EU_CERT_INFO_EX CertInfo(X509Certificate2 certificate) => new()
    {
        issuerCN = certificate.GetNameInfo(X509NameType.SimpleName, true),
        subjCN = certificate.GetNameInfo(X509NameType.SimpleName, false),
        subjectType = certificate.Extensions.OfType<X509BasicConstraintsExtension>().Any(constraints => constraints.CertificateAuthority)
            ? EU_SUBJECT_TYPE.CA : EU_SUBJECT_TYPE.END_USER,
        certEndTime = ToSystemTime(certificate.NotAfter)
    };

    private static SYSTEMTIME ToSystemTime(DateTime time) => new()
    {
        wYear = (ushort)time.Year,
        wMonth = (ushort)time.Month,
        wDay = (ushort)time.Day,
        wHour = (ushort)time.Hour,
        wMinute = (ushort)time.Minute,
        wSecond = (ushort)time.Second
    };
}
