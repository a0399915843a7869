/// <summary>
/// One row of the system flags, as GetSystemFlags returns it
/// </summary>
public class SystemFlag
{
    #region Property
    public int ID { get; set; }
    public string SystemFlagName { get; set; }
    public string Title { get; set; }
    public int FlagGroupID { get; set; }
    public string Value { get; set; }
    public string DefaultValue { get; set; }
    public int DisplayOrder { get; set; }
    public bool IsActive { get; set; }
    public bool IsDelete { get; set; }
    #endregion
}
