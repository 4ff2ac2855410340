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
            if (StandInStore.Get("RestartNeeded", Config.RestartKind.None) == Config.RestartKind.RestartSubSystem)
            {
                StandInStore.Delete("RestartNeeded");
            }
            MessageBusAPIs.Broadcast(RTMB_SUBSYSTEM_EVENT.RTMB_SUBSYSTEM_START);
        }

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
        /// False when the subsystem is not running.
        /// </summary>
        public bool StartTcpipStack()
        {
            if (State != SubsystemState.Started)
            {
                return false;
            }
            StandInStore.Set("TcpipStackStarted", true);
            StandInStore.Delete("TcpipRestartNeeded");
            return true;
        }

        public bool StopTcpipStack()
        {
            StandInStore.Set("TcpipStackStarted", false);
            return true;
        }
    }
}
