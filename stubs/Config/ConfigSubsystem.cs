// Stand-in for the subsystem's configuration library: settings kept in StandInStore.
namespace IntervalZero.RTX64.Config
{
    public class Subsystem
    {
    }

    public class Product
    {
    }

    public class Network
    {
        public Network(uint stackId)
        {
            StackId = stackId;
        }

        public uint StackId { get; }
    }

    public class Device
    {
    }
}
