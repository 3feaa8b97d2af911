using System;
using System.IO;
using System.Linq;
using System.Text;

namespace EldeLio
{
    /// <summary>
    /// Container of the project's scripts.
    /// </summary>
    public class Scripts : LoggerObject
    {
        /// <summary>
        /// Precompiled Lua chunks begin with these four bytes. Any other content counts as holding
        /// no byte code.
        /// </summary>
        private static readonly byte[] LuaByteCodeSignature = Encoding.ASCII.GetBytes("\u001bLua");

        /// <summary>
        /// The content of a precompiled Lua script (byte code) as base64, empty if the file holds no Lua byte code.
        /// </summary>
        public static string GetLuaByteCodeAsBase64(string scriptFile)
        {
            if (!File.Exists(scriptFile))
            {
                return string.Empty;
            }
            var content = File.ReadAllBytes(scriptFile);
            // A missing file, one shorter than the signature or one with another prefix all give
            // an empty string.
            if (content.Length < LuaByteCodeSignature.Length || !content.Take(LuaByteCodeSignature.Length).SequenceEqual(LuaByteCodeSignature))
            {
                return string.Empty;
            }
            return Convert.ToBase64String(content);
        }
    }
}
