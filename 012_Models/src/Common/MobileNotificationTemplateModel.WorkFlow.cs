namespace Models.Common
{
    public partial class MobileNotificationTemplateModel
    {
        public string Title { get; set; }
        public string Arabic_Title { get; set; }
    }
}
