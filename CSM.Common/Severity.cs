namespace CSM.CentralServer
{
    /// <summary>
    /// The severity scale of alarms and events, from the lowest.
    /// </summary>
    public enum Severity
    {
        Unknown,
        Info,
        Low,
        Normal,
        High,
        Critical,
    }
}
