namespace BrateVo.DotRike
{
    /// <summary>
    /// Which set of master data to read; its name is the data folder under "Json/".
    /// </summary>
    public enum MasterSelection
    {
        Default = 0,
    }
}
