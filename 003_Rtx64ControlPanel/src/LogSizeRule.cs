/*
 * Validates the maximum log file size typed on the MonitorSettings page against the Minimum and
 * Maximum of that page's MonitorLogSlider. A value that is null, can't be parsed as an int, or
 * falls outside the range gets a message. The message is shown through Error.DisplayError, the
 * size label is reset, and an invalid result is returned.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Controls;

namespace Rtx64ControlPanel
{
    public class LogSizeRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {

            // On any other page the rule accepts everything, since the slider bounds it checks are
            // only reachable through MonitorSettings.
            if (!(RoutedCommands.CurrentPage is MonitorSettings monitorPage))
                return new ValidationResult(true, null);

            var errMsg = new StringBuilder();
            if (value == null)
            {
                errMsg.AppendFormat("Invalid value assigned to {0}: must be between {1} and {2} megabytes (inclusive).", "maximum log file size", monitorPage.MonitorLogSlider.Minimum, monitorPage.MonitorLogSlider.Maximum);
            }
            else
            {
                try
                {
                    // Parsing uses the current thread culture, not the cultureInfo argument; parse
                    // failures and overflow reach the catch and get the same range message. With a
                    // 1 to 100 slider, "250" parses but fails the range check.
                    int val = int.Parse(value.ToString(), NumberStyles.Any);
                    if (val < monitorPage.MonitorLogSlider.Minimum || val > monitorPage.MonitorLogSlider.Maximum)
                    {
                        errMsg.AppendFormat("Invalid value assigned to {0}: must be between {1} and {2} megabytes (inclusive).", "maximum log file size", monitorPage.MonitorLogSlider.Minimum, monitorPage.MonitorLogSlider.Maximum);
                    }
                }
                catch(Exception)
                {
                    errMsg.AppendFormat("Invalid value assigned to {0}: must be between {1} and {2} megabytes (inclusive).", "maximum log file size", monitorPage.MonitorLogSlider.Minimum, monitorPage.MonitorLogSlider.Maximum);

                }
            }
            if (errMsg.Length == 0)
                return new ValidationResult(true, null);
            else
            {
                Error.DisplayError(string.Format("Error setting maximum log file size to {0}.\n\n{1}", value, errMsg));
                // Puts the label back to the subsystem's current LogSizeMax so the rejected text
                // is not left showing.
                monitorPage.MonitorLogSizeLabel.Text = RoutedCommands.MonitorSubsystem.LogSizeMax.ToString();
                return new ValidationResult(false, errMsg.ToString());
            }
        }
    }
}
