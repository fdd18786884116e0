/*
 * Static slots for the loaded settings and the server client; both stay null until the login
 * window sets them.
 */
using FySystem.Net.LSTP.MC;

namespace FPet.Global
{
    public static class ProjResources
    {
        public static Settings Settings { get; set; } = null!;
        public static LSTPMCClient Client { get; set; } = null!;

        /// <summary>
        /// 服务器地址
        /// </summary>
        public static string GetIP()
        {
            return Settings.ServerIP;
        }
    }
}
