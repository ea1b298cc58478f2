using System.Drawing;
using System.Windows.Forms;

namespace MachineApp
{
    /// <summary>
    /// Placeholder laid over a grid that has no rows.
    /// </summary>
    public class DataEmpty : UserControl
    {
        public DataEmpty()
        {
            Dock = DockStyle.Fill;
            Controls.Add(new Label { Text = "No data", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
        }
    }
}
