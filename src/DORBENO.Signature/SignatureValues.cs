/*
 * Static settings for the signing service: asset file paths under the application base directory,
 * proxy options and default OCSP and TSP servers. Initialize reads them the first time it runs.
 */
namespace DORBENO.Signature
{
    public class SignatureValues
    {
        /// <summary>
        /// Empty, so loading a key reads no extra certificate files.
        /// </summary>
        public static string[] PK_CERTIFICATES_FILE_NAMES = { };

        public static string CAS_JSON_PATH = Path.Combine(AppContext.BaseDirectory, "SignatureAssets", "CAs.All.json");
        public static string CA_CERTIFICATES_PATH = Path.Combine(AppContext.BaseDirectory, "SignatureAssets", "CACertificates.p7b");

        public static bool PROXY_USE = false;
        public static string PROXY_ADDRESS = "";
        public static string PROXY_PORT = "3128";
        public static string PROXY_USER = "";
        public static string PROXY_PASSWORD = "";

        public static string DEFAULT_OCSP_SERVER = "czo.gov.ua";
        public static string DEFAULT_TSP_SERVER = "acskidd.gov.ua";
    }
}
