using System.Runtime.CompilerServices;
using System.Configuration;
using System.Diagnostics;
using System.CodeDom.Compiler;

namespace Rtx64ControlPanel.Properties
{
    /// <summary>
    /// Generated file.
    /// </summary>
    /// <exclude/>
    [CompilerGenerated(), GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(Synchronized(new Settings())));

        /// <summary>
        /// Gets the default settings instance.
        /// </summary>
        /// <value>The default settings instance.</value>
        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// Gets or sets the windows energy performance bias slider value.
        /// </summary>
        /// <value>
        /// The windows energy performance bias slider value.
        /// </value>
        [UserScopedSetting(), DebuggerNonUserCode(), DefaultSettingValue("0")]
        public int WindowsEnergyPerformanceBiasSliderValue
        {
            get
            {
                return ((int)(this["WindowsEnergyPerformanceBiasSliderValue"]));
            }
            set
            {
                this["WindowsEnergyPerformanceBiasSliderValue"] = value;
            }
        }
    }
}
