namespace Brasatro.Talsavio.Licensing.Licensevalidation.Properties {
    /// <summary>
    ///   A strongly-typed resource class for the registration and about windows' strings. It reads the same
    ///   resources as EmbeddedResources.LicenseResources.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource {

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get { return EmbeddedResources.LicenseResources.ResourceManager; }
        }

        internal static string ACTIVATION_NO_LICENSE_KEY_ID {
            get { return ResourceManager.GetString("ACTIVATION_NO_LICENSE_KEY_ID", resourceCulture); }
        }

        internal static string APP_ABOUT {
            get { return ResourceManager.GetString("APP_ABOUT", resourceCulture); }
        }

        internal static string APP_ACTIVATE {
            get { return ResourceManager.GetString("APP_ACTIVATE", resourceCulture); }
        }

        internal static string APP_CLOSE {
            get { return ResourceManager.GetString("APP_CLOSE", resourceCulture); }
        }

        internal static string APP_LICENSE_FILE_IDENTIFIER {
            get { return ResourceManager.GetString("APP_LICENSE_FILE_IDENTIFIER", resourceCulture); }
        }

        internal static string APP_NO_RESTRICTION {
            get { return ResourceManager.GetString("APP_NO_RESTRICTION", resourceCulture); }
        }

        internal static string BROWSE_FILE_FILTER {
            get { return ResourceManager.GetString("BROWSE_FILE_FILTER", resourceCulture); }
        }

        internal static string COMPANYCONTACTEMAIL_ID {
            get { return ResourceManager.GetString("COMPANYCONTACTEMAIL_ID", resourceCulture); }
        }

        internal static string COMPANYCONTACT_ID {
            get { return ResourceManager.GetString("COMPANYCONTACT_ID", resourceCulture); }
        }

        internal static string COMPANY_ID {
            get { return ResourceManager.GetString("COMPANY_ID", resourceCulture); }
        }

        internal static string DEFAULT_LICENSE_SERVER_URL {
            get { return ResourceManager.GetString("DEFAULT_LICENSE_SERVER_URL", resourceCulture); }
        }

        internal static string DNS_SUFFIX_SEPARATOR {
            get { return ResourceManager.GetString("DNS_SUFFIX_SEPARATOR", resourceCulture); }
        }

        internal static string LICENSE_ACTIVATION_REQUEST {
            get { return ResourceManager.GetString("LICENSE_ACTIVATION_REQUEST", resourceCulture); }
        }

        internal static string LICENSE_ACTIVE {
            get { return ResourceManager.GetString("LICENSE_ACTIVE", resourceCulture); }
        }

        internal static string LICENSE_CONNECTED {
            get { return ResourceManager.GetString("LICENSE_CONNECTED", resourceCulture); }
        }

        internal static string LICENSE_CONTACT_PUBLISHER {
            get { return ResourceManager.GetString("LICENSE_CONTACT_PUBLISHER", resourceCulture); }
        }

        internal static string LICENSE_EVALUATION {
            get { return ResourceManager.GetString("LICENSE_EVALUATION", resourceCulture); }
        }

        internal static string LICENSE_EVALUATION_COUNT {
            get { return ResourceManager.GetString("LICENSE_EVALUATION_COUNT", resourceCulture); }
        }

        internal static string LICENSE_EVALUATION_EXPIRED {
            get { return ResourceManager.GetString("LICENSE_EVALUATION_EXPIRED", resourceCulture); }
        }

        internal static string LICENSE_FLOATINGCURRENT {
            get { return ResourceManager.GetString("LICENSE_FLOATINGCURRENT", resourceCulture); }
        }

        internal static string LICENSE_FLOATINGCURRENT_COUNT {
            get { return ResourceManager.GetString("LICENSE_FLOATINGCURRENT_COUNT", resourceCulture); }
        }

        internal static string LICENSE_FLOATINGCURRENT_PROMPT {
            get { return ResourceManager.GetString("LICENSE_FLOATINGCURRENT_PROMPT", resourceCulture); }
        }

        internal static string LICENSE_INFORMATION {
            get { return ResourceManager.GetString("LICENSE_INFORMATION", resourceCulture); }
        }

        internal static string LICENSE_INFORMATION_PROMPT {
            get { return ResourceManager.GetString("LICENSE_INFORMATION_PROMPT", resourceCulture); }
        }

        internal static string LICENSE_INFORMATION_PROTECTION {
            get { return ResourceManager.GetString("LICENSE_INFORMATION_PROTECTION", resourceCulture); }
        }

        internal static string LICENSE_MACHINECODE_LABEL {
            get { return ResourceManager.GetString("LICENSE_MACHINECODE_LABEL", resourceCulture); }
        }

        internal static string LICENSE_NOT_FOUND {
            get { return ResourceManager.GetString("LICENSE_NOT_FOUND", resourceCulture); }
        }

        internal static string LICENSE_USAGE_LABEL {
            get { return ResourceManager.GetString("LICENSE_USAGE_LABEL", resourceCulture); }
        }

        internal static string REGISTRATION {
            get { return ResourceManager.GetString("REGISTRATION", resourceCulture); }
        }

        internal static string RESPONSE {
            get { return ResourceManager.GetString("RESPONSE", resourceCulture); }
        }

        internal static string RESPONSE_CONTACT_SALES_FOR_LICENSE {
            get { return ResourceManager.GetString("RESPONSE_CONTACT_SALES_FOR_LICENSE", resourceCulture); }
        }

        internal static string RESPONSE_DO_CONTACT {
            get { return ResourceManager.GetString("RESPONSE_DO_CONTACT", resourceCulture); }
        }

        internal static string RESPONSE_EVALUATION_LICENSE {
            get { return ResourceManager.GetString("RESPONSE_EVALUATION_LICENSE", resourceCulture); }
        }

        internal static string RESPONSE_FLOATINGCURRENT {
            get { return ResourceManager.GetString("RESPONSE_FLOATINGCURRENT", resourceCulture); }
        }

        internal static string RESPONSE_TYPE {
            get { return ResourceManager.GetString("RESPONSE_TYPE", resourceCulture); }
        }

        internal static string UNABLE_TO_ACTIVATE {
            get { return ResourceManager.GetString("UNABLE_TO_ACTIVATE", resourceCulture); }
        }

        internal static string UNABLE_TO_ACTIVATE_PROMPT {
            get { return ResourceManager.GetString("UNABLE_TO_ACTIVATE_PROMPT", resourceCulture); }
        }

        internal static string UNABLE_TO_ACTIVATE_REQUEST_ACCESS_PROMPT {
            get { return ResourceManager.GetString("UNABLE_TO_ACTIVATE_REQUEST_ACCESS_PROMPT", resourceCulture); }
        }
    }
}
