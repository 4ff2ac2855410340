/*
 * Validates the monitor transfer buffer size typed on the MonitorSettings page against the Minimum
 * and Maximum of MonitorMemorySlider. Null, unparsable or out-of-range input gets a message, which
 * is shown through Error.DisplayError. The size label is then reset and an invalid
 * ValidationResult is returned. Any other current page makes the rule accept.
 */
using System.Globalization;
using System.Text;

using System.Windows.Controls;

namespace Rtx64ControlPanel
{
    public class MemoryRule : ValidationRule
    {
        public MemoryRule()
        {
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (!(RoutedCommands.CurrentPage is MonitorSettings monitorPage))
                return new ValidationResult(true, null);

            var errMsg = new StringBuilder();
            if (value == null)
            {
                errMsg.AppendFormat("Invalid value assigned to {0}: must be between {1} and {2} megabytes (inclusive).", "monitor transfer buffer size", monitorPage.MonitorMemorySlider.Minimum, monitorPage.MonitorMemorySlider.Maximum);
            }
            else
            {
                try
                {
                    // NumberStyles.Any lets signs, group separators and a decimal point through,
                    // but a nonzero fraction such as "2.5" still fails int.Parse. That failure and
                    // overflow land in the catch below.
                    int val = int.Parse(value.ToString(), NumberStyles.Any);
                    if (val < monitorPage.MonitorMemorySlider.Minimum || val > monitorPage.MonitorMemorySlider.Maximum)
                    {
                        errMsg.AppendFormat("Invalid value assigned to {0}: must be between {1} and {2} megabytes (inclusive).", "monitor transfer buffer size", monitorPage.MonitorMemorySlider.Minimum, monitorPage.MonitorMemorySlider.Maximum);
                    }
                }
                catch
                {
                    errMsg.AppendFormat("Invalid value assigned to {0}: must be between {1} and {2} megabytes (inclusive).", "monitor transfer buffer size", monitorPage.MonitorMemorySlider.Minimum, monitorPage.MonitorMemorySlider.Maximum);

                }
            }
            if (errMsg.Length == 0)
                return new ValidationResult(true, null);
            else
            {
                Error.DisplayError(string.Format("Error setting monitor transfer buffer size to {0}.\n\n{1}", value, errMsg));
                // Restores the label to the subsystem's MTBSize so the displayed value matches
                // what is actually set.
                monitorPage.MonitorMemorySizeLabel.Text = RoutedCommands.MonitorSubsystem.MTBSize.ToString();
                return new ValidationResult(false, errMsg.ToString());
            }
        }
    }
}
