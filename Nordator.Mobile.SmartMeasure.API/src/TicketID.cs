namespace Nordator.Mobile.SmartMeasure.API
{
    /// <summary>
    /// The ticket of the user on the web service, as stored in the settings.
    /// </summary>
    public static class TicketID
    {
        public static string GetTicketID()
        {
            return SettingsProvider.Instance.TicketID;
        }
    }
}
