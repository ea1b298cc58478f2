/*
 * Cache wrapper for the Crystal_Report124_SafeBalance report. Through ICachedReport it tells the
 * report engine that the report is cacheable with the default timeout and does not share database
 * logon information. It also builds new report instances on request. Every setter ignores its
 * value, so these answers are fixed.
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
    public class CachedCrystal_Report124_SafeBalance : Component, ICachedReport
    {
        public CachedCrystal_Report124_SafeBalance()
        {
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual bool IsCacheable
        {
            // Always true, whatever was assigned.
            get
            {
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
            // Each call builds a new report instance and gives it this component's Site, so it
            // shares the same container.
            Crystal_Report124_SafeBalance crystal_Report124_SafeBalance = new Crystal_Report124_SafeBalance();
            crystal_Report124_SafeBalance.Site = Site;
            return crystal_Report124_SafeBalance;
        }

        public virtual string GetCustomizedCacheKey(RequestContext request)
        {
            // Returns null for every request, so this wrapper supplies no customized cache key.
            string text = null;
            return null;
        }
    }
}
