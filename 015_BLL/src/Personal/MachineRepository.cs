using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Attendance;
using Models.Base;

namespace BLL.Personal
{
    /// <summary>
    /// The attendance machines of the machine screen: table MachineData, the one the machine app (BLL.Machine MachineService)
    /// syncs from (MachineDataCode is the screen's MachineCode; the Audit_* columns are assumed on it). OperationResult: rows
    /// changed, -2 failed.
    /// </summary>
    public class MachineRepository : BaseRepository, IDisposable
    {
        public MachineRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private const string Columns = "MachineNo, MachineName, IPAddress, PortNo, InVal, OutVal, HavePassword, Password, MachinDirection, IsActive, GroupCode, MachineFunction";

        private const string Select = "SELECT MachineDataCode AS MachineCode, " + Columns + ", Audit_CreatedBy, Audit_CreationDate, Audit_ModifiedBy, Audit_ModificationDate FROM MachineData ";

        public List<MachineModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<MachineModel>(Select + "ORDER BY MachineNo").ToList();
            }
        }

        public MachineModel GetById(int machineCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<MachineModel>(Select + "WHERE MachineDataCode = @machineCode", new { machineCode });
            }
        }

        /// <summary>Inserts the machine and answers its new code.</summary>
        public int Add(MachineModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>("INSERT INTO MachineData (" + Columns + ", Audit_CreatedBy, Audit_CreationDate) VALUES (@MachineNo, @MachineName, " +
                    "@IPAddress, @PortNo, @InVal, @OutVal, @HavePassword, @Password, @MachinDirection, @IsActive, @GroupCode, @MachineFunction, @Audit_CreatedBy, " +
                    "@Audit_CreationDate); SELECT CAST(SCOPE_IDENTITY() AS int)", model);
                OperationResult = code > 0 ? 1 : -2;
                return code;
            }
        }

        public void Edit(MachineModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE MachineData SET MachineNo = @MachineNo, MachineName = @MachineName, IPAddress = @IPAddress, PortNo = @PortNo, " +
                    "InVal = @InVal, OutVal = @OutVal, HavePassword = @HavePassword, Password = @Password, MachinDirection = @MachinDirection, IsActive = @IsActive, " +
                    "GroupCode = @GroupCode, MachineFunction = @MachineFunction, Audit_ModifiedBy = @Audit_ModifiedBy, Audit_ModificationDate = @Audit_ModificationDate " +
                    "WHERE MachineDataCode = @MachineCode", model);
            }
        }

        public void Delete(int machineCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("DELETE FROM MachineData WHERE MachineDataCode = @machineCode", new { machineCode });
            }
        }

        public void Dispose()
        {
        }
    }
}
