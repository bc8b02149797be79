/*
 * Produces random product keys and serial numbers. A serial starts with the product key, is
 * extended with SecurityHelper.GenerateStringMD5 output for a fresh GUID, and is cut to 20
 * upper-case characters before SecurityHelper.GroupWithDashes.
 */
using System;
using System.Web;
using System.Management;
using System.Security.Cryptography;
using Licensing;

namespace ixreLor
{
    public class sytarexSerialNumber
    {
        private string mProductKey = string.Empty;

        public sytarexSerialNumber()
        {
        }

        public string ProductKey
        {
            get { return mProductKey; }
            set { mProductKey = value; }
        }

        internal string GenerateProductKey()
        {
            // Takes the first 8 of a new GUID's 32 hex digits and keeps them as the key for
            // GenSerialNumber.
            mProductKey = Guid.NewGuid().ToString().Replace("-", "").Substring(0, 8).ToUpper();
            return mProductKey;
        }

        /// <summary>
        /// Generate a serial number from the product key
        /// </summary>
        public string GenSerialNumber()
        {
            return BuildSerialNumber(mProductKey);
        }

        internal string BuildSerialNumber(string piProductKey)
        {
            string lmGuidText = Guid.NewGuid().ToString().Replace("-", "");
            string sn = piProductKey + SecurityHelper.GenerateStringMD5(lmGuidText);
            sn = SecurityHelper.GroupWithDashes(sn.Substring(0, 20).ToUpper(), 5);
            return sn;
        }

        internal static string TrimSerialPrefix(string piSerialNumber)
        {
            // Removes dashes and then the first 8 characters, the length of a generated key.
            return piSerialNumber.Replace("-", "").Substring(8);
        }
    }
}
