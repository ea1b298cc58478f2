namespace Models.Appraisal
{
    /// <summary>Privilege codes of the appraisal screens that check one operation (edit the screen, save it).</summary>
    public static class SystemOperations
    {
        public const int Appraisal_DepartmentRelationship_Edit = 4101;
        public const int Appraisal_DepartmentRelationship_Save = 4102;
        public const int Appraisal_DepartmentAppraisalElements_Edit = 4103;
        public const int Appraisal_DepartmentAppraisalElements_Save = 4104;
        public const int Appraisal_CategoryDepartment_Edit = 4105;
        public const int Appraisal_CategoryDepartment_Save = 4106;
    }
}
