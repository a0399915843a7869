/// <summary>
/// Pairs a string SID with a ReportFilterData; both stay null until assigned.
/// </summary>
public class ReportSessionData
{
    #region Ctor
    public ReportSessionData()
    { }
    #endregion

    #region Property
    public string SID
    {
        get;
        set;
    }

    public ReportFilterData ReportFilterData
    {
        get;
        set;
    }
    #endregion

}
