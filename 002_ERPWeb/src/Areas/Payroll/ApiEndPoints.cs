/*
 * Holds the relative web API paths that the Payroll area uses for its settings entities, as static
 * read-only string properties. Each settings entity has a base resource path plus three action
 * paths of the form "Resource/Action": a search, a list and a next-serial lookup. Each getter
 * returns an interpolated string whose only part is a literal, so its value equals that literal.
 * None of the paths carries a host or a leading slash.
 */
namespace ERPWeb.Areas.Payroll
{
	/// <summary>
	/// Has only static members, so callers read a path as ApiEndPoints.Name without creating an
	/// instance.
	/// </summary>
	public class ApiEndPoints
	{
		//Settings-----------------------------------
		public static string BankAccountType { get => $"{"BankAccountType"}"; }
		public static string GetBankAccountTypeSearch { get => $"{"BankAccountType/GetBankAccountTypeSearch"}"; }
		/// <summary>
		/// List actions share the generic action name GetList, while search and next-serial actions
		/// repeat the resource name (BankAccountType/GetBankAccountTypeSearch), so renaming a
		/// resource means changing both segments.
		/// </summary>
		public static string GetBankAccountTypeList { get => $"{"BankAccountType/GetList"}"; }
		public static string GetNextSerialBankAccountType { get => $"{"BankAccountType/GetNextSerialBankAccountType"}"; }

		public static string BonusType { get => $"{"BonusType"}"; }
		public static string GetBonusTypeSearch { get => $"{"BonusType/GetBonusTypeSearch"}"; }
		public static string GetBonusTypeList { get => $"{"BonusType/GetList"}"; }
		public static string GetNextSerialBonusType { get => $"{"BonusType/GetNextSerialBonusType"}"; }

		public static string BonusGift { get => $"{"BonusGift"}"; }
		public static string GetBonusGiftSearch { get => $"{"BonusGift/GetBonusGiftSearch"}"; }
		public static string GetBonusGiftList { get => $"{"BonusGift/GetList"}"; }
		public static string GetNextSerialBonusGift { get => $"{"BonusGift/GetNextSerialBonusGift"}"; }

		public static string InstallmentType { get => $"{"InstallmentType"}"; }
		public static string GetInstallmentTypeSearch { get => $"{"InstallmentType/GetInstallmentTypeSearch"}"; }
		public static string GetInstallmentTypeList { get => $"{"InstallmentType/GetList"}"; }
		public static string GetNextSerialInstallmentType { get => $"{"InstallmentType/GetNextSerialInstallmentType"}"; }

		public static string MaritalStatus { get => $"{"MaritalStatus"}"; }
		public static string GetMaritalStatusSearch { get => $"{"MaritalStatus/GetMaritalStatusSearch"}"; }
		public static string GetMaritalStatusList { get => $"{"MaritalStatus/GetList"}"; }
		public static string GetNextSerialMaritalStatus { get => $"{"MaritalStatus/GetNextSerialMaritalStatus"}"; }

		public static string PayrollGroup { get => $"{"PayrollGroup"}"; }
		public static string GetPayrollGroupSearch { get => $"{"PayrollGroup/GetPayrollGroupSearch"}"; }
		public static string GetPayrollGroupList { get => $"{"PayrollGroup/GetList"}"; }
		public static string GetNextSerialPayrollGroup { get => $"{"PayrollGroup/GetNextSerialPayrollGroup"}"; }

		public static string Currency { get => $"{"Currency"}"; }
		public static string GetCurrencySearch { get => $"{"Currency/GetCurrencySearch"}"; }
		public static string GetCurrencyList { get => $"{"Currency/GetList"}"; }
		public static string GetNextSerialCurrency { get => $"{"Currency/GetNextSerialCurrency"}"; }

		public static string Pension { get => $"{"Pension"}"; }
		public static string GetPensionSearch { get => $"{"Pension/GetPensionSearch"}"; }
		public static string GetPensionList { get => $"{"Pension/GetList"}"; }
		public static string GetNextSerialPension { get => $"{"Pension/GetNextSerialPension"}"; }

		public static string TaxSheet { get => $"{"TaxSheet"}"; }
		public static string GetTaxSheetSearch { get => $"{"TaxSheet/GetTaxSheetSearch"}"; }
		public static string GetTaxSheetList { get => $"{"TaxSheet/GetList"}"; }
		public static string GetNextSerialTaxSheet { get => $"{"TaxSheet/GetNextSerialTaxSheet"}"; }
		/// <summary>
		/// TaxSheet has one action beyond the common three, for its template.
		/// </summary>
		public static string GetTaxSheetTemplate { get => $"{"TaxSheet/GetTaxSheetTemplate"}"; }

		public static string Bank { get => $"{"Bank"}"; }
		public static string GetBankSearch { get => $"{"Bank/GetBankSearch"}"; }
		public static string GetBankList { get => $"{"Bank/GetList"}"; }
		public static string GetNextSerialBank { get => $"{"Bank/GetNextSerialBank"}"; }
		/// <summary>
		/// Bank also adds an export-file-type action on top of the common three.
		/// </summary>
		public static string GetExportFileType { get => $"{"Bank/GetExportFileType"}"; }

		/// <summary>
		/// Unlike the entries above, this path targets the PersonalCommon resource rather than a
		/// payroll settings resource.
		/// </summary>
		public static string GetBasis { get => $"{"PersonalCommon/GetBasis"}"; }
		//Settings-----------------------------------

	}
}
