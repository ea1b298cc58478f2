using System;

namespace BioMetrixCore
{
    /// <summary>
    /// One connection to a fingerprint time clock through the zkemkeeper SDK. The callback given at
    /// construction is told when the connection is made ("Connected"); a device that goes off would
    /// report "Disconnected", which the stand-in device never does.
    /// </summary>
    public class ZkemClient : zkemkeeper.CZKEM
    {
        private readonly Action<object, string> _raiseDeviceEvent;

        public ZkemClient(Action<object, string> raiseDeviceEvent)
        {
            _raiseDeviceEvent = raiseDeviceEvent;
        }

        public new bool Connect_Net(string IPAdd, int Portl)
        {
            bool connected = base.Connect_Net(IPAdd, Portl);
            if (connected) _raiseDeviceEvent?.Invoke(this, "Connected");
            return connected;
        }
    }
}
