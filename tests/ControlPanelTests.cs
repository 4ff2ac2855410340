/*
 * Checks the control panel's input validators, its choice of the best licence, the ordering of
 * licence issue dates, its page search, and its security checks. The validation theories count any
 * thrown exception as a rejection and a normal return as acceptance. The security test reads the
 * real registry, and it reads a boot store file named by an environment variable that it sets and
 * then clears.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Rtx64ControlPanel;
using Xunit;
using static IntervalZero.RTX64.Config.Product;

namespace Tests
{
    public class ControlPanelTests
    {
        [Theory]
        [InlineData("192.168.0.1", true)]
        [InlineData("0.0.0.0", true)]
        [InlineData("192.168.0", false)]
        [InlineData("192.168.0.256", false)]
        [InlineData("fe80::1", false)]
        [InlineData("", false)]
        public void Ipv4AddressMustHaveFourFieldsInRange(string address, bool valid)
        {
            // Record.Exception gives null when the validator returns normally, so every exception
            // type, whatever its message, counts as invalid.
            Exception error = Record.Exception(() => Validate.ValidateIpV4Address(address));

            Assert.Equal(valid, error == null);
        }

        [Fact]
        public void NetmaskFollowsTheAddressRules()
        {
            Validate.ValidateNetMask("255.255.255.0");
            // The four-field mask must pass, and the three-field one must fail with a message that
            // contains "Invalid Netmask".
            Assert.Contains("Invalid Netmask", Assert.ThrowsAny<Exception>(() => Validate.ValidateNetMask("255.255.255")).Message);
        }

        [Theory]
        [InlineData("0;31;7", true)]
        [InlineData("255;255;255", true)]
        [InlineData("256;0;0", false)]
        [InlineData("1;2", false)]
        [InlineData("1;a;2", false)]
        [InlineData("1;;2", false)]
        [InlineData("0001;1;1", false)]
        public void PciLocationIsThreeNumbersBelow256(string location, bool valid)
        {
            // Rejecting "0001;1;1" although each number is below 256 means the validator must
            // check a field's text, not only its value.
            Exception error = Record.Exception(() => Validate.ValidatePciLocation(location));

            Assert.Equal(valid, error == null);
        }

        /// <summary>
        /// Defaults give a major version 3 licence with no options, issued 1 January 2020, so each
        /// test sets only the fields it compares.
        /// </summary>
        private static RT_LICENSE_INFO License(string feature, RT_FEATURE_LICENSE_STATUS status, int major = 3, string options = "", uint year = 2020, uint month = 1, uint day = 1)
        {
            return new RT_LICENSE_INFO
            {
                featureName = feature,
                majorVersion = major,
                status = status,
                options = new RT_LICENSE_OPTIONS { Raw = options },
                issueDate = new RT_LICENSE_ISSUE_DATE { issueDateYear = year, issueDateMonth = month, issueDateDay = day }
            };
        }

        [Fact]
        public void BestLicenseIsTheValidOneOfTheFeatureAndVersion()
        {
            var licenses = new[]
            {
                License("RTX64", RT_FEATURE_LICENSE_STATUS.RT_FEATURE_LICENSE_STATUS_VALID, major: 4),
                License("RTX64", RT_FEATURE_LICENSE_STATUS.RT_FEATURE_LICENSE_STATUS_EXPIRED),
                License("RTTCPIP", RT_FEATURE_LICENSE_STATUS.RT_FEATURE_LICENSE_STATUS_VALID),
                License("rtx64", RT_FEATURE_LICENSE_STATUS.RT_FEATURE_LICENSE_STATUS_VALID),
            };

            // Version 0 asks for the licences of major version 3; names match without case.
            Assert.Equal(3, BestLicense.PickBestLicense("RTX64", licenses, 0));
            // Only index 0 is major version 4, so the status and case rules never come into play
            // here.
            Assert.Equal(0, BestLicense.PickBestLicense("RTX64", licenses, 4));
            // No licence of the feature gives -1, and so does an empty feature name.
            Assert.Equal(-1, BestLicense.PickBestLicense("Other", licenses, 0));
            Assert.Equal(-1, BestLicense.PickBestLicense("", licenses, 0));
        }

        [Fact]
        public void AmongValidLicensesNonOemThenNewestWins()
        {
            var oemNewest = License("RTX64", RT_FEATURE_LICENSE_STATUS.RT_FEATURE_LICENSE_STATUS_VALID, options: "OEM=1", year: 2024);
            var older = License("RTX64", RT_FEATURE_LICENSE_STATUS.RT_FEATURE_LICENSE_STATUS_VALIDATING, year: 2021);
            var newer = License("RTX64", RT_FEATURE_LICENSE_STATUS.RT_FEATURE_LICENSE_STATUS_VALID, year: 2021, month: 2);
            var dongle = License("RTX64", RT_FEATURE_LICENSE_STATUS.RT_FEATURE_LICENSE_STATUS_INVALID_DONGLE, year: 2025);

            // Index 2 must win. It beats the OEM licence despite that one's 2024 date, the invalid
            // dongle despite its 2025 date, and the validating licence issued a month earlier.
            Assert.Equal(2, BestLicense.PickBestLicense("RTX64", new[] { oemNewest, older, newer, dongle }, 3));
            // An invalid dongle ranks above an expired licence, below a valid one.
            var expired = License("RTX64", RT_FEATURE_LICENSE_STATUS.RT_FEATURE_LICENSE_STATUS_EXPIRED);
            Assert.Equal(1, BestLicense.PickBestLicense("RTX64", new[] { expired, dongle }, 3));
        }

        [Fact]
        public void IssueDatesOrderByYearThenMonthThenDay()
        {
            // The wrapper must convert implicitly from DateTime and compare with DateTime operands
            // through <, > and ==.
            RT_LICENSE_ISSUE_DATE_Wrapper date = new DateTime(2021, 5, 10);

            Assert.True(date > new DateTime(2020, 12, 31));
            Assert.True(date < new DateTime(2021, 6, 1));
            // Dates one day apart in the same month must still order, so the day is the final
            // tie-breaker.
            Assert.True(date < new DateTime(2021, 5, 11));
            Assert.True(date == new DateTime(2021, 5, 10));
        }

        [Fact]
        public void SearchFindsPagesByEveryWordWithTheirMatchingTasks()
        {
            // Both words must match for a page to be returned, and exactly one page is expected.
            var results = SearchEngine.Search("watchdog timeout");

            var watchdog = Assert.Single(results);
            Assert.Equal("/Rtx64ControlPanel;component/Watchdog.xaml", watchdog.PageLocation);
            // Assert.Equal on arrays also checks order, so the tasks must come back in this
            // sequence.
            Assert.Equal(new[] { "Enable the watchdog", "Change the watchdog timeout" }, watchdog.Tasks);
            // Assert.Empty rejects null, so a query that matches nothing must give an empty
            // collection.
            Assert.Empty(SearchEngine.Search("nothing like this"));
        }

        [Fact]
        public void SecurityReadsTheStackInstallationAndTheBootEntry()
        {
            const string stackKey = @"SOFTWARE\IntervalZero\RTX64\RTTCPIP";
            // The sample store sits beside the test binaries. The finally block clears the
            // variable so that later tests, which do not run in parallel, read the real store.
            Environment.SetEnvironmentVariable("BCDSTORE_FILE", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleBcdStore.txt"));
            try
            {
                // An empty key is enough, so the check looks only for the key's presence.
                Registry.LocalMachine.CreateSubKey(stackKey).Dispose();
                Assert.True(Security.IsRttcpIpInstalled);
                Registry.LocalMachine.DeleteSubKeyTree(stackKey);
                // After the key is deleted the answer must change, so the property cannot cache
                // its first reading.
                Assert.False(Security.IsRttcpIpInstalled);

                // The sample store's current loader gives Windows fewer processors.
                Assert.True(Security.InRtxBootConfig);
                // The two checks only have to agree, whatever rights the user running the tests
                // holds.
                Assert.Equal(Security.IsUserAdministrator, Security.IsUserRtx64Administrator);
            }
            finally
            {
                Environment.SetEnvironmentVariable("BCDSTORE_FILE", null);
            }
        }
    }
}
