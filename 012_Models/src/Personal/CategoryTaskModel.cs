using System;
using System.Collections.Generic;

namespace Models.Personal
{
    /// <summary>A task category with the number of the employee's tasks in it.</summary>
    public class CategoryTaskModel
    {
        public int CategoryTaskCode { get; set; }
        public string Name { get; set; }
        public int TaskCount { get; set; }
    }
}
