/*
 * Binds the embedded Crystal Reports layout 690.RPT to a typed report class and pairs it with a
 * cache factory. Crystal_Report1690 fixes the resource names and exposes its seventeen sections by
 * position in ReportDefinition.Sections, so each accessor depends on the section order saved in
 * the layout. CachedCrystal_Report1690 hands a report cache a fresh Crystal_Report1690 from
 * CreateReport together with fixed caching settings, keeping no state between calls.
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
    /// Section layout by index: report header 0, page headers 1 to 10, group headers 11 and 12, a
    /// single detail section 13, one group footer 14, report footer 15 and page footer 16.
    /// </summary>
    public class Crystal_Report1690 : ReportClass {
        
        public Crystal_Report1690() : 
                base() {
        }

        /// <summary>
        /// Resource short name; the setter drops assigned values, and FullResourceName below must
        /// carry the same file name after the namespace.
        /// </summary>
        public override string ResourceName { get => "690.RPT"; set {} }
        public override bool NewGenerator { get => true; set {} }
        public override string FullResourceName { get => "ERPWeb.Areas.NotificationService.Reports.690.RPT"; set {} }

        /// <summary>
        /// Hidden from the property grid and from designer serialisation, because the section is
        /// looked up from the loaded definition on every read.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section ReportHeaderSection1 {
            get {
                // Position 0 holds the report header; inserting or removing a section in 690.RPT
                // moves every later index and changes what these properties return.
                return this.ReportDefinition.Sections[0];
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section PageHeaderSection1 {
            get {
                // Ten page header sections follow, numbered 1 through 10 in layout order.
                return this.ReportDefinition.Sections[1];
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section PageHeaderSection2 {
            get {
                return this.ReportDefinition.Sections[2];
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section PageHeaderSection3 {
            get {
                return this.ReportDefinition.Sections[3];
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section PageHeaderSection4 {
            get {
                return this.ReportDefinition.Sections[4];
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section PageHeaderSection5 {
            get {
                return this.ReportDefinition.Sections[5];
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section PageHeaderSection6 {
            get {
                return this.ReportDefinition.Sections[6];
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section PageHeaderSection7 {
            get {
                return this.ReportDefinition.Sections[7];
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section PageHeaderSection8 {
            get {
                return this.ReportDefinition.Sections[8];
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section PageHeaderSection9 {
            get {
                return this.ReportDefinition.Sections[9];
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section PageHeaderSection10 {
            get {
                return this.ReportDefinition.Sections[10];
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupHeaderSection1 {
            get {
                // Group headers resume at 11, straight after the last page header.
                return this.ReportDefinition.Sections[11];
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupHeaderSection2 {
            get {
                return this.ReportDefinition.Sections[12];
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section DetailSection1 {
            get {
                // The only detail section, at 13, between the group headers and the group footer.
                return this.ReportDefinition.Sections[13];
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section GroupFooterSection1 {
            get {
                return this.ReportDefinition.Sections[14];
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section ReportFooterSection1 {
            get {
                return this.ReportDefinition.Sections[15];
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section PageFooterSection1 {
            get {
                // Last index used; a layout with fewer than seventeen sections makes this read
                // fail.
                return this.ReportDefinition.Sections[16];
            }
        }
    }
    /// <summary>
    /// Cache factory for Crystal_Report1690, set up the same way as CachedCrystal_Report1201.
    /// </summary>
    [ToolboxBitmap(typeof(ExportOptions), "report.bmp")]
    public class CachedCrystal_Report1690 : Component, ICachedReport
    {
        public CachedCrystal_Report1690()
        {
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool IsCacheable
        {
            // Always cacheable; the setter ignores changes.
            get { return true; }
            set { }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool ShareDBLogonInfo
        {
            // No sharing of database logon information between cached copies; assignments are
            // ignored.
            get { return false; }
            set { }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual TimeSpan CacheTimeOut
        {
            // Library default timeout from CachedReportConstants; the setter cannot change it.
            get { return CachedReportConstants.DEFAULT_TIMEOUT; }
            set { }
        }

        public virtual ReportDocument CreateReport()
        {
            // Creates a separate document on every call.
            Crystal_Report1690 rpt = new Crystal_Report1690 ();
            // Gives the new report this component's site so it joins the same container.
            rpt.Site = this.Site;
            return rpt;
        }

        public virtual string GetCustomizedCacheKey(RequestContext request)
        {
            // Null means no request-derived part is added to the cache key.
            string key = null;
            return key;
        }
    }
}
