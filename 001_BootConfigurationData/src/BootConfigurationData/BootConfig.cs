using System.Management;

namespace BootConfigurationData
{
    /// <summary>
    /// The element tree of one boot configuration object, built from the object itself down
    /// through the objects that its object lists name.
    /// </summary>
    internal class BootConfig
    {
        private readonly BCDDataElement _Root;

        internal BootConfig(BcdObject bcdObject)
        {
            _Root = new BCDDataElement(bcdObject, 0);
        }

        public override string ToString()
        {
            return _Root.ToString();
        }
    }
}
