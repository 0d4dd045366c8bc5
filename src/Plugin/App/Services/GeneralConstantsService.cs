/*
 * Supplies fixed plugin-wide values through IGeneralConstantsService: the version, the license
 * module id, the keys and display names of the regular and tip payment types, the user PIN, the
 * error-reporting and log endpoints, the project name and the release type.
 */
using System;
using Plugin.Sdk.Interfaces;

namespace Plugin.App.Services {
    public sealed class GeneralConstantsService : IGeneralConstantsService {
        public const string Version = "0.1.1.26";
        public const int PluginLicense = 21016318;
        public const string PaymentKey = "NGeniusPayment";
        public const string PaymentName = "N-Genius payment type";
        public const string PaymentTipKey = "NGeniusTipPayment";
        public const string PaymentTipName = "N-Genius tip payment type";
        /// <summary>
        /// Returns the same constant as PluginLicense, so callers going through the interface and
        /// code using the constant directly read one value.
        /// </summary>
        public int PluginLicenseModuleId => PluginLicense;
        public string IikoUserPin => "YOUR_USER_PIN";
        public string SentryDsn => "https://YOUR_SENTRY_KEY@sentry.vendor.example/96";
        public string ElkUrl => "https://crm4rest.elk.vendor.example";
        public string ProjectName => "iiko-vendor-ngenius";
        public string ReleaseVersion => Version;
        public string ReleaseType => "dev";
    }
}
