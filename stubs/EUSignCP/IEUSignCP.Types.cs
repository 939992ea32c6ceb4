// Stand-in for the EUSignCP vendor library: the types, constants and exception of IEUSignCP that its
// callers use (codes are the stand-in's own, except 7, which ends an enumeration as its callers expect).
namespace EUSignCP;

public static partial class IEUSignCP
{
    public const int EU_ERROR_NONE = 0;
    public const int EU_ERROR_NOT_SUPPORTED = 1;
    public const int EU_ERROR_NOT_INITIALIZED = 2;
    public const int EU_ERROR_BAD_PARAMETER = 3;
    public const int EU_WARNING_END_OF_ENUM = 7;
    public const int EU_ERROR_BAD_PRIVATE_KEY = 16;
    public const int EU_ERROR_CERT_NOT_FOUND = 17;
    public const int EU_ERROR_BAD_SIGNATURE = 18;

    public const int EU_KEY_USAGE_DIGITAL_SIGNATURE = 1;
    public const int EU_KEY_USAGE_KEY_AGREEMENT = 16;

    public const int EU_SIGN_TYPE_UNKNOWN = 0;
    public const int EU_SIGN_TYPE_CADES_BES = 1;
    public const int EU_SIGN_TYPE_CADES_T = 4;

    public enum EU_CADES_TYPE
    {
        DETACHED,
        ENVELOPED
    }

    public enum EU_SUBJECT_TYPE
    {
        CA,
        END_USER
    }

    public struct SYSTEMTIME
    {
        public ushort wYear;
        public ushort wMonth;
        public ushort wDay;
        public ushort wHour;
        public ushort wMinute;
        public ushort wSecond;
    }

    public struct EU_TIME_INFO
    {
        public bool timeAvail;
        public bool timeStamp;
        public SYSTEMTIME time;
        public bool signTimeStampAvail;
        public SYSTEMTIME signTimeStamp;
    }

    public struct EU_CERT_INFO_EX
    {
        public string issuerCN;
        public string subjCN;
        public EU_SUBJECT_TYPE subjectType;
        public SYSTEMTIME certEndTime;
    }

    public struct EU_CERT_OWNER_INFO
    {
        public string issuerCN;
        public string subjCN;
    }

    public struct EU_SIGN_INFO
    {
        public string issuerCN;
        public string subjCN;
    }

    public class EUSignCPException : Exception
    {
        public int errorCode;

        public EUSignCPException(int errorCode, string message) : base(message)
        {
            this.errorCode = errorCode;
        }
    }
}
