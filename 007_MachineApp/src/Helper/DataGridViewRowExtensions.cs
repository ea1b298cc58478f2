using MachineApp.Models;
using System.Windows.Forms;

namespace MachineApp.Helper
{
    public static class DataGridViewRowExtensions
    {
        /// <summary>
        /// The database pair a row of the transfer grid is bound to; null for no row.
        /// </summary>
        public static TransferMachineDataModel ToTransferMachineDataModel(this DataGridViewRow row)
        {
            return row?.DataBoundItem as TransferMachineDataModel;
        }
    }
}
