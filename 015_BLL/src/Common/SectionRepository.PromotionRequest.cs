using Models.Base;
using Models.Common;

namespace BLL.Common
{
    public partial class SectionRepository
    {
        /// <summary>The section by its code (the text kind names how a drop-down would show it; the row is the same).</summary>
        public SectionModel GetSectionByCode(string sectionCode, DropDownTextKinds textKind) => GetSectionByCode(sectionCode);
    }
}
