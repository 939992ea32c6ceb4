/*
 * Holds one verified signature's CAdES type, level, time data, signer details and certificate.
 */
using EUSignCP;

namespace DORBENO.Signature;
public class EUSignInfo
{
    public IEUSignCP.EU_CADES_TYPE signType;
    public int signLevel;
    public IEUSignCP.EU_TIME_INFO timeInfo;
    public IEUSignCP.EU_CERT_INFO_EX signerInfo;
    public byte[] signerCert;
}
