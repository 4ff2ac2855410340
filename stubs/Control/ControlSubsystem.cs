// Stand-in for the subsystem control library. The real-time kernel is a device and is not rebuilt:
// starting and stopping only change the state kept in StandInStore and tell the message bus.
using RTX64MessageBusManaged;

namespace IntervalZero.RTX64.Control
{
    public enum SubsystemState
    {
        Stopped = 0,
        Started = 1
    }

    public class Subsystem
    {
        public SubsystemState State => StandInStore.Get("SubsystemState", SubsystemState.Stopped);

        public SubsystemState StateEx => State;

        public void Start()
        {
            StandInStore.Set("SubsystemState", SubsystemState.Started);
            if (new Config.Subsystem().RestartNeeded == Config.RestartKind.RestartSubSystem)
            {
                StandInStore.Delete(Config.Subsystem.RestartNeededName);
            }
            MessageBusAPIs.Broadcast(RTMB_SUBSYSTEM_EVENT.RTMB_SUBSYSTEM_START);
            // The stack set to start with the subsystem starts only under StartTcpipStack's rule.
            if (new Config.Network(0).AutoStart && IsStackLicensed)
            {
                StartTcpipStack();
            }
        }

        private static bool IsStackLicensed => new Config.Product().IsTcpStackLicensed(Config.ProductModel.StackType.RttcpIp);

        /// <summary>
        /// Stopping the subsystem stops its TCP/IP stack and disables monitoring.
        /// </summary>
        public void Stop()
        {
            StandInStore.Set("SubsystemState", SubsystemState.Stopped);
            StandInStore.Set("TcpipStackStarted", false);
            StandInStore.Set("MonitorState", Monitor.Subsystem.MonitorState.Disabled);
            StandInStore.Delete("MonitorSessionFile");
            MessageBusAPIs.Broadcast(RTMB_SUBSYSTEM_EVENT.RTMB_SUBSYSTEM_STOP);
        }

        /// <summary>
        /// False when the subsystem is not running; refuses while the stack is not licensed.
        /// </summary>
        public bool StartTcpipStack()
        {
            if (!IsStackLicensed)
            {
                throw new RTX64Exception("The RT-TCP/IP stack is not licensed.");
            }
            if (State != SubsystemState.Started)
            {
                return false;
            }
            StandInStore.Set("TcpipStackStarted", true);
            StandInStore.Delete(new Config.Network(0).RestartNeededName);
            return true;
        }

        public bool StopTcpipStack()
        {
            StandInStore.Set("TcpipStackStarted", false);
            return true;
        }
    }
}
