// Replacement for FySystem's MD5 helper (FySystem is served by no registry).
using System;
using System.Text;

namespace FySystem.Secure
{
    public static class MD5
    {
        /// <summary>
        /// Hex MD5 of the UTF-8 text.
        /// </summary>
        public static string MD5Encrypt(string text) => Convert.ToHexString(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(text)));
    }
}
