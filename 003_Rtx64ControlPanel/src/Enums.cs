/*
 * Enumerations for a force-stop subsystem choice with fixed uint values, and for VSStatus tool
 * states.
 */
namespace Rtx64ControlPanel
{
    public enum ForceStopSubsystemChoice : uint
    {
        Cancel = 0,
        Terminate = 1,
        ForceStop = 2
    }
    public enum VSStatus
    {
        ToolsNotInstalled,
        ToolsInstalled,
        ToolsConfigured
    };
}
