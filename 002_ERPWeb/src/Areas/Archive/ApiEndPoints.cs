/*
 * Supplies relative API route strings for the archive area, grouped by resource: employee document
 * types, employee documents, document and request searches. Each is a read-only property that
 * returns a fixed path.
 */
namespace ERPWeb.Areas.Archive
{
    public static class ApiEndPoints
    {
        #region ArcEmpDocumentType

        public static string ArcEmpDocumentType => "ArcEmpDocumentType";
        public static string GetArcEmpDocumentTypeSearch => "ArcEmpDocumentType/GetArcEmpDocumentTypeSearch";

        #endregion

        #region ArcEmpDocument
        public static string ArcEmpDocument => "ArcEmpDocument";
        public static string ArcEmpDocumentGetById => "ArcEmpDocument/GetById";
        /// <summary>
        /// The add-list route points at the PostList action under the ArcEmpDocument path.
        /// </summary>
        public static string ArcEmpDocumentAddList => "ArcEmpDocument/PostList";

        #endregion

        #region 
        /// <summary>
        /// This route sits in an unnamed region but uses the same ArcEmpDocument path prefix.
        /// </summary>
        public static string GetForEmployeeProfile => "ArcEmpDocument/GetForEmployeeProfile";
        #endregion

        #region ArcEmpDocumentSearch

        public static string ArcEmpDocumentSearch => "ArcEmpDocument/GetArcEmpDocument";

        #endregion


        #region ArcEmpRequestSearch

        public static string ArcEmpRequestSearch => "ArcEmpRequest/GetArcEmpRequest";

        #endregion
    }
}
