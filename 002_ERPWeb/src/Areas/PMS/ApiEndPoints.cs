/*
 * Holds relative service paths for the measure screens as static string properties. Each path is a
 * controller segment, a slash and an action segment. Derived paths reuse their controller
 * property, so editing a prefix such as MeasureSetting changes every path built from it. No value
 * has a leading slash or a host. Each getter is expression-bodied, so the concatenation runs again
 * on every access.
 */
using System;

namespace ERPWeb.Areas.PMS
{
    public class ApiEndPoints
    {

        #region util functions
        /// <summary>
        /// Same value as the GetSections property of ApiPerformanceSystemEndPoints, but the two are
        /// separate literals, so changing one leaves the other as it was.
        /// </summary>
        public static string GetSections => "PMSCommon/GetSections";
        #endregion

        #region Measure Type

        public static string MeasureType => "MeasureType";

        public static string GetMeasureTypesSearch => MeasureType + "/GetMeasureTypesSearch";
        #endregion


        #region How to measure

        public static string HowToMeasure => "HowToMeasure";


        #endregion

        #region Target Value Type

        public static string TargetValueType => "TargetValueType";

        /// <summary>
        /// Built from the MeasureType prefix, not TargetValueType, so it resolves to
        /// "MeasureType/GetList".
        /// </summary>
        public static string GetMeasureTypeList => MeasureType + "/GetList";
        #endregion

        #region  MeasureSetting

        public static string MeasureSetting => "MeasureSetting";

        public static string GetMeasureSettingsSearch => MeasureSetting + "/GetMeasureSettingsSearch";


        public static string GetMeasureSettingEmployees => MeasureSetting + "/GetMeasureSettingEmployees";

        public static string GetMeasureSettingAssignation => MeasureSetting + "/GetMeasureSettingAssignation";
        public static string SaveMeasureSettingAssignation => MeasureSetting + "/SaveMeasureSettingAssignation";
        public static string DeleteMeasureSettingAssignation => MeasureSetting + "/DeleteMeasureSettingAssignation";
        public static string GetMeasureSettingAssignationCodes => MeasureSetting + "/GetMeasureSettingAssignationCodes";

        #endregion


        #region  MeasureCategory

        public static string MeasureCategory => "MeasureCategory";

        public static string GetMeasureCategorysSearch => MeasureCategory + "/GetMeasureCategorysSearch";

        public static string GetMeasureCategoryByEmployee => MeasureCategory + "/GetMeasureCategoryByEmployee";

        public static string GetEmployeeTarget => MeasureCategory + "/GetEmployeeTarget";
        #endregion


    }

}
