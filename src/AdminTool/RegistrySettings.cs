using RLACommon;

namespace AdminTool
{
    /// <summary>
    /// The admin tool's own settings in the registry: the application language and the admin's
    /// display name in chat conversations. The chat options are kept by RLAChat's settings.
    /// </summary>
    internal sealed class RegistrySettings : RegistrySettingsBase
    {
        /// <summary>
        /// The admin's name as shown to users in chat conversations.
        /// </summary>
        public string AdminName { get; set; }

        /// <summary>
        /// The application and help language: ENUS, DE, ES or FR.
        /// </summary>
        public string Language { get; set; }

        public RegistrySettings() : base(@"HKEY_CURRENT_USER\Software\Zallevia Didactic\RLA6\AdminTool")
        {
            AdminName = "Admin";
            Language = "ENUS";
        }
    }
}
