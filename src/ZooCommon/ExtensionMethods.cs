/*
 * Converts Rhino plug-in license data into this library's ZooLicense form. Capability flags are
 * mapped one by one from Rhino's enum, and CopyPluginLicenseData uses that mapping while copying
 * titles, icon, expiry and product license onto the license's header and data.
 */
using Newtonsoft.Json.Linq;
using Rhino;
using Rhino.Runtime;
using Rhino.UI;
using System;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using ValidateDigitalSignature;

namespace ZooCommon
{
    static class ExtensionMethods
    {
        /// <summary>
        /// Each Rhino flag is tested on its own, so combinations carry over. For example,
        /// CommercialLicense|EducationLicense becomes Commercial|Education, and ZooLicense becomes
        /// GetLicenseExternalCapability. A filter of zero returns zero.
        /// </summary>
        internal static LicenseCapabilities ConvertToZooLicenseCapabilities(Rhino.PlugIns.LicenseCapabilities filter)
        {
            // This method maps a RhinoLicenseCapabilities value to the ZooLicenseCapabilities
            // Example; LicenseCapabilities.CommercialLicense -> LicenseCapabilities.Commercial
            //          LicenseCapabilities.EducationLicense  -> LicenseCapabilities.Education

            // The code below is perhaps overly complex, for maintainability and future enhancement
            LicenseCapabilities capability = (LicenseCapabilities)0;
            if ((filter & Rhino.PlugIns.LicenseCapabilities.NonCommercialLicense) == Rhino.PlugIns.LicenseCapabilities.NonCommercialLicense)
                capability |= LicenseCapabilities.NonCommercial;

            if ((filter & Rhino.PlugIns.LicenseCapabilities.CommercialLicense) == Rhino.PlugIns.LicenseCapabilities.CommercialLicense)
                capability |= LicenseCapabilities.Commercial;

            if ((filter & Rhino.PlugIns.LicenseCapabilities.EducationLicense) == Rhino.PlugIns.LicenseCapabilities.EducationLicense)
                capability |= LicenseCapabilities.Education;

            if ((filter & Rhino.PlugIns.LicenseCapabilities.DistributionLicense) == Rhino.PlugIns.LicenseCapabilities.DistributionLicense)
                capability |= LicenseCapabilities.Distribution;

            if ((filter & Rhino.PlugIns.LicenseCapabilities.WebDistributionLicense) == Rhino.PlugIns.LicenseCapabilities.WebDistributionLicense)
                capability |= LicenseCapabilities.WebDistribution;

            if ((filter & Rhino.PlugIns.LicenseCapabilities.TrialLicense) == Rhino.PlugIns.LicenseCapabilities.TrialLicense)
                capability |= LicenseCapabilities.Trial;

            if ((filter & Rhino.PlugIns.LicenseCapabilities.ZooLicense) == Rhino.PlugIns.LicenseCapabilities.ZooLicense)
                capability |= LicenseCapabilities.GetLicenseExternalCapability;

            // The range check runs after the mapping, so a value of 511 or more throws instead of
            // returning a partial result.
            if (((int)filter) >= 511)
                throw new ArgumentException("Unexpected license capability");

            return capability;
        }

        public static void CopyPluginLicenseData(this ZooLicense license, Rhino.PlugIns.LicenseData licenseData, ZooClientParameters parameters)
        {
            // When licenseData is null or fails IsValid(true), the license is left untouched.
            if (licenseData != null && licenseData.IsValid(true))
            {
                license.Header.ProductTitle = parameters.ProductTitle;
                license.Data.LicenseTitle = licenseData.LicenseTitle;
                license.Data.ProductIcon = licenseData.ProductIcon;
                license.Data.RequiresOnlineValidation = licenseData.RequiresOnlineValidation;
                // Capabilities come from the parameters, not from licenseData.
                license.Data.Capabilities = ExtensionMethods.ConvertToZooLicenseCapabilities(parameters.Capabilities);
                license.Data.DateToExpire = licenseData.DateToExpire;
                license.Data.ProductLicense = licenseData.ProductLicense;

                // An existing deadline is kept; only an unset one (MinValue) gets network time
                // plus six days.
                if (license.Data.OnlineValidationRequiredBefore == DateTime.MinValue)
                    license.Data.OnlineValidationRequiredBefore = Time.NtpDateTimeNow().AddDays(6);
            }
        }
    }
}
