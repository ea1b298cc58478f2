/*
 * Binds the embedded Crystal Reports layout 201.RPT to a strongly typed report class and supplies
 * a cacheable factory for it. Crystal_Report1201 names the layout resource and exposes each
 * section of its definition through a property that reads a fixed position in
 * ReportDefinition.Sections, so the properties follow the section order stored in the layout file.
 * CachedCrystal_Report1201 implements ICachedReport: a report cache asks it through CreateReport
 * for a fresh Crystal_Report1201, and its fixed answers to IsCacheable, ShareDBLogonInfo,
 * CacheTimeOut and GetCustomizedCacheKey decide how that copy is cached. Neither class keeps state
 * of its own beyond what Component and ReportClass hold.
 */
namespace ERPWeb.Areas.NotificationService.Reports {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using CrystalDecisions.Shared;
    using CrystalDecisions.ReportSource;
    using CrystalDecisions.CrystalReports.Engine;
    using CrystalDecisions.CrystalReports.ViewerObjectModel;


    /// <summary>
    /// Report document for the 201 layout; data, formulas and formatting come from the loaded .rpt,
    /// and this class only adds the resource names and typed section accessors. Sections run in
    /// layout order: report header at 0, page headers 1 to 4, group headers 5 to 22, details 23 and
    /// 24, group footers 25 to 33, report footer 34 and page footers 35 and 36.
    /// </summary>
    public class Crystal_Report1201 : ReportClass
    {
        /// <summary>
        /// No setup of its own; everything comes from the ReportClass base.
        /// </summary>
        public Crystal_Report1201() : base()
        {
        }

        /// <summary>
        /// Short name of the layout resource; the setter discards any value, so the report always
        /// points at 201.RPT.
        /// </summary>
        public override string ResourceName { get => "201.RPT"; set {} }
        /// <summary>
        /// Fixed to true, with assignments ignored like the other overrides here.
        /// </summary>
        public override bool NewGenerator { get => true; set {} }
        /// <summary>
        /// Fully qualified resource name: the class namespace followed by the file name from
        /// ResourceName, so the two must stay in step if the file or the namespace is renamed.
        /// </summary>
        public override string FullResourceName { get => "ERPWeb.Areas.NotificationService.Reports.201.RPT"; set {} }

        /// <summary>
        /// These attributes hide the section properties from the property grid and keep the
        /// designer from serialising them, since each value is read from the loaded definition on
        /// every access.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section ReportHeaderSection1
        {
            get
            {
                // Index 0 is the first section in the layout; every accessor below relies on
                // position, so adding or removing a section in 201.RPT shifts which section each
                // property returns.
                return ReportDefinition.Sections[0];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section PageHeaderSection1
        {
            get
            {
                // Indices 1 to 4 are the four page header sections, in the order they appear in
                // the layout.
                return ReportDefinition.Sections[1];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section PageHeaderSection2
        {
            get
            {
                return ReportDefinition.Sections[2];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section PageHeaderSection3
        {
            get
            {
                return ReportDefinition.Sections[3];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section PageHeaderSection4
        {
            get
            {
                return ReportDefinition.Sections[4];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupHeaderSection1
        {
            get
            {
                // Group header sections start at index 5 and continue without gaps to 22, eighteen
                // in all.
                return ReportDefinition.Sections[5];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupHeaderSection2
        {
            get
            {
                return ReportDefinition.Sections[6];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupHeaderSection3
        {
            get
            {
                return ReportDefinition.Sections[7];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupHeaderSection4
        {
            get
            {
                return ReportDefinition.Sections[8];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupHeaderSection5
        {
            get
            {
                return ReportDefinition.Sections[9];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupHeaderSection6
        {
            get
            {
                return ReportDefinition.Sections[10];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupHeaderSection7
        {
            get
            {
                return ReportDefinition.Sections[11];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupHeaderSection8
        {
            get
            {
                return ReportDefinition.Sections[12];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupHeaderSection9
        {
            get
            {
                return ReportDefinition.Sections[13];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupHeaderSection10
        {
            get
            {
                return ReportDefinition.Sections[14];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupHeaderSection11
        {
            get
            {
                return ReportDefinition.Sections[15];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupHeaderSection12
        {
            get
            {
                return ReportDefinition.Sections[16];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupHeaderSection13
        {
            get
            {
                return ReportDefinition.Sections[17];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupHeaderSection14
        {
            get
            {
                return ReportDefinition.Sections[18];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupHeaderSection15
        {
            get
            {
                return ReportDefinition.Sections[19];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupHeaderSection16
        {
            get
            {
                return ReportDefinition.Sections[20];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupHeaderSection17
        {
            get
            {
                return ReportDefinition.Sections[21];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupHeaderSection18
        {
            get
            {
                return ReportDefinition.Sections[22];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section DetailSection1
        {
            get
            {
                // Detail sections sit at 23 and 24, after every group header and before the first
                // group footer.
                return ReportDefinition.Sections[23];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section DetailSection2
        {
            get
            {
                return ReportDefinition.Sections[24];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupFooterSection1
        {
            get
            {
                // Group footers occupy 25 to 33, nine of them, so the footer count differs from
                // the eighteen group headers above.
                return ReportDefinition.Sections[25];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupFooterSection2
        {
            get
            {
                return ReportDefinition.Sections[26];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupFooterSection3
        {
            get
            {
                return ReportDefinition.Sections[27];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupFooterSection4
        {
            get
            {
                return ReportDefinition.Sections[28];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupFooterSection5
        {
            get
            {
                return ReportDefinition.Sections[29];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupFooterSection6
        {
            get
            {
                return ReportDefinition.Sections[30];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupFooterSection7
        {
            get
            {
                return ReportDefinition.Sections[31];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupFooterSection8
        {
            get
            {
                return ReportDefinition.Sections[32];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupFooterSection9
        {
            get
            {
                return ReportDefinition.Sections[33];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section ReportFooterSection1
        {
            get
            {
                // The report footer is at 34, ahead of the two page footers.
                return ReportDefinition.Sections[34];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section PageFooterSection1
        {
            get
            {
                // Indices 35 and 36 are the last entries; a layout with fewer than 37 sections
                // makes these reads fail.
                return ReportDefinition.Sections[35];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section PageFooterSection2
        {
            get
            {
                return ReportDefinition.Sections[36];
            }
        }
    }
    /// <summary>
    /// Factory a report cache uses to obtain Crystal_Report1201 instances; ToolboxBitmap only sets
    /// its designer toolbox icon, taking report.bmp from the assembly of ExportOptions.
    /// </summary>
    [ToolboxBitmap(typeof(ExportOptions), "report.bmp")]
    public class CachedCrystal_Report1201 : Component, ICachedReport
    {
        public CachedCrystal_Report1201()
        {
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool IsCacheable
        {
            // Always reports the document as cacheable; the empty setter ignores attempts to turn
            // caching off.
            get { return true; }
            set { }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool ShareDBLogonInfo
        {
            // Returns false, so cached copies do not share database logon information; assignments
            // are ignored.
            get { return false; }
            set { }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual TimeSpan CacheTimeOut
        {
            // Uses the library default timeout from CachedReportConstants rather than a
            // report-specific value; setting it has no effect.
            get { return CachedReportConstants.DEFAULT_TIMEOUT; }
            set { }
        }

        public virtual ReportDocument CreateReport()
        {
            // Each call builds a new report object, so callers never share a document through this
            // method.
            Crystal_Report1201 rpt = new Crystal_Report1201 ();
            // Copies this component's site so the new report belongs to the same container
            // context.
            rpt.Site = this.Site;
            return rpt;
        }

        public virtual string GetCustomizedCacheKey(RequestContext request)
        {
            // Returning null supplies no request-specific addition to the cache key.
            string key = null;
            return key;
        }
    }
}
