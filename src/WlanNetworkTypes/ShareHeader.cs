namespace WlanNetworkTypes
{
    /// <summary>
    /// The authentication algorithm of a network.
    /// </summary>
    public enum ShareHeader
    {
        Open = 1,
        SharedKey = 2,
        Wpa = 3,
        WpaPsk = 4,
        WpaNone = 5,
        Rsna = 6,
        RsnaPsk = 7
    }
}
