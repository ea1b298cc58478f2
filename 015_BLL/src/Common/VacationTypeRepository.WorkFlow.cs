using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Personal;
using Models.WorkFlow;

namespace BLL.Common
{
    /// <summary>The vacation type screen (WorkFlow area): the list, its grid edit and the settings of one type.</summary>
    public partial class VacationTypeRepository
    {
        private string DisplayNameColumn => LanguageId == Languages.Arabic ? "Arabic_Name" : "Name";

        public List<VacationTypeModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<VacationTypeModel>("SELECT VacationCode, Name, Arabic_Name, " + DisplayNameColumn +
                    " AS DisplayName, Abbreviation, VacationCollectCode, MYColor FROM VacationType ORDER BY VacationCode").ToList();
            }
        }

        /// <summary>Saves the grid's rows (names, abbreviation, colour); OperationResult holds the rows changed.</summary>
        public void Edit(List<VacationTypeModel> vacationTypes)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE VacationType SET Name = @Name, Arabic_Name = @Arabic_Name, " +
                    "Abbreviation = @Abbreviation, MYColor = @MYColor WHERE VacationCode = @VacationCode", vacationTypes ?? new List<VacationTypeModel>());
            }
        }

        /// <summary>Saves the settings of one type; OperationResult holds the rows changed.</summary>
        public void EditSingle(VacationTypeSettingModel vacationType)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE VacationType SET Gender = @Gender, RepeatVacationType = @RepeatVacationType, " +
                    "CalcVacationYearlyFrom = @CalcVacationYearlyFrom WHERE VacationCode = @VacationCode", vacationType);
            }
        }

        public VacationTypeSettingModel GetById(int vacationTypeId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<VacationTypeSettingModel>("SELECT VacationCode, Name, Arabic_Name, Gender, " +
                    "RepeatVacationType, CalcVacationYearlyFrom, MYColor FROM VacationType WHERE VacationCode = @vacationTypeId", new { vacationTypeId });
            }
        }

        /// <summary>Code and name (in the user's language) of every vacation type.</summary>
        public List<VacationTypeModel> GetAllVacationTypesName()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<VacationTypeModel>("SELECT VacationCode, " + DisplayNameColumn + " AS DisplayName FROM VacationType ORDER BY VacationCode").ToList();
            }
        }
    }
}
