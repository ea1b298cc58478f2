using System;
using System.ComponentModel;
using System.Drawing;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.ReportSource;
using CrystalDecisions.Shared;

namespace ERPWeb.Areas.Appraisal.Reports.Rpt.Custom.SSTERPQuadaRex
{
	/// <summary>
	/// Lets the Crystal viewer controls cache PerformanceFinalAppraisalReport instances. The
	/// setters are no-ops, so the cache settings are fixed in code.
	/// </summary>
	[ToolboxBitmap(typeof(ExportOptions), "report.bmp")]
	public class CachedPerformanceFinalAppraisalReport : Component, ICachedReport
	{
		public CachedPerformanceFinalAppraisalReport()
		{
		}

		/// <summary>
		/// Specifies if the report is a cachable report.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool IsCacheable
		{
			get
			{
				return true;
			}
			set
			{
			}
		}

		/// <summary>
		/// Specifies if the report can share the same database connection or logon information.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool ShareDBLogonInfo
		{
			get
			{
				// False, so each cached instance keeps its own database logon information.
				return false;
			}
			set
			{
			}
		}

		/// <summary>
		/// Gets the amount of time the content of this report will be cached by the
		/// CrystalReportViewer or CrystalReportPartsViewer control.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual System.TimeSpan CacheTimeOut
		{
			get
			{
				// Uses the library's default timeout, and assignments are ignored.
				return CachedReportConstants.DEFAULT_TIMEOUT;
			}
			set
			{
			}
		}

		/// <summary>
		/// Creates an instance of the report.  This allows the CrystalReportViewer control to
		/// see this report without actually loading it
		/// </summary>
		public virtual ReportDocument CreateReport()
		{
			// PerformanceFinalAppraisalReport is resolved through the enclosing namespaces,
			// innermost first.
			var report = new PerformanceFinalAppraisalReport();
			// The new report shares this component's Site, so it belongs to the same container.
			report.Site = Site;
			return report;
		}

		/// <summary>
		/// This method can return a customized key that the CrystalReportViewer, CrystalReportSource, and
		/// CrystalReportPartsViewer controls can use to look into the cache to see if this report has already
		/// been instantiated and cached.
		/// This is an advanced feature for when the calling application needs to customize the output based on the
		/// parameters passed by CrystalReportViewer in RequestContext, or if it needs to store something other than
		/// this cached report class.
		/// </summary>
		public virtual string GetCustomizedCacheKey(RequestContext request)
		{
			string key = null;
			// By default, this method will return null.  Returning null means the default key will be used instead.
			// This default will be the ResourceName + the ResourceLocator as sent by the CrystalReportViewer.

			return key;
		}

	}
}
