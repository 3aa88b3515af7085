/*
 * Supplies fixed plugin settings through IGeneralConstantsService: a license module id, a user
 * PIN, endpoints and a project name for error reporting and logging, and release metadata whose
 * version comes from the Version constant.
 */
using System;
using Plugin.Sdk.Interfaces;

namespace Plugin.App.Services
{
    public class GeneralConstantsService : IGeneralConstantsService
    {
        #region Constants

        public const int PluginLicense = 0;
        
        public const string Version = "0.1.45";

        #endregion
        
        
        public int PluginLicenseModuleId => PluginLicense;

        public string IikoUserPin => "<USER_PIN>";

        public string SentryDsn => "<SENTRY_DSN>";
        public string ElkUrl => "https://logs.example";
        public string ProjectName => "iiko-master-delivery";
        public string ReleaseVersion => Version;
        public string ReleaseType => "dev";
    }
}
