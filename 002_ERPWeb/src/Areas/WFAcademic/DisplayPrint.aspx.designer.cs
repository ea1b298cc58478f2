namespace ERPWeb.Areas.WFAcademic
{
    public partial class DisplayPrint
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
