/*
 * Holds one DataTable of report data, null until assigned.
 */
using System.Data;

public class ReportData
{
    #region Ctor
    public ReportData()
    { }
    #endregion

    #region Property
    public DataTable ReportDataTable
    {
        get;
        set;
    }
    #endregion

}
