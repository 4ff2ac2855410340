namespace Rtx64Monitor
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Effects;
    using IntervalZero.RTX64;
    using System.Windows.Controls.Primitives;
    using System.Windows.Forms;
    using MessageBox = System.Windows.MessageBox;
    using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
    using Control = System.Windows.Forms.Control;
    using IntervalZero.RTX64.Monitor;
    using Microsoft.Win32;
    using System.Runtime.CompilerServices;
    using System.CodeDom.Compiler;

    /// <summary>
    /// Interaction logic for ManageSessionLogsPage.xaml
    /// </summary>
    public partial class ManageSessionLogsPage : IMonitorPage
    {
    }
}
