namespace WlanNative
{
    /// <summary>
    /// Where a hosted network property's value came from.
    /// </summary>
    public enum HostedNetworkData
    {
        QueryOnly,
        SetByGroupPolicy,
        SetByUser,
        Invalid
    }
}
