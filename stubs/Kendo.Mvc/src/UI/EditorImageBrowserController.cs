// Stand-in for Telerik UI for ASP.NET MVC (Kendo.Mvc): the editor's image browser controller. A site
// derives from it and names, in ContentPath, the virtual folder whose images the browser shows. Its
// actions answer the requests of the editor's image browser (read, create folder, delete, upload,
// image) over the files under that folder; a path outside the folder is refused.
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Kendo.Mvc.UI
{
    public abstract class EditorImageBrowserController : Controller
    {
        private static readonly string[] ImageExtensions = { ".png", ".gif", ".jpg", ".jpeg" };

        /// <summary>The virtual path (e.g. ~/Content/Images/) of the folder the browser shows.</summary>
        public virtual string ContentPath
        {
            get { return "~/Content/Images/"; }
        }

        /// <summary>Lists the folders and images under ContentPath/path as the browser reads them.</summary>
        public virtual JsonResult Read(string path)
        {
            var folder = new DirectoryInfo(PhysicalPath(path));
            if (!folder.Exists)
                throw new HttpException(404, "File Not Found");

            var directories = folder.GetDirectories().Select(d => new { name = d.Name, type = "d", size = 0L });
            var files = folder.GetFiles().Where(f => IsImage(f.Name)).Select(f => new { name = f.Name, type = "f", size = f.Length });
            return Json(directories.Concat(files).ToArray(), JsonRequestBehavior.AllowGet);
        }

        /// <summary>Deletes the image or folder <paramref name="name"/> (type "f" or "d") under ContentPath/path.</summary>
        [HttpPost]
        public virtual ActionResult Destroy(string path, string name, string type)
        {
            var target = ItemPath(path, name);
            if (string.Equals(type, "d", StringComparison.OrdinalIgnoreCase))
            {
                if (Directory.Exists(target))
                    Directory.Delete(target, true);
            }
            else if (System.IO.File.Exists(target) && IsImage(target))
            {
                System.IO.File.Delete(target);
            }
            return Json(new object[0]);
        }

        /// <summary>Creates the folder <paramref name="name"/> under ContentPath/path.</summary>
        [HttpPost]
        public virtual ActionResult Create(string path, string name)
        {
            Directory.CreateDirectory(ItemPath(path, name));
            return Json(new { name, type = "d", size = 0L });
        }

        /// <summary>Saves an uploaded image under ContentPath/path.</summary>
        [HttpPost]
        public virtual ActionResult Upload(string path, HttpPostedFileBase file)
        {
            if (file == null || !IsImage(file.FileName))
                throw new HttpException(403, "Forbidden");

            var name = Path.GetFileName(file.FileName);
            file.SaveAs(ItemPath(path, name));
            return Json(new { name, type = "f", size = (long)file.ContentLength }, "text/plain");
        }

        /// <summary>Serves the image at ContentPath/path.</summary>
        public virtual ActionResult Image(string path)
        {
            var target = PhysicalPath(path);
            if (!IsImage(target) || !System.IO.File.Exists(target))
                throw new HttpException(404, "File Not Found");
            return File(target, MimeMapping.GetMimeMapping(target));
        }

        // The file or folder `name` in ContentPath/path: never the ContentPath folder itself.
        private string ItemPath(string path, string name)
        {
            var target = PhysicalPath(Path.Combine(path ?? string.Empty, name ?? string.Empty));
            if (string.Equals(target + Path.DirectorySeparatorChar, Root(), StringComparison.OrdinalIgnoreCase))
                throw new HttpException(403, "Forbidden");
            return target;
        }

        private string Root()
        {
            return Path.GetFullPath(Server.MapPath(ContentPath)).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        }

        private string PhysicalPath(string path)
        {
            var root = Root();
            var relative = (path ?? string.Empty).Replace('\\', '/').TrimStart('/');
            var full = Path.GetFullPath(Path.Combine(root, relative.Replace('/', Path.DirectorySeparatorChar)));
            if (!(full + Path.DirectorySeparatorChar).StartsWith(root, StringComparison.OrdinalIgnoreCase))
                throw new HttpException(403, "Forbidden");
            return full;
        }

        private static bool IsImage(string name)
        {
            return ImageExtensions.Contains(Path.GetExtension(name ?? string.Empty).ToLowerInvariant());
        }
    }
}
