namespace Models.Base
{
    public partial class BranchModel
    {
        /// <summary>The branch's count of rooms (a hotel's branches), kept on the branch screen of the consolidated dashboard.</summary>
        public int? RoomsCount { get; set; }
    }
}
