/*
 * Runs the licensing library once from start to end. It generates a product key and a serial
 * number and writes them, a company serial, an owner, a product and an edition into one store. A
 * second store then reads all of these back from the store file. Last, it deactivates the key and
 * checks it again.
 */
using System;
using ixreLor;

namespace Licensing.Example
{
    /// <summary>
    /// A caller's use of the library: makes a key and serial, stores them, reads them back.
    /// </summary>
    internal class Program
    {
        private static void Main()
        {
            sytarexSerialNumber lmSerial = new sytarexSerialNumber();
            string lmKey = lmSerial.GenerateProductKey();
            string lmSerialNumber = lmSerial.GenSerialNumber();
            Console.WriteLine("Product key      : " + lmKey);
            Console.WriteLine("Serial number    : " + lmSerialNumber);
            Console.WriteLine("Trimmed serial   : " + sytarexSerialNumber.TrimSerialPrefix(lmSerialNumber));

            // The second store below reads only from the store file, so the values set here must
            // reach that file first.
            LicenseStore lmStore = new LicenseStore();
            lmStore.SetSerialNumber(lmSerialNumber);
            lmStore.SetValue("Example Company", lmSerialNumber);
            lmStore.Configure("Example Owner", "Example Product", "Standard");
            lmStore.Activate(lmKey);

            LicenseStore lmLoaded = new LicenseStore();
            Console.WriteLine("Store file       : " + LicenseStore.GetStorePath());
            Console.WriteLine("Stored serial    : " + lmLoaded.GetSerialNumber());
            Console.WriteLine("Company serial   : " + lmLoaded.GetValue("Example Company"));
            Console.WriteLine("Licence owner    : " + lmLoaded.LicenseOwner);
            Console.WriteLine("Licensed product : " + lmLoaded.LicensedProduct);
            Console.WriteLine("Licence edition  : " + lmLoaded.LicenseEdition);
            Console.WriteLine("Key activated    : " + lmLoaded.IsActivated(lmKey));

            // The generated key is already upper case, so this exact-match removal finds it and
            // the next line prints False.
            lmLoaded.Deactivate(lmKey);
            Console.WriteLine("After Deactivate : " + lmLoaded.IsActivated(lmKey));
        }
    }
}
