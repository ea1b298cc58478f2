/*
 * Pairs an employee extension code with that employee's number on the time machine.
 */
namespace MachineApp.Models
{
    public class EmployeesExtendModel
    {
        public int EmployeeExtendCode { get; set; }
        public int NumberInTimeMachine { get; set; }
    }
}
