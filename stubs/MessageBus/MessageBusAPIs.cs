// Stand-in for the subsystem's message bus: delivers messages between processes on this machine
// through one folder an endpoint under the temp folder. The control panel is endpoint 100001; any
// other program receives as its process id. Subsystem events go to every endpoint that receives.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace RTX64MessageBusManaged
{
    public enum RTMB_MESSAGE_TYPE
    {
        RTMB_MESSAGE_COMMAND = 1,
        RTMB_MESSAGE_SUBSYSTEM_EVENT = 2,
        RTMB_MESSAGE_STATUS = 3
    }

    public enum RTMB_SUBSYSTEM_EVENT
    {
        RTMB_SUBSYSTEM_START = 1,
        RTMB_SUBSYSTEM_STOP = 2,
        RTMB_SUBSYSTEM_PAUSE = 3,
        RTMB_SUBSYSTEM_RESUME = 4
    }

    public struct RTMB_SUBSYSTEM_EVENT_MESSAGE
    {
        public int SubsystemEvent;
    }

    public static class MessageBusAPIs
    {
        private const int ControlPanelEndpoint = 100001;

        private static readonly string BusFolder = Path.Combine(Path.GetTempPath(), "MessageBus");

        private static int OwnEndpoint =>
            Assembly.GetEntryAssembly()?.GetName().Name == "Rtx64ControlPanel" ? ControlPanelEndpoint : Process.GetCurrentProcess().Id;

        private static string Inbox(int endpoint) => Path.Combine(BusFolder, endpoint.ToString());

        public static void RtmbSend(int endpoint, RTMB_MESSAGE_TYPE type, byte[] data, bool wait)
        {
            string inbox = Inbox(endpoint);
            Directory.CreateDirectory(inbox);
            string name = $"{DateTime.UtcNow.Ticks:D20}-{Guid.NewGuid():N}.{(int)type}";
            File.WriteAllBytes(Path.Combine(inbox, name + ".tmp"), data);
            File.Move(Path.Combine(inbox, name + ".tmp"), Path.Combine(inbox, name));
        }

        /// <summary>
        /// Waits for the oldest message to this process of one of the given types.
        /// </summary>
        public static void RtmbRecieve(int[] types, out RTMB_MESSAGE_TYPE type, out int length, out byte[] data)
        {
            string inbox = Inbox(OwnEndpoint);
            Directory.CreateDirectory(inbox);
            while (true)
            {
                string file = Directory.GetFiles(inbox)
                    .Where(f => int.TryParse(Path.GetExtension(f).TrimStart('.'), out int t) && types.Contains(t))
                    .OrderBy(f => f, StringComparer.Ordinal)
                    .FirstOrDefault();
                if (file != null)
                {
                    data = File.ReadAllBytes(file);
                    File.Delete(file);
                    type = (RTMB_MESSAGE_TYPE)int.Parse(Path.GetExtension(file).TrimStart('.'));
                    length = data.Length;
                    return;
                }
                Thread.Sleep(200);
            }
        }

        public static RTMB_SUBSYSTEM_EVENT_MESSAGE ByteArrayToSubsystemEventMessage(byte[] data)
        {
            return new RTMB_SUBSYSTEM_EVENT_MESSAGE { SubsystemEvent = BitConverter.ToInt32(data, 0) };
        }

        public static void RtmbClose()
        {
            try
            {
                Directory.Delete(Inbox(OwnEndpoint), true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Sends a subsystem event to every endpoint that receives.
        /// </summary>
        internal static void Broadcast(RTMB_SUBSYSTEM_EVENT subsystemEvent)
        {
            if (!Directory.Exists(BusFolder))
            {
                return;
            }
            foreach (string inbox in Directory.GetDirectories(BusFolder))
            {
                if (int.TryParse(Path.GetFileName(inbox), out int endpoint))
                {
                    RtmbSend(endpoint, RTMB_MESSAGE_TYPE.RTMB_MESSAGE_SUBSYSTEM_EVENT, BitConverter.GetBytes((int)subsystemEvent), false);
                }
            }
        }
    }
}
