using System.Runtime.CompilerServices;

// DeviceManipulator.FetchDeviceInfo is internal and the MachineApp forms call it.
[assembly: InternalsVisibleTo("MachineApp")]
