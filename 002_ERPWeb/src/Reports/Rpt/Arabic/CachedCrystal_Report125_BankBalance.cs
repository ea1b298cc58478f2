/*
 * Cache wrapper for the Crystal_Report125_BankBalance report. Through ICachedReport it reports
 * that the report is cacheable with the default timeout and does not share database logon
 * information. It also creates new report instances when asked. The setters discard their values,
 * so these answers never change.
 */
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.ReportSource;
using CrystalDecisions.Shared;
using System;
using System.ComponentModel;
using System.Drawing;

namespace ERPWeb.Reports.Rpt.Arabic
{
    [ToolboxBitmap(typeof(ExportOptions), "report.bmp")]
    public class CachedCrystal_Report125_BankBalance : Component, ICachedReport
    {
        public CachedCrystal_Report125_BankBalance()
        {
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool IsCacheable
        {
            get
            {
                // Always true, whatever was assigned.
                return true;
            }
            set
            {
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool ShareDBLogonInfo
        {
            get
            {
                // Always false; the setter below discards its value.
                return false;
            }
            set
            {
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual TimeSpan CacheTimeOut
        {
            get
            {
                // Always the library's default timeout.
                return CachedReportConstants.DEFAULT_TIMEOUT;
            }
            set
            {
            }
        }

        public virtual ReportDocument CreateReport()
        {
            // Each call creates a new report and gives it this component's Site, so it shares the
            // same container.
            Crystal_Report125_BankBalance crystal_Report125_BankBalance = new Crystal_Report125_BankBalance();
            crystal_Report125_BankBalance.Site = Site;
            return crystal_Report125_BankBalance;
        }

        public virtual string GetCustomizedCacheKey(RequestContext request)
        {
            // Returns null for every request, so this wrapper supplies no customized cache key.
            string text = null;
            return null;
        }
    }
}
