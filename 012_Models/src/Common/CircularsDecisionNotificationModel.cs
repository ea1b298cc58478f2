namespace Models.Common
{
    /// <summary>The signed-in user's unread circulars, as the ERP web API reports them for the layout.</summary>
    public class CircularsDecisionNotificationModel
    {
    }
}
