// Stand-in for the maker's licence messenger, which asks the licence server about a key. The
// licence server can't be had, so this stand-in contacts nothing and always refuses the key.
using System.Collections.Generic;

namespace Minotec.BenchmarkUtility
{
    public interface IOnlineMessenger
    {
        void SetUrl(ServerChoice server, string url);

        bool RequestValidateKey(string keyHash, string uiVersion, string systemInfoVersion, string locale,
            out bool valid, out string edition, out string sku);
    }

    public class OnlineMessenger : IOnlineMessenger
    {
        private readonly Dictionary<ServerChoice, string> m_Urls = new Dictionary<ServerChoice, string>();

        public void SetUrl(ServerChoice server, string url)
        {
            m_Urls[server] = url;
        }

        /// <summary>
        /// Answers that the exchange took place and that the key is not valid.
        /// </summary>
        public bool RequestValidateKey(string keyHash, string uiVersion, string systemInfoVersion, string locale,
            out bool valid, out string edition, out string sku)
        {
            valid = false;
            edition = "";
            sku = "";
            return true;
        }
    }
}
