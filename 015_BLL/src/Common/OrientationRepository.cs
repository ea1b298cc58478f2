using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// The orientations and their files (tables Orientation, OrientationFile, OrientationsFilesSubtitle) on
    /// SQL Server, read with Dapper. Partial: the orientation screen's members live in their own file.
    /// </summary>
    public partial class OrientationRepository : BaseRepository
    {
        public OrientationRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>
        /// The orientation with its files in their order, or null.
        /// </summary>
        public OrientationModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var model = connection.QueryFirstOrDefault<OrientationModel>(
                    "SELECT OrientationCode, Name, Arabic_Name, DisplayFromHiringDate, DisplayFromHiringDateHijri, CreatedBy, CreationDate, ModifiedBy, ModificationDate " +
                    "FROM Orientation WHERE OrientationCode = @id", new { id });
                if (model != null)
                    model.OrientationFiles = connection.Query<OrientationFileModel>(
                        "SELECT OrientationFileCode, OrientationCode, FileName, FileDescriptionAr, FileDescriptionEn FROM OrientationFile " +
                        "WHERE OrientationCode = @id ORDER BY OrientationFileCode", new { id }).ToList();
                return model;
            }
        }

        /// <summary>
        /// The subtitle files of an orientation's video (the orientation screen's GetOrientationsFilesSubtitles).
        /// </summary>
        public List<OrientationsFilesSubtitleModel> GetOrientationSubtitledFiles(int orientationFileCode)
        {
            return GetOrientationsFilesSubtitles(orientationFileCode);
        }
    }
}
