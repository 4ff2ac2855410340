using System.Windows;
using System.Security.Principal;
using IntervalZero.RTX64.Applications.Controls;


namespace Rtx64ControlPanel
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    /// 
    public partial class App : Application
    {
    }
}
