using System.Collections.Generic;
using BLL.Personal;
using Models.Base;
using Models.Personal;

namespace BLL.WorkFlow
{
    /// <summary>One signatory of a new request: the track step, the user who signs it and its Turn (0 that user's turn now, 2 a later step).</summary>
    public class RequestSignatureStep
    {
        public int StepNumber { get; set; }
        public int? UserTypeCode { get; set; }
        public int UserCode { get; set; }
        public int Turn { get; set; }
        public EmployeeModel Signer { get; set; }
    }

    /// <summary>
    /// The signatories of a new request of an employee on a track: each step of the track (WF_TrackDetail) is signed by its
    /// fixed user, or else by whoever fills its user type for the employee. A step nobody fills is left out when it is
    /// skippable; otherwise the request cannot be saved. On an ordered track the first step has the turn, on an unordered
    /// track every step has.
    /// </summary>
    public static class RequestSignatureSteps
    {
        public static List<RequestSignatureStep> Build(string connectionString, Languages language, int trackCode, int employeeCode, out bool missingSigner)
        {
            missingSigner = false;
            var steps = new List<RequestSignatureStep>();
            var track = new TrackRepository(connectionString, language).GetById(trackCode);
            if (track == null)
            {
                missingSigner = true;
                return steps;
            }

            var employees = new EmployeeRepository(connectionString, language);
            foreach (var detail in track.WF_TrackDetail)
            {
                var signer = employees.GetEmployeeByUserType(employeeCode, detail.UserTypeId, detail.UserId);
                int? userCode = detail.UserId ?? signer?.UserId;
                if (!userCode.HasValue)
                {
                    if (!detail.Skippable)
                        missingSigner = true;
                    continue;
                }

                steps.Add(new RequestSignatureStep { StepNumber = detail.StepNumber, UserTypeCode = detail.UserTypeId, UserCode = userCode.Value, Signer = signer });
            }

            for (int i = 0; i < steps.Count; i++)
                steps[i].Turn = !track.IsOrdered || i == 0 ? 0 : 2;
            return steps;
        }
    }
}
