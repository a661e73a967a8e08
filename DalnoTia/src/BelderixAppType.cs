namespace DalnoTia
{
    /// <summary>
    /// Which portal and push app the app is built for.
    /// </summary>
    public enum BelderixAppType
    {
        CUSTOMER,
        WORKSHOP
    }
}
