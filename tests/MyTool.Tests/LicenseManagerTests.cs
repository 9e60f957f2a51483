/*
 * Tests LicenseManager's trial and key checks, each against its own storage folder under the temp
 * path. The trial start is stored in StorePath as a yyyy-MM-dd date. Keys that fail the check are
 * still kept as stored, but they report no license type and leave the trial as it was.
 */
using System;
using System.IO;
using System.Text;
using Xunit;
using Status = MyTool.LicenseManager.LicenseStatus;

namespace MyTool.Tests
{
    public class LicenseManagerTests
    {
        public LicenseManagerTests()
        {
            // xUnit builds a new instance for every test, so each test gets an empty random folder
            // and no trial date or key carries over from another test.
            LicenseManager.StorageFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        }

        [Fact]
        public void WithoutKey_ReportsTrialWithDaysLeft()
        {
            Assert.Equal(Status.Trial, LicenseManager.CheckLicense(out string detail));
            Assert.Equal(LicenseManager.TrialDays, LicenseManager.GetTrialRemainingDays());
            Assert.Contains(LicenseManager.TrialDays.ToString(), detail);
        }

        [Fact]
        public void TrialPastItsLength_ReportsExpiredWithNoDaysLeft()
        {
            Directory.CreateDirectory(LicenseManager.StorageFolder);
            // A start date exactly TrialDays before today leaves zero days, which must already
            // report Expired.
            File.WriteAllText(LicenseManager.StorePath,
                DateTime.Today.AddDays(-LicenseManager.TrialDays).ToString("yyyy-MM-dd"));

            Assert.Equal(Status.Expired, LicenseManager.CheckLicense(out _));
            Assert.Equal(0, LicenseManager.GetTrialRemainingDays());
        }

        [Fact]
        public void MalformedUnsignedOrWronglySignedKey_IsInvalidAndStaysStored()
        {
            // The payload has a key's fingerprint|edition|expiry shape but no signature part. The
            // third key appends 256 bytes from a fixed seed, so the run repeats exactly while the
            // signature stays wrong.
            string payload = Convert.ToBase64String(Encoding.UTF8.GetBytes(
                LicenseManager.GetMachineFingerprint() + "|专业版|2099-12-31"));
            var random = new byte[256];
            new Random(1).NextBytes(random);

            foreach (string key in new[] { "ABCD-1234", payload, payload + "." + Convert.ToBase64String(random) })
            {
                LicenseManager.SaveLicenseKey(key);
                Assert.Equal(Status.Invalid, LicenseManager.CheckLicense(out _));
                Assert.Equal(key, LicenseManager.GetStoredLicenseKey());
                Assert.Equal("", LicenseManager.GetLicenseType());
            }
            // Saving invalid keys does not touch the trial: all TrialDays still remain.
            Assert.Equal(LicenseManager.TrialDays, LicenseManager.GetTrialRemainingDays());
        }
    }
}
