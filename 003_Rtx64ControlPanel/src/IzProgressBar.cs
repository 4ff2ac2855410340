using System.Windows.Controls;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// A progress bar that shows a percentage, or runs without one while the end is unknown.
    /// </summary>
    public class IzProgressBar : ProgressBar
    {
        public IzProgressBar()
        {
            Minimum = 0;
            Maximum = 100;
            Height = 4;
        }

        public double PercentDone
        {
            get => Value;
            set => Value = value;
        }

        public bool IsIndeterminent
        {
            get => IsIndeterminate;
            set => IsIndeterminate = value;
        }
    }
}
