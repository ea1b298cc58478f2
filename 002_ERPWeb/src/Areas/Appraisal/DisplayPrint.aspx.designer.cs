namespace ERPWeb.Areas.Appraisal
{
    public partial class DisplayPrint
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
