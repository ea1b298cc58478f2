using MachineApp.Helper;
using System;
using System.Windows.Forms;
using System.Timers;


namespace MachineApp
{
    static class Program
    {
        static System.Timers.Timer timer;

        [STAThread]
        static void Main()
        {
            // The timer starts before Application.Run and is kept in a static field so it lives
            // for the whole process.
            timer = new System.Timers.Timer(60 * 1000);
            timer.Elapsed += CheckTimeAndRestart;
            timer.Start();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            AppConfiguration.SetConnectionString();
            Application.ApplicationExit += new EventHandler(Application_ApplicationExit);
            FrmMain mainForm = new FrmMain();
            timer.SynchronizingObject = mainForm;
            Application.Run(mainForm);
        }

        private static void Application_ApplicationExit(object sender, EventArgs e)
        {
            // Send an email
            string mailToSend = "تم إغلاق برنامج البصمة ";
            // The same text serves as body and subject.
            string subject = " إغلاق برنامج البصمة ";
            Utilities.SendEmail(mailToSend, subject);
        }

        /// <summary>
        /// Runs on the UI thread through the timer's SynchronizingObject. A one-minute interval makes it fire
        /// once within the 00:00 minute, though timer drift could skip or double that minute.
        /// </summary>
        private static void CheckTimeAndRestart(object sender, ElapsedEventArgs e)
        {
            DateTime currentTime = DateTime.Now;
            // Check if the current time is 12:00 AM
            if (currentTime.Hour == 0 && currentTime.Minute == 0)
            {
                timer.Stop(); // Stop the timer before restarting

                // Stop the timer to prevent multiple restarts
                timer.Stop();

                // Clean up resources and perform necessary operations before restarting
                CleanupMemory();

                // Restart the application
                Application.Restart();
                // Application.Restart closes the forms and starts the new instance; Application.Run
                // then returns and this process ends normally.
            }
        }

        private static void CleanupMemory()
        {
            // Force garbage collection
            try
            {
                // Collect then wait so finalizers run before the restart.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch (Exception)
            {
            }
        }
    }
}
