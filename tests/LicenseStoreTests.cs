/*
 * Tests the license store's round trip through its single store file. A fresh instance must read
 * back what an earlier one wrote. Company serials skip empty names or values and overwrite by
 * name. Activation upper-cases keys, while lookup and removal match case exactly. Property setters
 * stay in memory until TrySave.
 */
using System.IO;
using Xunit;

namespace Licensing.Tests
{
    // All tests share the one store file, so they stay in this class and run one at a time.
    public class LicenseStoreTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with no store file.
        /// </summary>
        public LicenseStoreTests()
        {
            File.Delete(LicenseStore.GetStorePath());
        }

        [Fact]
        public void SecondStoreReadsBackWhatWasSaved()
        {
            LicenseStore lmStore = new LicenseStore();
            // Constructing a store is enough to create the file.
            Assert.True(File.Exists(LicenseStore.GetStorePath()));

            lmStore.Note = "note";
            lmStore.RevokedKeys.Add("OLDKEY");
            lmStore.SetSerialNumber("SERIAL-1");
            lmStore.Configure("Owner", "Product", "Edition");
            lmStore.SetValue("Company", "SERIAL-2");
            lmStore.Activate("KEY1");

            // A fresh instance sees only what reached the file, so every value set above must be
            // saved by the time Activate returns.
            LicenseStore lmLoaded = new LicenseStore();
            Assert.Equal("SERIAL-1", lmLoaded.GetSerialNumber());
            Assert.Equal("note", lmLoaded.Note);
            Assert.Equal("Owner", lmLoaded.LicenseOwner);
            Assert.Equal("Product", lmLoaded.LicensedProduct);
            Assert.Equal("Edition", lmLoaded.LicenseEdition);
            Assert.Equal("SERIAL-2", lmLoaded.GetValue("Company"));
            Assert.True(lmLoaded.IsActivated("KEY1"));
            Assert.Equal(new[] { "OLDKEY" }, lmLoaded.RevokedKeys);
        }

        [Fact]
        public void CompanySerialsIgnoreEmptyAndOverwriteKnownNames()
        {
            LicenseStore lmStore = new LicenseStore();
            // An empty name or an empty serial stores nothing, and unknown or empty names read
            // back as an empty string.
            lmStore.SetValue("", "SERIAL");
            lmStore.SetValue("Company", "");
            Assert.Empty(lmStore.StoredValues);

            lmStore.SetValue("Company", "SERIAL-1");
            lmStore.SetValue("Company", "SERIAL-2");
            Assert.Equal("SERIAL-2", lmStore.GetValue("Company"));
            Assert.Equal("", lmStore.GetValue("Unknown"));
            Assert.Equal("", lmStore.GetValue(""));
        }

        [Fact]
        public void ActivateUpperCasesAndDeactivateMatchesStoredCase()
        {
            LicenseStore lmStore = new LicenseStore();
            // Both calls store "KEY1", so the lower-case lookup below fails.
            lmStore.Activate("key1");
            lmStore.Activate("KEY1");
            Assert.True(lmStore.IsActivated("KEY1"));
            Assert.False(lmStore.IsActivated("key1"));
            Assert.False(lmStore.IsActivated(""));

            // Deactivate does not upper-case its argument, so "key1" removes nothing.
            lmStore.Deactivate("key1");
            Assert.True(lmStore.IsActivated("KEY1"));
            // One Deactivate removes the key, so Activate kept a single entry.
            lmStore.Deactivate("KEY1");
            Assert.False(lmStore.IsActivated("KEY1"));
            // The removal also reached the file.
            Assert.False(new LicenseStore().IsActivated("KEY1"));
        }

        [Fact]
        public void PropertySettersReachTheFileOnlyAfterTrySave()
        {
            LicenseStore lmStore = new LicenseStore();
            // These setters change only this instance, not the file.
            lmStore.LicenseOwner = "Owner";
            lmStore.LicensedProduct = "Product";
            lmStore.LicenseEdition = "Edition";
            Assert.Equal("", new LicenseStore().LicenseOwner);

            Assert.True(lmStore.TrySave());
            LicenseStore lmLoaded = new LicenseStore();
            Assert.Equal("Owner", lmLoaded.LicenseOwner);
            Assert.Equal("Product", lmLoaded.LicensedProduct);
            Assert.Equal("Edition", lmLoaded.LicenseEdition);
        }
    }
}
