/*
 * Checks generated key and serial formats and how TrimSerialPrefix strips the key.
 */
using System;
using ixreLor;
using Xunit;

namespace Licensing.Tests
{
    public class SerialNumberTests
    {
        [Fact]
        public void SerialStartsWithProductKeyInFourGroups()
        {
            sytarexSerialNumber lmSerial = new sytarexSerialNumber();
            string lmKey = lmSerial.GenerateProductKey();
            string lmSerialNumber = lmSerial.GenSerialNumber();

            // The key is eight upper-case hex digits. The serial has four dash-joined groups of
            // five and starts with the key.
            Assert.Matches("^[0-9A-F]{8}$", lmKey);
            Assert.Matches("^[0-9A-F]{5}(-[0-9A-F]{5}){3}$", lmSerialNumber);
            Assert.StartsWith(lmKey, lmSerialNumber.Replace("-", ""));
            Assert.NotEqual(lmSerialNumber, lmSerial.GenSerialNumber());
        }

        [Fact]
        public void TrimSerialPrefixDropsTheKey()
        {
            // Dashes go first, then eight characters: "012345678ABCDEFGHIJK" becomes
            // "8ABCDEFGHIJK". Seven characters throw.
            Assert.Equal("8ABCDEFGHIJK", sytarexSerialNumber.TrimSerialPrefix("01234-567-8ABCD-EFGHI-JK"));
            Assert.Throws<ArgumentOutOfRangeException>(() => sytarexSerialNumber.TrimSerialPrefix("0123-456"));
        }
    }
}
