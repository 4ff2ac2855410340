/*
 * Picks, from a set of license records, the index of the best one for a named feature and major
 * version. PickBestLicense scans records whose name matches, ignoring case, and whose version
 * matches. The first match becomes the best, and each later match replaces it when
 * LicenseIsBetterChoice ranks it higher by status, then OEM flag, then issue date. The running
 * rank is updated through a ref parameter, and -1 means no record matched.
 */
using System;
using static IntervalZero.RTX64.Config.Product;

namespace Rtx64ControlPanel
{
  internal class BestLicense
  {
    public static int PickBestLicense(string featureName, RT_LICENSE_INFO[] licenseInfo, int majorVersion)
    {
      int nLicenses = licenseInfo.Length;
      int nMajorLicenseVersion = 0;
      FeatureRank rankBestFeature = FeatureRank.FEATURE_RANK_INVALID;
      int nBestFeatureIndex = -1;

      // An empty feature name or an empty array returns -1 at once.
      if (String.IsNullOrEmpty(featureName) || nLicenses <= 0)
        return nBestFeatureIndex;

      if (majorVersion == 0)
        nMajorLicenseVersion = 3; // Leave emulation can ask for license version zero.
      else
        nMajorLicenseVersion = majorVersion;

      for (int i = 0; i < nLicenses; i++)
      {
        if(String.Compare(featureName, licenseInfo[i].featureName, StringComparison.CurrentCultureIgnoreCase) == 0
           && (licenseInfo[i].majorVersion == nMajorLicenseVersion))
        {
          if (-1 == nBestFeatureIndex)
          {
            nBestFeatureIndex = i;
            rankBestFeature = ComputeLicenseRank(licenseInfo[nBestFeatureIndex]); // Default case.
          }
          else
          {
            // rankBestFeature goes by ref, so it follows the chosen record without being
            // recomputed.
            if(LicenseIsBetterChoice(ref rankBestFeature,
                                     licenseInfo[nBestFeatureIndex],
                                     licenseInfo[i]))
            {
              nBestFeatureIndex = i;
            }
          }
        }

      }

      return nBestFeatureIndex;
    }

    /// <summary>
    /// VALID and VALIDATING rank alike, as do INVALID_DONGLE and DONGLE_LESS; any other status
    /// ranks invalid.
    /// </summary>
    private static FeatureRank ComputeLicenseRank(RT_LICENSE_INFO theLicenseInfo)
    {
        if (RT_FEATURE_LICENSE_STATUS.RT_FEATURE_LICENSE_STATUS_VALID == theLicenseInfo.status ||
           (RT_FEATURE_LICENSE_STATUS.RT_FEATURE_LICENSE_STATUS_VALIDATING == theLicenseInfo.status))
        {
            return FeatureRank.FEATURE_RANK_VALID;
        }

        if (RT_FEATURE_LICENSE_STATUS.RT_FEATURE_LICENSE_STATUS_INVALID_DONGLE == theLicenseInfo.status)
        {
            return FeatureRank.FEATURE_RANK_INVALID_DONGLE;
        }

        if (RT_FEATURE_LICENSE_STATUS.RT_FEATURE_LICENSE_STATUS_DONGLE_LESS == theLicenseInfo.status)
        {
            return FeatureRank.FEATURE_RANK_INVALID_DONGLE;
        }

        if (RT_FEATURE_LICENSE_STATUS.RT_FEATURE_LICENSE_STATUS_EXPIRED == theLicenseInfo.status)
        {
            return FeatureRank.FEATURE_RANK_EXPIRED;
        }

        return  FeatureRank.FEATURE_RANK_INVALID;
    }

    private static bool LicenseIsBetterChoice(ref FeatureRank rank, RT_LICENSE_INFO oldLicenseInfo, RT_LICENSE_INFO newLicenseInfo)
    {
      FeatureRank newFeatureRank = ComputeLicenseRank(newLicenseInfo);

      bool bNewLicenseIsBetter = IsNewLicenseBetter(rank, IsLicenseOEM(oldLicenseInfo), newFeatureRank, IsLicenseOEM(newLicenseInfo), LicenseIssueDateIsMoreRecent(oldLicenseInfo.issueDate, newLicenseInfo.issueDate));
      
      if(bNewLicenseIsBetter)
        rank = newFeatureRank;

      return bNewLicenseIsBetter;
    }

    /// <summary>
    /// While the best is below valid, any strictly higher rank wins: EXPIRED (1) is replaced by
    /// INVALID_DONGLE (2). Once it is valid, only a valid candidate can win: non-OEM beats OEM, OEM
    /// never beats non-OEM, and otherwise only a later issue date wins, so ties keep the earlier
    /// index.
    /// </summary>
    private static bool IsNewLicenseBetter(FeatureRank oldRank, bool oldLicenseIsOem, FeatureRank newRank, bool newLicenseIsOem, bool newIssueDateMoreRecent)
    {
        if (oldRank < FeatureRank.FEATURE_RANK_VALID)
            return ((int)newRank > (int)oldRank);

        if (FeatureRank.FEATURE_RANK_VALID == newRank) // The candidate feature is licensed.
        {
            if(oldLicenseIsOem && (!newLicenseIsOem))
              return true;
            else if (newLicenseIsOem && (!oldLicenseIsOem))
              return false;
            else
              return newIssueDateMoreRecent;
        }
        
        return false;
    }

    // These two methods should be implemented in the RT_LICENSE_INFO itself.

    static bool IsOptionsFromOemLicense(string options)
    {
      // Case-insensitive substring search, so "OEM=1" anywhere in the options also counts.
      string lowerCaseOptions = options.ToLower();
      return lowerCaseOptions.Contains("oem=1");
    }

    static bool IsLicenseOEM(RT_LICENSE_INFO licenseInfo)
    {
      return IsOptionsFromOemLicense(licenseInfo.options.Raw);
    }

    private static bool LicenseIssueDateIsMoreRecent(RT_LICENSE_ISSUE_DATE date1, RT_LICENSE_ISSUE_DATE date2)
    {
        // Strictly greater, so equal dates report false and keep the older record.
        return (RT_LICENSE_ISSUE_DATE_Wrapper)date2 > (RT_LICENSE_ISSUE_DATE_Wrapper)date1;
    }

    /// <summary>
    /// The numeric order matters: IsNewLicenseBetter compares these values directly.
    /// </summary>
    private enum FeatureRank
    {
      FEATURE_RANK_INVALID = 0,
      FEATURE_RANK_EXPIRED = 1,
      FEATURE_RANK_INVALID_DONGLE = 2,
      FEATURE_RANK_VALID = 3,
    }
  }
}
