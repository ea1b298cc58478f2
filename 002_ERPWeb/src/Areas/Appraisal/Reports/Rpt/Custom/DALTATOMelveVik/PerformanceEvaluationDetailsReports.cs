/*
 * Typed wrapper around a Crystal Reports definition embedded in the assembly. ResourceName and
 * FullResourceName tell the engine which embedded .rpt to load. Their setters, and the setter of
 * NewGenerator, drop assigned values, so all three stay fixed. The remaining properties expose
 * each report section by its position in ReportDefinition.Sections, from 0 to 24. These positions
 * follow the section order stored in the .rpt file, not the numbers in the property names. If
 * sections are added, removed or reordered in the designer, the indexes here must be changed to
 * match.
 */
using System.ComponentModel;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;

namespace ERPWeb.Areas.Appraisal.Reports.Rpt.Custom.DALTATOMelveVik
{
	public class PerformanceEvaluationDetailsReports : ReportClass
	{
		public PerformanceEvaluationDetailsReports()
		{
		}
		/// <summary>
		/// Short name of the embedded report file; assignments are silently ignored.
		/// </summary>
		public override string ResourceName
		{
			get
			{
				return "PerformanceEvaluationDetailsReports.rpt";
			}
			set
			{
				//do nothing
			}
		}

		/// <summary>
		/// Fixed at true; the empty setter discards any value assigned.
		/// </summary>
		public override bool NewGenerator
		{
			get
			{
				return true;
			}
            set
            {
                //do nothing
            }
		}

		/// <summary>
		/// Must equal the manifest name of the embedded resource, which .NET forms from the default
		/// namespace plus the folder path and file name. Moving or renaming the .rpt therefore
		/// requires this string to change with it.
		/// </summary>
		public override string FullResourceName
		{
			get
			{
				return "ERPWeb.Areas.Appraisal.Reports.Rpt.Custom.DALTATOMelveVik.PerformanceEvaluationDetailsReports.rpt";
			}
            set
            {
                //do nothing
            }
		}

		/// <summary>
		/// Hidden from the property grid and never serialized by the designer, so the section
		/// accessors are used only from code at run time.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CrystalDecisions.CrystalReports.Engine.Section ReportHeaderSection1
		{
			get 
			{
				// Each accessor reads the live definition by index. A definition with fewer
				// sections than expected makes the getter throw when the collection index is out
				// of range.
				return ReportDefinition.Sections[0];
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CrystalDecisions.CrystalReports.Engine.Section PageHeaderSection1
		{
			get 
			{
				return ReportDefinition.Sections[1];
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CrystalDecisions.CrystalReports.Engine.Section GroupHeaderSection8
		{
			get 
			{
				// The name's number does not give its place: GroupHeaderSection8 sits at index 2,
				// ahead of GroupHeaderSection1 at index 3.
				return ReportDefinition.Sections[2];
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CrystalDecisions.CrystalReports.Engine.Section GroupHeaderSection1
		{
			get 
			{
				return ReportDefinition.Sections[3];
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CrystalDecisions.CrystalReports.Engine.Section GroupHeaderSection3
		{
			get 
			{
				return ReportDefinition.Sections[4];
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CrystalDecisions.CrystalReports.Engine.Section GroupHeaderSection4
		{
			get 
			{
				return ReportDefinition.Sections[5];
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CrystalDecisions.CrystalReports.Engine.Section GroupHeaderSection2
		{
			get 
			{
				return ReportDefinition.Sections[6];
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CrystalDecisions.CrystalReports.Engine.Section GroupHeaderSection7
		{
			get 
			{
				return ReportDefinition.Sections[7];
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CrystalDecisions.CrystalReports.Engine.Section GroupHeaderSection6
		{
			get 
			{
				return ReportDefinition.Sections[8];
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CrystalDecisions.CrystalReports.Engine.Section GroupHeaderSection5
		{
			get 
			{
				return ReportDefinition.Sections[9];
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CrystalDecisions.CrystalReports.Engine.Section DetailSection1
		{
			get 
			{
				// The three detail sections are consecutive, at indexes 10, 11 and 12, between the
				// eight group headers (2 to 9) and the group footers.
				return ReportDefinition.Sections[10];
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CrystalDecisions.CrystalReports.Engine.Section DetailSection2
		{
			get 
			{
				return ReportDefinition.Sections[11];
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CrystalDecisions.CrystalReports.Engine.Section DetailSection3
		{
			get 
			{
				return ReportDefinition.Sections[12];
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CrystalDecisions.CrystalReports.Engine.Section GroupFooterSection4
		{
			get 
			{
				// Group footers run from index 13 to 21, nine in all, in the order
				// GroupFooterSection4, 2, 5, 3, 7, 1, 6, 9, 8.
				return ReportDefinition.Sections[13];
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CrystalDecisions.CrystalReports.Engine.Section GroupFooterSection2
		{
			get 
			{
				return ReportDefinition.Sections[14];
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CrystalDecisions.CrystalReports.Engine.Section GroupFooterSection5
		{
			get 
			{
				return ReportDefinition.Sections[15];
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CrystalDecisions.CrystalReports.Engine.Section GroupFooterSection3
		{
			get 
			{
				return ReportDefinition.Sections[16];
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CrystalDecisions.CrystalReports.Engine.Section GroupFooterSection7
		{
			get 
			{
				return ReportDefinition.Sections[17];
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CrystalDecisions.CrystalReports.Engine.Section GroupFooterSection1
		{
			get 
			{
				return ReportDefinition.Sections[18];
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CrystalDecisions.CrystalReports.Engine.Section GroupFooterSection6
		{
			get 
			{
				return ReportDefinition.Sections[19];
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CrystalDecisions.CrystalReports.Engine.Section GroupFooterSection9
		{
			get 
			{
				return ReportDefinition.Sections[20];
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CrystalDecisions.CrystalReports.Engine.Section GroupFooterSection8
		{
			get 
			{
				return ReportDefinition.Sections[21];
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CrystalDecisions.CrystalReports.Engine.Section ReportFooterSection1
		{
			get 
			{
				// The report footer comes after all group footers, at index 22, and before the two
				// page footers.
				return ReportDefinition.Sections[22];
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CrystalDecisions.CrystalReports.Engine.Section PageFooterSection2
		{
			get 
			{
				// PageFooterSection2 is at index 23, one place before PageFooterSection1.
				return ReportDefinition.Sections[23];
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CrystalDecisions.CrystalReports.Engine.Section PageFooterSection1
		{
			get 
			{
				// Index 24 is the last one used, so the definition must contain at least 25
				// sections for every accessor to work.
				return ReportDefinition.Sections[24];
			}
		}
	}
}
