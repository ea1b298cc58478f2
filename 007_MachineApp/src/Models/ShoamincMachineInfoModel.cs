/*
 * Defines the body of a search request: a row limit, filter conditions with integer operator codes
 * and value lists, and sort orders, all wrapped under Query by Root. LoginResponse carries the
 * login status and session id.
 */
using System.Collections.Generic;

namespace MachineApp.Models
{
    public class Condition
    {
        public string column { get; set; }
        /// <summary>
        /// The @ lets the C# keyword serve as the property name "operator".
        /// </summary>
        public int @operator { get; set; }
        public List<object> values { get; set; }
    }

    public class Order
    {
        public string column { get; set; }
        public bool descending { get; set; }
    }

    public class SupremaincMachineInfoModel
    {
        public int limit { get; set; }
        public List<Condition> conditions { get; set; }
        public List<Order> orders { get; set; }
    }

    public class Root
    {
        public SupremaincMachineInfoModel Query { get; set; }
    }

    public class LoginResponse
    {
        public bool Status { get; set; }
        public string BsSessionId { get; set; }
    }

}
