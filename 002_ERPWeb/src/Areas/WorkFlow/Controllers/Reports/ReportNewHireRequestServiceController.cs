/*
 * Serves Telerik report documents for the new hire request workflow through a Web API report
 * service whose shared configuration plugs in a custom resolver. The resolver splits the requested
 * text into a report path and optional filter, loads the .trdx definition from disk, points its
 * SQL data source at the branch connection and appends a parameterized condition. When the text
 * carries a "$" marker it also loads each subreport file from the same folder. The photo subreport
 * gets a repository model with a resized employee image, and the others are filtered like the
 * parent.
 */
using ERPWeb.Helper;
using Models.WorkFlow;
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using BLL.WorkFlow;
using Models.Base;
using Telerik.Reporting;
using Telerik.Reporting.Cache.File;
using Telerik.Reporting.Cache.Interfaces;
using Telerik.Reporting.Services;
using Telerik.Reporting.Services.Engine;
using Telerik.Reporting.Services.WebApi;
using Telerik.Reporting.XmlSerialization;

namespace ERPWeb.Areas.WorkFlow.Controllers.Reports
{
    public class ReportNewHireRequestServiceController : ReportsControllerBase
    {
        /// <summary>
        /// Static, so every controller instance shares one configuration, one file storage cache
        /// and one resolver.
        /// </summary>
        static readonly ReportServiceConfiguration configurationInstance = new ReportServiceConfiguration
        {
            HostAppId = "Html5DemoApp",
            Storage = new FileStorage(),
            ReportResolver = new MyResolver()
        };

        public ReportNewHireRequestServiceController()
        {
            this.ReportServiceConfiguration = configurationInstance;
        }

    }

    public class MyResolver : IReportResolver
    {
        /// <summary>
        /// Example: "Reports/WF/Main.trdx?Code=12$" gives folderName "Reports/WF/Main.trdx",
        /// parameters "Code=12" and isRootReport true.
        /// </summary>
        public ReportSource Resolve(string report)
        {
            string folderName = report;
            string parameters = string.Empty;
            bool isRootReport = false;

            // Only the first two '?' segments are used; text after a second '?' is dropped.
            if (folderName.Contains("?"))
            {
                folderName = report.Split('?')[0];
                parameters = report.Split('?')[1];
            }
            // The "$" suffix asks for subreports to be resolved too; anything after it is
            // discarded.
            if (parameters.Contains("$"))
            {
                parameters = parameters.Split('$')[0];
                isRootReport = true;
            }
            // The result is read as a column name at [0] and a value at [1], but it is only used
            // when parameters is non-empty.
            string[] filter = ERPWeb.Controllers.CommonController.ReportFilter(parameters);

            string path = ERPWeb.Controllers.CommonController.ResolveInsideFolder(CommonHelper.ApplicationPath, folderName);

            Report rep;
            // FileMode.Open throws if the resolved file does not exist, and nothing here catches
            // it.
            using (FileStream sourceStream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                ReportXmlSerializer xmlSerializer = new ReportXmlSerializer();
                rep = (Report)xmlSerializer.Deserialize(sourceStream);
            }

            (rep.DataSource as SqlDataSource).ConnectionString = CommonHelper.BranchAppConnection;
            // The stored select command must end where a condition can follow. With filter
            // {"Code","12"} the query gains "Code=@FilterValue", and "12" is bound as a string
            // parameter.
            if (!string.IsNullOrEmpty(parameters))
            {
                string selectCommand = (rep.DataSource as SqlDataSource).SelectCommand;
                (rep.DataSource as SqlDataSource).SelectCommand = selectCommand + filter[0] + "=@FilterValue";
                (rep.DataSource as SqlDataSource).Parameters.Add(new SqlDataSourceParameter("@FilterValue", DbType.String, filter[1]));
            }

            if (isRootReport)
            {
                try
                {
                    // Only the report's sections and their direct children are scanned, so
                    // subreports nested deeper keep their original source.
                    for (int i = 0; i < rep.Items.Count; i++)
                    {
                        if (rep.Items[i].Items.Count > 0)
                        {
                            for (int j = 0; j < rep.Items[i].Items.Count; j++)
                            {
                                // Matching is by the runtime type name, so only items whose exact
                                // type is SubReport qualify.
                                if (rep.Items[i].Items[j].GetType().Name == "SubReport")
                                {
                                    string subReportName = ((UriReportSource)(rep.Items[i].Items[j] as SubReport).ReportSource).Uri;
                                    // The subreport URI is treated as a bare file name that
                                    // replaces the last path segment, e.g. "Reports/WF/Main.trdx"
                                    // plus "Detail.trdx" gives "Reports/WF/Detail.trdx".
                                    string sourceName = folderName.Split('/')[folderName.Split('/').Length - 1].ToString();
                                    ((UriReportSource)(rep.Items[i].Items[j] as SubReport).ReportSource).Uri =
                                        folderName.Replace(sourceName, subReportName);
                                    // This path is combined directly with the application path
                                    // rather than going through ResolveInsideFolder like the
                                    // parent.
                                    string path2 = Path.Combine(CommonHelper.ApplicationPath,
                                        ((UriReportSource)(rep.Items[i].Items[j] as SubReport).ReportSource).Uri);
                                    Report rep2;
                                    using (FileStream sourceStream = new FileStream(path2, FileMode.Open, FileAccess.Read))
                                    {
                                        ReportXmlSerializer xmlSerializer = new ReportXmlSerializer();
                                        rep2 = (Report)xmlSerializer.Deserialize(sourceStream);
                                    }

                                    // The photo subreport is bound to an in-memory model instead
                                    // of a SQL source.
                                    if (subReportName == "ReportNewHireRequestPhoto.trdx")
                                    {
                                        ReportNewHireRequestModel report1 = new ReportNewHireRequestModel();
                                        // Expects parameters like "Code=12". If the text after '='
                                        // is not an integer, Convert throws, the empty catch ends
                                        // the loop, and later subreports keep their URI sources.
                                        int NewHireRequestCode = Convert.ToInt32(parameters.Split('=')[1]);
                                        NewHireRequestRepository newHireRequestRepository =
                                            new NewHireRequestRepository(CommonHelper.BranchAppConnection, Languages.English);
                                        report1 = newHireRequestRepository.GetNewHireImageReport(NewHireRequestCode);

                                        if (!string.IsNullOrEmpty(report1.EmployeeImage))
                                        {
                                            // EmployeeImageReport is only filled when a stored
                                            // file name exists.
                                            GetEmployeeImage(report1);
                                        }

                                        rep2.DataSource = report1;
                                    }
                                    else
                                    {

                                        (rep2.DataSource as SqlDataSource).ConnectionString = CommonHelper.BranchAppConnection;
                                        // Other subreports get the same connection and filter as
                                        // the parent report.
                                        if (!string.IsNullOrEmpty(parameters))
                                        {
                                            string selectCommand = (rep2.DataSource as SqlDataSource).SelectCommand;
                                            (rep2.DataSource as SqlDataSource).SelectCommand = selectCommand + filter[0] + "=@FilterValue";
                                            (rep2.DataSource as SqlDataSource).Parameters.Add(new SqlDataSourceParameter("@FilterValue", DbType.String, filter[1]));
                                        }
                                    }

                                    (rep.Items[i].Items[j] as SubReport).ReportSource = rep2;


                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {


                }
            }

            // Returns the modified in-memory document so the service renders these changes rather
            // than rereading the file.
            return new InstanceReportSource
            {
                ReportDocument = rep
            };
        }

        private static void GetEmployeeImage(ReportNewHireRequestModel viewModel)
        {

            // For request code 42 the folder is WorkFlowFolder + "/005/0000042". MapPath relies on
            // HttpContext.Current, so this needs a live request.
            string attachmentsPath = HttpContext.Current.Server.MapPath(CommonHelper.SelectedBranch.WorkFlowFolder + "/" + (5).ToString("000") + "/" + viewModel.NewHireRequestCode.ToString("0000000"));

            attachmentsPath = Path.Combine(attachmentsPath, "EmployeeImage");
            string filePath = Path.Combine(attachmentsPath, viewModel.EmployeeImage);
            // A missing file leaves EmployeeImageReport unchanged.
            if (System.IO.File.Exists(filePath))
            {
                byte[] bytes = System.IO.File.ReadAllBytes(filePath);

                MemoryStream ms = new MemoryStream(bytes);
                Image img = Image.FromStream(ms);
                // Scales to a fixed 150x70 regardless of the source's aspect ratio.
                Bitmap b = new Bitmap(img, new Size(150, 70));

                ImageConverter converter = new ImageConverter();
                // Encodes the resized bitmap into bytes for the report's image field.
                byte[] resizedImage = (byte[])converter.ConvertTo(b, typeof(byte[]));
                b.Dispose();
                ms.Close();
                viewModel.EmployeeImageReport = resizedImage;
            }

        }


    }
}
