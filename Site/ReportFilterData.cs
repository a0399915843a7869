/// <summary>
/// Carries report filter settings as plain strings: column and week lists, category depth, a where
/// clause, start and end indexes, and sort column and direction. The parameterless constructor
/// leaves every property null. The eight-argument constructor copies each argument into its
/// matching property in that order. Nothing here parses or checks the values, so indexes must be
/// parsed by their users.
/// </summary>
public class ReportFilterData
{
    #region Ctor
    public ReportFilterData()
    { }

    public ReportFilterData(string _ColumnList, string _WeekList, string _CategoryDepth, string _WhereClause,
        string _StartIndex, string _EndIndex, string _SortColumn, string _SortDirection)
    {
        ColumnList = _ColumnList;
        WeekList = _WeekList;
        CategoryDepth = _CategoryDepth;
        WhereClause = _WhereClause;
        StartIndex = _StartIndex;
        EndIndex = _EndIndex;
        SortColumn = _SortColumn;
        SortDirection = _SortDirection;
    }
    #endregion

    #region Property
    public string ColumnList
    {
        get;
        set;
    }

    public string WeekList
    {
        get;
        set;
    }

    public string CategoryDepth
    {
        get;
        set;
    }

    public string WhereClause
    {
        get;
        set;
    }

    public string StartIndex
    {
        get;
        set;
    }

    public string EndIndex
    {
        get;
        set;
    }

    public string SortColumn
    {
        get;
        set;
    }

    public string SortDirection
    {
        get;
        set;
    }
    #endregion
}
