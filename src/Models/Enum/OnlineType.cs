namespace ZalteTec.Models.Enum
{
    /// <summary>
    /// Groups of the online categories: radio, charts and topics. The number is the server's
    /// category code, one less than the cid of a category of that group.
    /// </summary>
    public enum OnlineType
    {
        DianTai = 0,
        PaiHang = 1,
        ZhuanTi = 2,
    }
}
