using System.Drawing;

namespace MachineApp.Properties
{
    /// <summary>
    /// The program's images. The logo the forms show did not come with the source, so a blank
    /// image of the logo's place takes its part.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap logosized
        {
            get { return new Bitmap(1, 1); }
        }
    }
}
