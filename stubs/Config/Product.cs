// Stand-in for the configuration library's product and licence queries. The licence side always
// refuses: no feature is licensed.
namespace IntervalZero.RTX64.Config
{
    public static class ProductModel
    {
        public enum StackType
        {
            RttcpIp = 0
        }
    }

    public class Product
    {
        public enum RT_FEATURE_LICENSE_STATUS
        {
            RT_FEATURE_LICENSE_STATUS_NOT_FOUND = 0,
            RT_FEATURE_LICENSE_STATUS_VALID = 1,
            RT_FEATURE_LICENSE_STATUS_VALIDATING = 2,
            RT_FEATURE_LICENSE_STATUS_EXPIRED = 3,
            RT_FEATURE_LICENSE_STATUS_INVALID_DONGLE = 4,
            RT_FEATURE_LICENSE_STATUS_DONGLE_LESS = 5
        }

        public struct RT_LICENSE_ISSUE_DATE
        {
            public uint issueDateYear;
            public uint issueDateMonth;
            public uint issueDateDay;
        }

        public struct RT_LICENSE_OPTIONS
        {
            public string Raw;
        }

        public struct RT_LICENSE_INFO
        {
            public string featureName;
            public int majorVersion;
            public RT_FEATURE_LICENSE_STATUS status;
            public RT_LICENSE_OPTIONS options;
            public RT_LICENSE_ISSUE_DATE issueDate;
        }

        public bool IsTcpStackLicensed(ProductModel.StackType stackType) => false;

        /// <summary>
        /// The licences found: none.
        /// </summary>
        public RT_LICENSE_INFO[] GetLicenseInfo() => new RT_LICENSE_INFO[0];
    }
}
