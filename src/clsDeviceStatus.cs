/*
 * Carries a device's serial, VID and PID into update checks.
 */
namespace BravaNia
{
    public class clsDeviceStatus
    {
        public ushort deviceVID, devicePID;
        public string serialNumber = "";
        public bool OverrideVersion = false;
    }
}
