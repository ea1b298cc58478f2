/*
 * Sends notification mail configured from appSettings, and provides a DataGridView button cell
 * that can be drawn in a disabled state. SendEmail reads every setting at call time, so a changed
 * configuration applies to the next send, and it reports failures through DeviceHelper's error log
 * instead of throwing. The button cell keeps its own Enabled flag, carries it through Clone, and
 * its Paint override draws a grayed button when the flag is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Configuration;
using System.Windows.Forms;
using System.Drawing;

namespace MachineApp.Helper
{
    public static class Utilities
    {
        private static string HostName => ConfigurationManager.AppSettings["HostName"];
        private static string FromAddress => ConfigurationManager.AppSettings["FromAddress"];
        private static string SenderEmail => ConfigurationManager.AppSettings["SenderEmail"];
        private static string Password => ConfigurationManager.AppSettings["Password"];
        private static string DisplayName => ConfigurationManager.AppSettings["DisplayName"];
        /// <summary>
        /// PortNumber defaults to 1 when the key is missing or not an integer; EnableSsl defaults
        /// to true on the same terms.
        /// </summary>
        public static int PortNumber => int.TryParse(ConfigurationManager.AppSettings["PortNumber"], out int val) ? val : 1;
        public static bool EnableSsl => bool.TryParse(ConfigurationManager.AppSettings["EnableSsl"], out bool val) ? val : true;
        /// <summary>
        /// Recipients are split on commas with no trimming, so "a@x, b@y" yields " b@y" with a
        /// leading space; a missing key makes Split throw, and the getter returns null.
        /// </summary>
        public static List<string> ToAddressLst
        {
            get
            {
                try
                {
                    string EmailLst = ConfigurationManager.AppSettings["ToAddressLst"];
                    return EmailLst.Split(',').ToList();
                }
                catch (Exception)
                {
                    return null;
                }

            }
        }
        /// <summary>
        /// Builds and sends one message to every configured recipient. Any failure, including a
        /// null recipient list or an invalid address, is written to the error log.
        /// </summary>
        public static void SendEmail(string masage, string subject)
        {
            try
            {
                MailMessage mail = new MailMessage();
                // FromAddress must be a valid address; otherwise MailAddress throws before any
                // recipient is added.
                mail.From = new MailAddress(FromAddress, DisplayName);
                foreach (var emiAddress in ToAddressLst)
                {
                    mail.To.Add(new MailAddress(emiAddress));
                }
                mail.Subject = subject;
                mail.Body = masage;
                SmtpClient smtp = new SmtpClient(HostName, PortNumber);
                smtp.EnableSsl = EnableSsl;
                // int.MaxValue milliseconds, about 24.8 days, so Send effectively waits until the
                // server finishes or the connection fails.
                smtp.Timeout = int.MaxValue;
                smtp.UseDefaultCredentials = false;
                // Explicit credentials from configuration replace the default Windows credentials
                // disabled on the line above.
                smtp.Credentials = new NetworkCredential(SenderEmail, Password);
                smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
                smtp.Send(mail);
            }
            catch (Exception ex)
            {
                DeviceHelper.CreateErrorFileAndWritError(ex, " SendEmail:  ");
            }
        }
    }
    public class DataGridViewDisableButtonCell : DataGridViewButtonCell
    {

        /// <summary>
        /// Backing value for Enabled; it is set to true in the constructor, so new cells start
        /// enabled.
        /// </summary>
        private bool enabledValue;
        public bool Enabled
        {
            get
            {
                return enabledValue;
            }
            set
            {
                enabledValue = value;
            }
        }

        // Override the Clone method so that the Enabled property is copied.
        public override object Clone()
        {
            // base.Clone copies the standard cell state, and Enabled is copied separately because
            // the grid creates cells by cloning a template, which would otherwise reset the flag
            // to true.
            DataGridViewDisableButtonCell cell =
                (DataGridViewDisableButtonCell)base.Clone();
            cell.Enabled = this.Enabled;
            return cell;
        }

        public DataGridViewDisableButtonCell()
            : base()
        {
            this.enabledValue = true;
        }

        // Override the Paint method so that cells render with a Disabled state
        // when the Enabled property is set to false.
        protected override void Paint(System.Drawing.Graphics graphics,
            System.Drawing.Rectangle clipBounds, System.Drawing.Rectangle cellBounds,
            int rowIndex, DataGridViewElementStates elementState, object value,
            object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle,
            DataGridViewAdvancedBorderStyle advancedBorderStyle,
            DataGridViewPaintParts paintParts)
        {

            // In the disabled state, background, border, button and text are drawn by hand instead
            // of by the base class.
            if (!this.enabledValue)
            {
                // Draw the cell background, if specified.
                if ((paintParts & DataGridViewPaintParts.Background) ==
                    DataGridViewPaintParts.Background)
                {
                    SolidBrush cellBackground =
                        new SolidBrush(cellStyle.BackColor);
                    graphics.FillRectangle(cellBackground, cellBounds);
                    // The brush is disposed right after use because a new one is created on every
                    // paint.
                    cellBackground.Dispose();
                }

                // Draw the cell borders, if specified.
                if ((paintParts & DataGridViewPaintParts.Border) ==
                    DataGridViewPaintParts.Border)
                {
                    PaintBorder(graphics, clipBounds, cellBounds, cellStyle,
                        advancedBorderStyle);
                }

                // Calculate the area in which to draw the button.
                Rectangle buttonArea = cellBounds;
                // BorderWidths gives the left, top, right and bottom border thicknesses as X, Y,
                // Width and Height; with 0, 0, 1, 1 a 100x30 cell at (0,0) yields a 99x29 button
                // at (0,0).
                Rectangle buttonAdjustment =
                    this.BorderWidths(advancedBorderStyle);
                buttonArea.X += buttonAdjustment.X;
                buttonArea.Y += buttonAdjustment.Y;
                buttonArea.Height -= buttonAdjustment.Height;
                buttonArea.Width -= buttonAdjustment.Width;

                // Draw the disabled button.                
                ButtonRenderer.DrawButton(graphics, buttonArea,
                    System.Windows.Forms.VisualStyles.PushButtonState.Disabled);

                // Draw the disabled button text. 
                if (this.FormattedValue is String)
                {
                    // Only string values get text, drawn in the system gray with the grid's font
                    // inside the button area.
                    TextRenderer.DrawText(graphics,
                        (string)this.FormattedValue,
                        this.DataGridView.Font,
                        buttonArea, SystemColors.GrayText);
                }
            }
            else
            {
                // Draw the cell as enabled, using inherited rendering. 
                base.Paint(graphics, clipBounds, cellBounds, rowIndex,
                    elementState, value, formattedValue, errorText,
                    cellStyle, advancedBorderStyle, paintParts);
            }
        }
    }
}
