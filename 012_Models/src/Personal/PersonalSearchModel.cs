using Models.Base;

namespace Models.Personal
{
    /// <summary>The search of the personnel list screens (holidays map): the quick search and the page asked for.</summary>
    public partial class PersonalSearchModel : QuickSearchModel
    {
    }
}
