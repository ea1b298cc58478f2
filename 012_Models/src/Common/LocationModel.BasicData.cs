namespace Models.Common
{
    public partial class LocationModel
    {
        /// <summary>The file name of the location's logo in the branch's logo folder (LocationCode_Logo.png).</summary>
        public string LocationLogo { get; set; }
    }
}
