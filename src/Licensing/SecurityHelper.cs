using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;

namespace Licensing
{
    /// <summary>
    /// Hashing, serial number formatting and logging for the licensing classes
    /// </summary>
    internal static class SecurityHelper
    {
        #region Internal Methods

        /// <summary>
        /// The MD5 hash of the text as 32 hexadecimal digits, without dashes.
        /// </summary>
        internal static string GenerateStringMD5(string piText)
        {
            using (MD5 lmMD5 = MD5.Create())
            {
                byte[] lmHash = lmMD5.ComputeHash(Encoding.UTF8.GetBytes(piText));
                return BitConverter.ToString(lmHash).Replace("-", "");
            }
        }

        /// <summary>
        /// Removes any dashes, then puts a dash between each group of piGroupLength characters.
        /// </summary>
        internal static string GroupWithDashes(string piText, int piGroupLength)
        {
            string lmText = piText.Replace("-", "");
            StringBuilder lmResult = new StringBuilder();
            for (int i = 0; i < lmText.Length; i += piGroupLength)
            {
                if (i > 0) lmResult.Append('-');
                lmResult.Append(lmText.Substring(i, Math.Min(piGroupLength, lmText.Length - i)));
            }
            return lmResult.ToString();
        }

        /// <summary>
        /// Writes the date, time and message as one line to the trace output. Never throws.
        /// </summary>
        internal static void WriteLog(string piMessage)
        {
            try
            {
                Trace.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + piMessage);
            }
            catch
            {
            }
        }

        #endregion
    }
}
