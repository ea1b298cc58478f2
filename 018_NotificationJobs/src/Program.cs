using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Globalization;
using AutoMapper;
using NotificationServiceBLL;
using NotificationServiceModels;

namespace NotificationJobs
{
    /// <summary>
    /// The notification jobs' start: runs each job of NotificationRepository once for a date (today, or the date given
    /// as yyyy-MM-dd) on the database the connection string HRNotification names. Each job mails the employees its
    /// event concerns through the SMTP server its template type names, and flags them so that a second run for the same
    /// date sends nothing again. The system's scheduler calls it once a day.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var date = DateTime.Today;
            if (args.Length > 1 || (args.Length == 1 && !DateTime.TryParseExact(args[0], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date)))
            {
                Console.Error.WriteLine("usage: NotificationJobs.exe [yyyy-MM-dd]   (the day to run the jobs for; today when left out)");
                return 2;
            }

            // The same maps the site sets up at its start (the template types are read through them).
            Mapper.Initialize(cfg => AutoMapperConfig.Configure(cfg));
            var connectionString = ConfigurationManager.ConnectionStrings["HRNotification"].ConnectionString;
            var repository = new NotificationRepository(new SqlConnectionStringBuilder(connectionString).InitialCatalog, connectionString, Languages.Arabic)
            {
                ImagePath = ConfigurationManager.AppSettings["imagePhysicalPath"]
            };

            var jobs = new (string Name, Action<DateTime> Run)[]
            {
                ("missing sign-in", repository.MissingSignIn),
                ("missing sign-out", repository.MissingSignOut),
                ("late arrival", repository.ComeLate),
                ("early leave", repository.LeaveEarly),
                ("permissions over the limit", repository.PermmissionExceed),
                ("vacation balance", repository.VacationBalance),
                ("probation ending", repository.ExpiredProbation),
                ("contract renewal", repository.ContractRenewal),
                ("departmental change", repository.DepartmentalChange),
                ("work anniversary", repository.AnniversaryEmployeeJoinFacility),
                ("birthday", repository.BirthDay),
                ("resignations", repository.Resignations),
                ("new hires", repository.NewHire),
                ("ID expiry", repository.IdPersonal),
                ("military document expiry", repository.Military),
                ("health card expiry", repository.HealthCard),
                ("driving licence expiry", repository.DrivingLicense),
                ("medical insurance expiry", repository.MedicalInsurance),
                ("rescue certificate expiry", repository.RescueCertificate),
                ("skill test certificate expiry", repository.SkillTestCertificate),
                ("marine certificate expiry", repository.MarineCertificate),
                ("criminal record check expiry", repository.EmployeeCriminalInvestigation),
                ("work permit expiry", repository.WorkPermission),
                ("residence expiry", repository.Residence),
                ("retirement", repository.Retirement)
            };

            // One job's failure (a month without its attendance table, a template type missing) does not stop the others.
            Console.WriteLine("Notification jobs for " + date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            int failed = 0;
            foreach (var job in jobs)
            {
                try
                {
                    job.Run(date);
                    Console.WriteLine("  " + job.Name + ": done");
                }
                catch (Exception ex)
                {
                    failed++;
                    Console.WriteLine("  " + job.Name + ": failed: " + ex.GetBaseException().Message);
                }
            }
            return failed == 0 ? 0 : 1;
        }
    }
}
