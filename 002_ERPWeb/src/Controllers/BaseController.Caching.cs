namespace ERPWeb.Controllers
{
    public partial class BaseController
    {
        /// <summary>One minute, the output cache time of the workflow look-up actions.</summary>
        protected const int CachingTimeInSeconds1Min = 60;
    }
}
