/*
 * Serves an admin weekly-report page. On first load it sets default dates, a per-page report ID
 * and a category checkbox tree, and its static web methods answer the page's script calls.
 * GetWeeklyReport checks the chosen columns, turns the date range into week_year keys and builds
 * an SQL filter from the seller, city and category lists. It then fetches the table through
 * BusinessClass, caches it in session under the page's ID and returns the first page through
 * GetReportData. Later paging and sorting calls read that cached table, and DeleteSessionData
 * drops it. All methods but DeleteSessionData answer "-1" when no user is logged in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using BusinessLogic;
using System.Data;
using System.Web.Services;
using System.Globalization;
using System.Threading;
using System.Text.RegularExpressions;

public partial class Admin_Pages_Report : BaseLogic.AdminBaseClass
{
    /// <summary>
    /// Defaults are set only on the first request, not on postbacks. SID gets a fresh GUID so each
    /// open page keeps its own cached report in session, and the date boxes default to one month
    /// back through today in dd/MM/yyyy form.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!IsPostBack)
            {
                SID.Value = Guid.NewGuid().ToString();
                txtFromDate.Text = DateTime.Now.AddMonths(-1).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                txtToDate.Text = DateTime.Now.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                // The readonly attribute stops the user typing into the date boxes.
                txtFromDate.Attributes.Add("readonly", "readonly");
                txtToDate.Attributes.Add("readonly", "readonly");

                FillDropDown();
            }
        }
        catch (Exception ex)
        {
            // Failures are logged rather than shown, and the page still renders.
            BusinessClass.AddErrorLog("Report > Page_Load", ex);
        }
    }

    /// <summary>
    /// Builds nested ul/li markup of category checkboxes from one category table. Roots have a null
    /// ParentCategoryID, and children and grandchildren are found by filtering on their parent's
    /// ID, so the tree goes three levels deep and deeper categories are not listed.
    /// </summary>
    private void FillDropDown()
    {
        try
        {
            DataTable dtCategory = BC.GetCategoryDetails();
            if (dtCategory != null && dtCategory.Rows.Count > 0)
            {
                string strTreeView = "";
                DataRow[] drCategory = dtCategory.Select("ParentCategoryID Is NULL");
                if (drCategory != null && drCategory.Length > 0)
                {
                    strTreeView += "<ul>";
                    foreach (DataRow drRoot in drCategory)
                    {
                        strTreeView += "<li>";
                        // The checkbox id carries the category ID and the chkcategory class marks
                        // it; for example, a root with ID 4 gives <input id='4' type='checkbox'
                        // class='chkcategory' />.
                        strTreeView += "<input id='" + drRoot["ID"] + "' type='checkbox' class='chkcategory' />";
                        strTreeView += drRoot["CategoryName"];
                        // DataTable.Select filter expression with the parent ID as a number, e.g.
                        // ParentCategoryID=4.
                        DataRow[] drChildCategory = dtCategory.Select("ParentCategoryID=" + drRoot["ID"]);
                        if (drChildCategory != null && drChildCategory.Length > 0)
                        {
                            strTreeView += "<ul>";
                            foreach (DataRow drChild in drChildCategory)
                            {
                                strTreeView += "<li>";
                                strTreeView += "<input id='" + drChild["ID"] + "' type='checkbox' class='chkcategory' />";
                                strTreeView += drChild["CategoryName"];
                                DataRow[] drGrandChildCategory = dtCategory.Select("ParentCategoryID=" + drChild["ID"]);
                                if (drGrandChildCategory != null && drGrandChildCategory.Length > 0)
                                {
                                    strTreeView += "<ul>";
                                    foreach (DataRow drGrandChild in drGrandChildCategory)
                                    {
                                        strTreeView += "<li>";
                                        strTreeView += "<input id='" + drGrandChild["ID"] + "' type='checkbox' class='chkcategory' />";
                                        strTreeView += drGrandChild["CategoryName"];
                                        strTreeView += "</li>";
                                    }
                                    strTreeView += "</ul>";
                                }
                                strTreeView += "</li>";
                            }
                            strTreeView += "</ul>";
                        }
                        strTreeView += "</li>";
                    }
                    strTreeView += "</ul>";

                    // tree is left unchanged when the table is empty or has no root categories.
                    if (strTreeView.Length > 0)
                    {
                        tree.InnerHtml = strTreeView;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            BusinessClass.AddErrorLog("Report > FillDropDown", ex);
        }
    }

    /// <summary>
    /// Accepts only letters, digits and underscore: ProductName or 1 passes, while "Product Name"
    /// or a value with a comma fails. GetWeeklyReport drops failing columns before joining them
    /// into the query.
    /// </summary>
    private static bool IsColumnName(string column)
    {
        return Regex.IsMatch(column, "^[A-Za-z0-9_]+$");
    }

    /// <summary>
    /// Turns a comma list into an SQL IN list. Blanks are skipped and integers are rewritten in
    /// invariant form. Anything else loses one pair of surrounding quotes and has doubled quotes
    /// collapsed, then is quoted again with each apostrophe doubled. For example, "12,
    /// 'Pune',O'Neil," gives 12,'Pune','O''Neil'. An input with no items returns an empty string.
    /// </summary>
    private static string SqlInList(string values)
    {
        List<string> items = new List<string>();
        foreach (string part in values.Split(','))
        {
            string item = part.Trim();
            if (item == "")
            {
                continue;
            }
            long number;
            if (long.TryParse(item, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                items.Add(number.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                // The length check stops a lone apostrophe from being treated as both the opening
                // and the closing quote.
                if (item.Length >= 2 && item.StartsWith("'") && item.EndsWith("'"))
                {
                    item = item.Substring(1, item.Length - 2).Replace("''", "'");
                }
                items.Add("'" + item.Replace("'", "''") + "'");
            }
        }
        return string.Join(",", items);
    }

    /// <summary>
    /// Runs the report and returns its first page. It returns "-1" when no user is logged in, and
    /// "" when a date or column is missing, when the query gives no rows, or on error.
    /// </summary>
    [WebMethod]
    public static string GetWeeklyReport(string Column1, string Column2, string Column3, string Column4, string _FromDate, string _ToDate, string Seller, string CityName, string Category, int StartIndex, int EndIndex, string SID)
    {
        string strOutputResult = "";
        try
        {
            string _columns = "";
            string _weekofyear = "";
            List<string> lstweekofyear = new List<string>();
            List<string> lstcolumn = new List<string>();
            string _DateColumn = "";
            string _filter = "";
            // Blank column choices are dropped, and Column1 to Column4 keep their order in the
            // select list.
            if (Column1.Trim() != "") { lstcolumn.Add(Column1.Trim()); }
            if (Column2.Trim() != "") { lstcolumn.Add(Column2.Trim()); }
            if (Column3.Trim() != "") { lstcolumn.Add(Column3.Trim()); }
            if (Column4.Trim() != "") { lstcolumn.Add(Column4.Trim()); }
            lstcolumn.RemoveAll(x => !IsColumnName(x));

            if (lstcolumn.Count > 0)
            #region code WithOut DateTime
            {
                // ProductName is moved to the end of the list, so ProductName,CityName becomes
                // CityName,ProductName.
                if (lstcolumn.Contains("ProductName"))
                {
                    int i = lstcolumn.FindIndex((x) => x == "ProductName");
                    string _Product = lstcolumn[i];
                    lstcolumn.Remove(_Product);
                    lstcolumn.Add(_Product);
                }

                // Column values 0, 1 and 2 are date groupings. The first one found becomes
                // _DateColumn, and it also stays in _columns.
                if (lstcolumn.Contains("0") || lstcolumn.Contains("1") || lstcolumn.Contains("2"))
                {
                    int i = lstcolumn.FindIndex((x) => (x == "0" || x == "1" || x == "2"));
                    _DateColumn = lstcolumn[i];
                }

                _columns = string.Join<string>(",", lstcolumn);
            }
            #endregion

            BusinessLogic.BusinessClass BC = new BusinessLogic.BusinessClass();
            if (!BC.CheckUserLoginOrNot())
            {
                return "-1";
            }
            // Both dates must be given; otherwise no week keys are made and no query runs.
            if (_FromDate.Trim() != "" && _ToDate.Trim() != "")
            #region Code
            {
                DateTime _dtFrom = BC.ConvertToDateTime(_FromDate.Trim());
                DateTime _dtTo = BC.ConvertToDateTime(_ToDate.Trim());
                // Week numbers come from the hi-IN calendar with Monday as the first day of the
                // week, and the thread culture is switched to it for the rest of this request.
                CultureInfo ci = new CultureInfo("hi-IN");
                DateTimeFormatInfo fi = DateTimeFormatInfo.GetInstance(ci);
                ci.DateTimeFormat.FirstDayOfWeek = DayOfWeek.Monday;
                Thread.CurrentThread.CurrentCulture = ci;

                // Within one year there is one key per week from the start week to the end week,
                // so weeks 10 to 12 give 10_Y,11_Y,12_Y.
                if (_dtFrom.Year == _dtTo.Year)
                {
                    int _fStartWeek = ci.Calendar.GetWeekOfYear(_dtFrom, fi.CalendarWeekRule, fi.FirstDayOfWeek);
                    int _fEndWeek = ci.Calendar.GetWeekOfYear(_dtTo, fi.CalendarWeekRule, fi.FirstDayOfWeek);
                    for (int m = _fStartWeek; m <= _fEndWeek; m++)
                    {
                        lstweekofyear.Add(m + "_" + _dtFrom.Year);
                    }
                }
                else
                {
                    // Across years, the first year runs from the start date's week to 53. Middle
                    // years run from the week of January 1 to 53, and the last year from week 1 to
                    // the end date's week. For example, week 50 of year Y through week 2 of Y+1
                    // gives 50_Y to 53_Y, then 1_(Y+1) and 2_(Y+1).
                    DateTime _Date = _dtFrom;
                    int _YearSpan = (_dtTo.Year - _Date.Year);
                    int _iendWeek = 53;
                    for (int k = 0; k <= _YearSpan; k++)
                    {
                        DateTime? _dtPeriod = null; int _iStartWeek = 0;
                        if (k == 0) { _dtPeriod = _Date; }
                        else if (k != 0 && k != _YearSpan) { _dtPeriod = new DateTime(_Date.AddYears(k).Year, 1, 1); }
                        else if (k == _YearSpan) { _dtPeriod = _dtTo; }
                        // In the last year the computed week becomes the end of the loop, and the
                        // loop restarts at week 1.
                        _iStartWeek = ci.Calendar.GetWeekOfYear(Convert.ToDateTime(_dtPeriod), fi.CalendarWeekRule, fi.FirstDayOfWeek); if (k == _YearSpan) { _iendWeek = _iStartWeek; _iStartWeek = 1; }
                        for (int m = _iStartWeek; m <= _iendWeek; m++)
                        {
                            lstweekofyear.Add(m + "_" + _dtPeriod.Value.Year);
                        }
                    }
                }
            }
            #endregion

            if (lstweekofyear.Count > 0)
            {
                _weekofyear = string.Join<string>(",", lstweekofyear);
            }

            // The query runs only when there is at least one column and at least one week key.
            if (_columns != "" || _DateColumn != "")
            {
                if (_weekofyear != "")
                {
                    // Each non-empty list adds one " and ..." clause to _filter; empty lists add
                    // nothing.
                    if (Seller != "" || CityName != "" || Category != "")
                    {
                        if (Seller != "")
                        {
                            _filter = _filter + " and SellerID in (" + SqlInList(Seller) + ") ";
                        }
                        if (CityName != "")
                        {
                            bool includeNullCity = false;
                            // An empty quoted entry '' in the city list stands for a missing city.
                            // It is removed and an "or CityName is null" branch is added, so
                            // "'',Pune" gives (CityName in ('Pune') or CityName is null).
                            if (CityName.Contains("'',"))
                            {
                                CityName = CityName.Replace("'',", "");
                                includeNullCity = true;
                            }
                            else if (CityName.Contains("''"))
                            {
                                CityName = CityName.Replace("''", "");
                                includeNullCity = true;
                            }

                            // If only '' was sent the list is now empty, so the IN list becomes
                            // NULL and only the null branch can match.
                            _filter = _filter + " and (CityName  in (" + (CityName != "" ? SqlInList(CityName) : "NULL") + ") ";

                            if(includeNullCity)
                            {
                                _filter += " or CityName  is null ";
                            }
                            _filter += ") ";
                        }
                        if (Category != "")
                        {
                            // The last character is dropped before the list is split, so "3,7,"
                            // becomes "3,7".
                            Category = Category.Substring(0, Category.Length - 1);
                            _filter = _filter + " and CategoryID in (" + SqlInList(Category) + ") ";
                        }
                    }

                    // When the query gives no rows, nothing is cached and the method returns "".
                    DataTable _DataTable = BC.GetWeeklyReport(_columns, _weekofyear, _DateColumn, _filter);
                    if (_DataTable != null && _DataTable.Rows.Count > 0)
                    {
                        // Session holds a list of cached tables keyed by SID, so several report
                        // pages open in one session keep separate results. An existing entry for
                        // this SID has its table replaced.
                        if (HttpContext.Current.Session["ReportData"] != null)
                        {
                            List<ReportSessionData> RD = (List<ReportSessionData>)HttpContext.Current.Session["ReportData"];
                            if (RD != null && RD.Count > 0)
                            {
                                var _sessionData = RD.Where(x => x.SID == SID).FirstOrDefault();
                                if (_sessionData != null)
                                {
                                    _sessionData.ReportData.ReportDataTable = _DataTable;
                                }
                                else
                                {
                                    ReportSessionData _newsessionData = new ReportSessionData();
                                    _newsessionData.SID = SID;

                                    ReportData _newData = new ReportData();
                                    _newData.ReportDataTable = _DataTable;
                                    _newsessionData.ReportData = _newData;
                                    RD.Add(_newsessionData);

                                    HttpContext.Current.Session["ReportData"] = RD;
                                }
                            }
                        }
                        else
                        {
                            // For the first report in this session, the list is created holding
                            // this SID's entry.
                            List<ReportSessionData> _RD = new List<ReportSessionData>();
                            ReportSessionData _newsessionData = new ReportSessionData();

                            _newsessionData.SID = SID;

                            ReportData _newData = new ReportData();
                            _newData.ReportDataTable = _DataTable;
                            _newsessionData.ReportData = _newData;

                            _RD.Add(_newsessionData);

                            HttpContext.Current.Session["ReportData"] = _RD;
                        }

                        // The first page comes straight from the table just cached, unsorted.
                        strOutputResult = GetReportData(StartIndex, EndIndex, null, null, SID);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            strOutputResult = "";
            BusinessClass.AddErrorLog("Report > GetWeeklyReport", ex);
        }
        return strOutputResult;
    }

    /// <summary>
    /// Pages, and optionally sorts, the table cached for SID and returns "total~!@#json", where
    /// total is the row count of the whole cached table. It returns "-1" when no user is logged in,
    /// and "" when nothing is cached for SID or on error.
    /// </summary>
    [WebMethod]
    public static string GetReportData(int startindex, int endindex, string sortcolumn = null, string sortdirection = null, string SID = null)
    {
        string strOutputResult = "";
        try
        {
            BusinessLogic.BusinessClass _BusinessClass = new BusinessLogic.BusinessClass();
            if (_BusinessClass.CheckUserLoginOrNot())
            {
                if (HttpContext.Current.Session["ReportData"] != null)
                {
                    DataTable _DataTable = null;
                    List<ReportSessionData> _SessionList = (List<ReportSessionData>)HttpContext.Current.Session["ReportData"];
                    if (_SessionList != null && _SessionList.Count > 0)
                    {
                        ReportSessionData _SessionData = _SessionList.Where(x => x.SID == SID).FirstOrDefault();
                        if (_SessionData != null)
                        {
                            _DataTable = _SessionData.ReportData.ReportDataTable;
                        }
                    }

                    if (_DataTable != null && _DataTable.Rows.Count > 0)
                    {
                        // startindex rows are skipped and up to endindex rows are taken, so
                        // endindex acts as a page size; 20 and 10 give rows 21 to 30.
                        var data = (from d in _DataTable.AsEnumerable() select d).Skip(startindex).Take(endindex);
                        if (data != null && data.Count() > 0)
                        {
                            DataTable _NewDataTable = data.CopyToDataTable();
                            if (_NewDataTable != null && _NewDataTable.Rows.Count > 0)
                            {
                                // Sorting applies only to this page's rows, through a DataView
                                // sort string such as "CityName DESC".
                                if (!string.IsNullOrEmpty(sortdirection) && !string.IsNullOrEmpty(sortcolumn))
                                {
                                    _NewDataTable.DefaultView.Sort = sortcolumn + " " + sortdirection;
                                    _NewDataTable = _NewDataTable.DefaultView.ToTable();
                                }
                                strOutputResult = _DataTable.Rows.Count + "~!@#" + _BusinessClass.GetJson(_NewDataTable);
                            }
                        }
                    }
                }
            }
            else
            {
                strOutputResult = "-1";
            }
        }
        catch (Exception ex)
        {
            strOutputResult = "";
            BusinessClass.AddErrorLog("Report > GetReportData", ex);
        }
        return strOutputResult;
    }

    /// <summary>
    /// Removes the cached report for SID. It returns "1" when an entry was removed and "" when none
    /// matched or on error, and clears the session key once the list is empty.
    /// </summary>
    [WebMethod]
    public static string DeleteSessionData(string SID)
    {
        string output = "";
        try
        {
            // A null SID throws here; the error is logged and the method returns "".
            if (!string.IsNullOrEmpty(SID.Trim()))
            {
                if (HttpContext.Current.Session["ReportData"] != null)
                {
                    List<ReportSessionData> _RD = (List<ReportSessionData>)HttpContext.Current.Session["ReportData"];

                    if (_RD != null && _RD.Count > 0)
                    {
                        var _sessionData = _RD.Where(x => x.SID == SID).FirstOrDefault();
                        if (_sessionData != null)
                        {
                            _RD.Remove(_sessionData);

                            if (_RD.Count <= 0)
                            {
                                HttpContext.Current.Session["ReportData"] = null;
                            }

                            output = "1";
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            BusinessClass.AddErrorLog("Report > DeleteSessionData", ex);
            return "";
        }
        return output;
    }

    /// <summary>
    /// Returns seller rows as JSON, "-1" when no user is logged in, or "" when there are no rows or
    /// on error. Passing 0 for both start and end sends nulls for paging and passes filter
    /// untrimmed.
    /// </summary>
    [WebMethod]
    public static string GetSellerDetails(int start, int end, string filter)
    {
        string output = "";
        try
        {
            BusinessLogic.BusinessClass _BusinessClass = new BusinessLogic.BusinessClass();
            if (_BusinessClass.CheckUserLoginOrNot())
            {
                DataTable dtoutput = null;
                if (start == 0 && end == 0)
                {
                    dtoutput = _BusinessClass.GetSellerDetails(null, null, filter);
                }
                else
                {
                    dtoutput = _BusinessClass.GetSellerDetails(start, end, filter.Trim());
                }
                if (dtoutput != null && dtoutput.Rows.Count > 0)
                {
                    output += _BusinessClass.GetJson(dtoutput);
                }
            }
            else
            {
                output = "-1";
            }
        }
        catch (Exception ex)
        {
            BusinessClass.AddErrorLog("Report > GetSellerDetails", ex);
            return "";
        }
        return output;
    }

    /// <summary>
    /// Returns location rows as JSON with a numbered ID column added. It returns "-1" when no user
    /// is logged in, or "" when there are no rows or on error, and 0 for both start and end sends
    /// nulls for paging.
    /// </summary>
    [WebMethod]
    public static string GetLocationDetails(int start, int end, string filter)
    {
        string output = "";
        try
        {
            BusinessLogic.BusinessClass _BusinessClass = new BusinessLogic.BusinessClass();
            if (_BusinessClass.CheckUserLoginOrNot())
            {
                DataTable dtoutput = null;
                if (start == 0 && end == 0)
                {
                    dtoutput = _BusinessClass.GetLocationDetails(null, null, filter);
                }
                else
                {
                    dtoutput = _BusinessClass.GetLocationDetails(start, end, filter.Trim());
                }
                if (dtoutput != null && dtoutput.Rows.Count > 0)
                {
                    // Merge copies the location rows into a table whose first column is an
                    // auto-increment ID, numbering them 1, 2, 3 in result order. The source's own
                    // columns are added after ID.
                    DataTable dtWithID = new DataTable();
                    DataColumn dcID = new DataColumn("ID", typeof(int));
                    dcID.AutoIncrement = true;
                    dcID.AutoIncrementSeed = 1;
                    dcID.AutoIncrementStep = 1;
                    dtWithID.Columns.Add(dcID);
                    dtWithID.Merge(dtoutput);
                    output += _BusinessClass.GetJson(dtWithID);
                }
            }
            else
            {
                output = "-1";
            }
        }
        catch (Exception ex)
        {
            BusinessClass.AddErrorLog("Report > GetLocationDetails", ex);
            return "";
        }
        return output;
    }
}
