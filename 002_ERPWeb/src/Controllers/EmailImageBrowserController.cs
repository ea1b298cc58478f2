/*
 * Gives the Kendo editor image browser a per-branch content path. Each read of ContentPath maps
 * the selected branch's EmailFilesFolder to disk and creates the folder if it is missing. It then
 * returns the virtual path.
 */
using ERPWeb.Helper;
using IO = System.IO;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.UI;

namespace ERPWeb.Controllers
{
    public class EmailImageBrowserController : EditorImageBrowserController
    {
  

        public override string ContentPath
        {
            get
            {

                return CreateUserFolder();
            }
        }

        private string CreateUserFolder()
        {
            var emailFolder = CommonHelper.SelectedBranch.EmailFilesFolder;
            var path = Server.MapPath(emailFolder);

            if (!IO.Directory.Exists(path))
            {
                IO.Directory.CreateDirectory(path);
            }
            return emailFolder;
        }


    }
}
