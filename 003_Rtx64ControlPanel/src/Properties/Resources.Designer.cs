using System.ComponentModel;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Runtime.CompilerServices;
using System;

namespace Rtx64ControlPanel.Properties
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode()]
    [CompilerGenerated()]
    public class Resources
    {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// Initializes a new instance of the <see cref="Resources"/> class.
        /// </summary>
        internal Resources()
        {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Rtx64ControlPanel.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to ClearExceptionValue {0} is invalid.  It must be 0, 1 or 2..
        /// </summary>
        public static string ClearExceptionValueInvalid
        {
            get
            {
                return ResourceManager.GetString("ClearExceptionValueInvalid", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error Changing the HAL Timer Period: (error code {0}).
        /// </summary>
        public static string ErrorChangingTheHALTimerPeriod0
        {
            get
            {
                return ResourceManager.GetString("ErrorChangingTheHALTimerPeriod0", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error Clearing Exception Type:{0} Timeout:{1}.
        /// </summary>
        public static string ErrorClearingExceptionType0Timeout1
        {
            get
            {
                return ResourceManager.GetString("ErrorClearingExceptionType0Timeout1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error Launching.
        /// </summary>
        public static string ErrorLaunching
        {
            get
            {
                return ResourceManager.GetString("ErrorLaunching", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error Setting FreeStackOnTerminateThread {0}.
        /// </summary>
        public static string ErrorSettingFreeStackOnTerminateThread0
        {
            get
            {
                return ResourceManager.GetString("ErrorSettingFreeStackOnTerminateThread0", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error Setting PriorityInversion..
        /// </summary>
        public static string ErrorSettingPriorityInversion
        {
            get
            {
                return ResourceManager.GetString("ErrorSettingPriorityInversion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error Setting Enabled for SpeedStep..
        /// </summary>
        public static string ErrorSettingSpeedStep
        {
            get
            {
                return ResourceManager.GetString("ErrorSettingSpeedStep", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error Setting Time Quantum:{0}.
        /// </summary>
        public static string ErrorSettingTimeQuantum0
        {
            get
            {
                return ResourceManager.GetString("ErrorSettingTimeQuantum0", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error Setting EnableWatchdog:{0}.
        /// </summary>
        public static string ErrorSettingWatchdogEnable0
        {
            get
            {
                return ResourceManager.GetString("ErrorSettingWatchdogEnable0", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error Setting UseStructuredException.
        /// </summary>
        public static string ErrorUseStructuredException
        {
            get
            {
                return ResourceManager.GetString("ErrorUseStructuredException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid HAL Timer Period value. The value must be between 100 and 10000 microseconds..
        /// </summary>
        public static string InvalidHALTimerPeriodValueMustBe11000
        {
            get
            {
                return ResourceManager.GetString("InvalidHALTimerPeriodValueMustBe11000", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid Time Quantum Specified.
        /// </summary>
        public static string InvalidTimeQuantumSpecified
        {
            get
            {
                return ResourceManager.GetString("InvalidTimeQuantumSpecified", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid value specified for EnableWatchdog (TimeOut). Must be either 0 (disabled), 1(enabled) .
        /// </summary>
        public static string InvalidValueSpecifiedForEnableWatchdogTimeOut
        {
            get
            {
                return ResourceManager.GetString("InvalidValueSpecifiedForEnableWatchdogTimeOut", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid value specified for FreeStackonTerminateThread. Must be a number between 0 and 1.
        /// </summary>
        public static string InvalidValueSpecifiedForFreeStackonTerminateThread
        {
            get
            {
                return ResourceManager.GetString("InvalidValueSpecifiedForFreeStackonTerminateThread", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid value specified for MonitorAutoRotateLogFiles - Must be either 0(disabled) or 1(enabled).
        /// </summary>
        public static string InvalidValueSpecifiedForMonitorAutoRotateLogFiles
        {
            get
            {
                return ResourceManager.GetString("InvalidValueSpecifiedForMonitorAutoRotateLogFiles", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid value specified for MonitorAutoStart. Must be either 0(disabled) or 1(enabled).
        /// </summary>
        public static string InvalidValueSpecifiedForMonitorAutoStart
        {
            get
            {
                return ResourceManager.GetString("InvalidValueSpecifiedForMonitorAutoStart", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid value specified for Monitor Enable. Must be either 0(disabled) or 1(enabled).
        /// </summary>
        public static string InvalidValueSpecifiedForMonitorEnable
        {
            get
            {
                return ResourceManager.GetString("InvalidValueSpecifiedForMonitorEnable", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid value specified for MonitorLogSizeMax. Is recognized in units of KB.  Minimum is 64.
        /// </summary>
        public static string InvalidValueSpecifiedForMonitorLogSizeMax
        {
            get
            {
                return ResourceManager.GetString("InvalidValueSpecifiedForMonitorLogSizeMax", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid value specified for MTB.  Must be in MB and be between 1024Mb and 4194304Mb.  Min always rounds to 2.
        /// </summary>
        public static string InvalidValueSpecifiedForMtbSize
        {
            get
            {
                return ResourceManager.GetString("InvalidValueSpecifiedForMtbSize", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid value specified for Priority Inversion - Must be either 0 (disabled) or 1(enabled).
        /// </summary>
        public static string InvalidValueSpecifiedForPriorityInversion
        {
            get
            {
                return ResourceManager.GetString("InvalidValueSpecifiedForPriorityInversion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid value specified for Enabled for SpeedStep. Must be either 0(disabled) or 1(enabled).
        /// </summary>
        public static string InvalidValueSpecifiedForSpeedStep
        {
            get
            {
                return ResourceManager.GetString("InvalidValueSpecifiedForSpeedStep", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid value specified for UseStructuredException. Must be either 0 (disabled)or 1(enabled).
        /// </summary>
        public static string InvalidValueSpecifiedForUseStructuredExceptionHandling
        {
            get
            {
                return ResourceManager.GetString("InvalidValueSpecifiedForUseStructuredExceptionHandling", resourceCulture);
            }
        }
    }
}
