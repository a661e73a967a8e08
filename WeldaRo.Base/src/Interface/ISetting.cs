namespace WeldaRo.Base.Interface
{
    public interface ISetting
    {
        string OneSignalID { get; }

        /// <summary>
        /// Gets the Website URL
        /// </summary>
        string WebURL { get; }

        /// <summary>
        /// Gets the Notification URL
        /// </summary>
        string NotificationUrl { get; }

        float ImageMaxSize { get; }
    }
}
