// Stand-in for the product's online licence server, which can't be reached here. It answers as the
// server does for a key it does not know: every key is refused, so no product is ever activated.
namespace PrinoVex.License
{
    public static class LicenceServer
    {
        /// <summary>
        /// Asks the licence server whether p_strKey activates p_strAppName. False, with the
        /// server's reason, when the key is refused.
        /// </summary>
        public static bool CheckKey(string p_strAppName, string p_strKey, out string p_strReason)
        {
            p_strReason = "The licence server refused the key for " + p_strAppName + ".";
            return false;
        }
    }
}
