namespace ZalteTec.Models.Enum
{
    /// <summary>
    /// Which filter of the MV list an MV category belongs to.
    /// </summary>
    public enum MvTypeAccording
    {
        Area,
        Genre,
        Year,
    }
}
