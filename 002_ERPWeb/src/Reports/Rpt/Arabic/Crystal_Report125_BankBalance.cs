using CrystalDecisions.CrystalReports.Engine;

namespace ERPWeb.Reports.Rpt.Arabic
{
    /// <summary>The report class of Crystal_Report125_BankBalance.rpt (the class Crystal's designer generates for a report file).</summary>
    public class Crystal_Report125_BankBalance : ReportClass
    {
        public override string ResourceName
        {
            get { return "Crystal_Report125_BankBalance.rpt"; }
            set { }
        }

        public override bool NewGenerator
        {
            get { return true; }
            set { }
        }

        public override string FullResourceName
        {
            get { return "ERPWeb.Reports.Rpt.Arabic.Crystal_Report125_BankBalance.rpt"; }
            set { }
        }
    }
}
