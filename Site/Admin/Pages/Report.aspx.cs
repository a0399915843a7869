/*
 * Serves an admin report page: on first load it stores a GUID in a hidden field, fills in a
 * one-month date range and builds a three-level category checkbox tree. Its static page methods
 * answer client calls. GetReportData passes the chosen columns, dates and seller, city and
 * category lists to GetWeeklyReport, which builds a column list, a list of week_year labels and a
 * condition string for BusinessClass.GetWeeklyReport and returns a total plus JSON rows. Each
 * successful query also saves its filter in the session list under the caller's SID, and
 * DeleteSessionData removes that entry. The seller and location methods return JSON lists, paged
 * when bounds are given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;
using System.Data;
using BusinessLogic;

using System.Globalization;
using System.Threading;


public class Admin_Pages_Report : BaseLogic.AdminBaseClass, System.Web.SessionState.IRequiresSessionState
{
    #region "DataMember"

    protected System.Web.UI.WebControls.DropDownList ddlColumn1;
    protected System.Web.UI.WebControls.DropDownList ddlColumn2;
    protected System.Web.UI.WebControls.DropDownList ddlColumn3;
    protected System.Web.UI.WebControls.DropDownList ddlColumn4;
    protected System.Web.UI.WebControls.HiddenField HdfSelectedSellers;
    protected System.Web.UI.WebControls.HiddenField HdfSelectedLocations;
    /// <summary>
    /// Receives the markup built by FillDropDown; it stays empty when there are no categories or no
    /// root category.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlGenericControl tree;
    protected System.Web.UI.WebControls.TextBox txtFromDate;
    protected System.Web.UI.WebControls.TextBox txtToDate;
    protected System.Web.UI.WebControls.LinkButton btnSearch;
    /// <summary>
    /// Gets a new GUID on first load; GetWeeklyReport and DeleteSessionData look up session entries
    /// by an SID argument of the same form.
    /// </summary>
    protected System.Web.UI.WebControls.HiddenField SID;
    protected System.Web.UI.WebControls.HiddenField HiddenField1;

    /// <summary>
    /// Both properties cast on every read and throw if the runtime objects are of another type.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)this.Context.Profile;
        }
    }


    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return (ASP.global_asax)this.Context.ApplicationInstance;
        }
    }

    #endregion

    #region"Events"
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!IsPostBack)
            {
                // A fresh GUID on each first load gives every opened copy of the page its own
                // session entry.
                SID.Value = Guid.NewGuid().ToString();

                // The invariant culture keeps the dd/MM/yyyy text the same whatever the server's
                // culture is.
                txtFromDate.Text = System.DateTime.Now.AddMonths(-1).ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                txtToDate.Text = System.DateTime.Now.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);

                // The readonly attribute stops typing in the boxes, and their values are still
                // posted back.
                txtFromDate.Attributes.Add("readonly", "readonly");
                txtToDate.Attributes.Add("readonly", "readonly");

                // The tree is built only on the first request, not on postbacks.
                FillDropDown();
            }
        }
        catch (Exception ex)
        {
            // Exceptions are logged and swallowed, so the page still renders with whatever was set
            // before the failure.
            BusinessClass.AddErrorLog("Report > Page_Load", ex);
        }
    }
    #endregion
    #region "Methods"
    private void FillDropDown()
    {
        try
        {
            DataTable dtTemp = BC.GetCategoryDetails();
            if (dtTemp != null && dtTemp.Rows.Count > 0)
            {
                string HTMLtext = "";
                // Roots are rows with a null ParentCategoryID, and children are found by selecting
                // on the parent's ID, so only three levels are rendered and deeper categories are
                // left out.
                DataRow[] parentNodes = dtTemp.Select("ParentCategoryID Is NULL");

                if (parentNodes != null && parentNodes.Length > 0)
                {
                    HTMLtext += "<ul>";
                    foreach (DataRow parentNode in parentNodes)
                    {
                        HTMLtext += "<li>";
                        // The checkbox id is the category ID, and every box shares the class
                        // chkcategory.
                        HTMLtext += "<input id='" + parentNode["ID"] + "' type='checkbox' class='chkcategory' />";
                        HTMLtext += parentNode["CategoryName"];

                        // Each Select rescans the whole table with a filter expression built from
                        // the current row's ID.
                        DataRow[] childNodes = dtTemp.Select("ParentCategoryID=" + parentNode["ID"]);
                        if (childNodes != null && childNodes.Length > 0)
                        {
                            HTMLtext += "<ul>";
                            foreach (DataRow childNode in childNodes)
                            {
                                HTMLtext += "<li>";
                                HTMLtext += "<input id='" + childNode["ID"] + "' type='checkbox' class='chkcategory' />";
                                HTMLtext += childNode["CategoryName"];

                                DataRow[] grandChildNodes = dtTemp.Select("ParentCategoryID=" + childNode["ID"]);
                                if (grandChildNodes != null && grandChildNodes.Length > 0)
                                {
                                    HTMLtext += "<ul>";
                                    foreach (DataRow grandChildNode in grandChildNodes)
                                    {
                                        HTMLtext += "<li>";
                                        HTMLtext += "<input id='" + grandChildNode["ID"] + "' type='checkbox' class='chkcategory' />";
                                        HTMLtext += grandChildNode["CategoryName"];
                                        HTMLtext += "</li>";
                                    }
                                    HTMLtext += "</ul>";
                                }
                                HTMLtext += "</li>";
                            }
                            HTMLtext += "</ul>";
                        }
                        HTMLtext += "</li>";
                    }
                    HTMLtext += "</ul>";
                    if (HTMLtext.Length > 0)
                    {
                        // The markup is assigned only when at least one root category exists.
                        tree.InnerHtml = HTMLtext;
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
    /// Keeps only the comma-separated items that parse as integers and rewrites them with the
    /// invariant culture. For example, "3, x,12" gives "3,12".
    /// </summary>
    private static string ToNumberList(string value)
    {
        List<string> Items = new List<string>();
        foreach (string item in value.Split(','))
        {
            long number;
            if (long.TryParse(item.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                Items.Add(number.ToString(CultureInfo.InvariantCulture));
            }
        }
        // "NULL" stands in for an empty list so the caller's "in (...)" clause stays well-formed;
        // under SQL rules, IN (NULL) matches no rows.
        return Items.Count > 0 ? String.Join(",", Items) : "NULL";
    }

    /// <summary>
    /// Turns a comma-separated list into quoted literals. Items are trimmed, one pair of
    /// surrounding quotes is removed, inner quotes are doubled and empty items are dropped. For
    /// example, "'a', b'c" gives "'a','b''c'". Returns "" when nothing is left.
    /// </summary>
    private static string ToQuotedList(string value)
    {
        List<string> Items = new List<string>();
        foreach (string item in value.Split(','))
        {
            string name = item.Trim();
            // Removes only one outer pair of quotes; a lone quote such as "'" is shorter than 2
            // characters and is kept, then doubled below.
            if (name.Length >= 2 && name.StartsWith("'") && name.EndsWith("'"))
            {
                name = name.Substring(1, name.Length - 2);
            }
            if (name != "")
            {
                Items.Add("'" + name.Replace("'", "''") + "'");
            }
        }
        return String.Join(",", Items);
    }

    /// <summary>
    /// Builds the report query and returns "-1" when the user is not logged in. It returns "" when
    /// there are no columns, no weeks or no result set, or when an exception occurs. Otherwise it
    /// returns the total, the separator "~!@#" and the JSON rows. On success it also records the
    /// filter in the session.
    /// </summary>
    [WebMethod]
    public static string GetWeeklyReport(string Column1, string Column2, string Column3, string Column4, string _FromDate, string _ToDate, string Seller,string CityName, string Category, string StartIndex, string EndIndex, string SID, string SortColumn, string SortDirection)
    {
        string Result = "";
        try
        {
            string ColumnNames = "";
            string WeekNames = "";
            List<string> WeekItems = new List<string>();
            List<string> ColItems = new List<string>();

            string ColumnWeek = "";
            string StringCondition = "";
            // Blank or whitespace-only column arguments are skipped, and the others keep their
            // order.
            if (Column1.Trim() != "")
            {
                ColItems.Add(Column1.Trim());
            }
            if (Column2.Trim() != "")
            {
                ColItems.Add(Column2.Trim());
            }
            if (Column3.Trim() != "")
            {
                ColItems.Add(Column3.Trim());
            }
            if (Column4.Trim() != "")
            {
                ColItems.Add(Column4.Trim());
            }

            if (ColItems.Count > 0)
            {
                // Moves ProductName to the end of the column list. For example,
                // ["ProductName","A","1"] becomes ["A","1","ProductName"].
                if(ColItems.Contains("ProductName"))
                {
                    int ProductNameIndex = ColItems.FindIndex(x => x == "ProductName");

                    string itemToMove = ColItems[ProductNameIndex];
                    ColItems.Remove(itemToMove);
                    ColItems.Add(itemToMove);
                }

                // The first of the values "0", "1" or "2" becomes ColumnWeek. It also stays in
                // ColItems, so it appears in ColumnNames too.
                if (ColItems.Contains("0") || ColItems.Contains("1") || ColItems.Contains("2"))
                {
                    int WeekIndex = ColItems.FindIndex(x => x == "0" || x == "1" || x == "2");
                    ColumnWeek = ColItems[WeekIndex];
                }

                ColumnNames = String.Join(",", ColItems);
            }

            BusinessClass objBusinessClass = new BusinessClass();
            // The login check runs after the columns are parsed but before any date or data work.
            if (!objBusinessClass.CheckUserLoginOrNot())
            {
                return "-1";
            }
            // Week labels are built only when both dates are given; otherwise WeekNames stays
            // empty and the method returns "".
            if (_FromDate.Trim() != "" && _ToDate.Trim() != "")
            {
                DateTime _objFromDate = objBusinessClass.ConvertToDateTime(_FromDate.Trim());
                DateTime _objToDate = objBusinessClass.ConvertToDateTime(_ToDate.Trim());


                // The culture starts weeks on Monday and is set on the current thread, so any
                // later culture-sensitive formatting on this thread uses it as well.
                CultureInfo objCultureInfo = new CultureInfo("hi-IN");
                objCultureInfo.DateTimeFormat.FirstDayOfWeek = System.DayOfWeek.Monday;
                System.Threading.Thread.CurrentThread.CurrentCulture = objCultureInfo;


                DateTimeFormatInfo dinfo = System.Globalization.DateTimeFormatInfo.GetInstance(objCultureInfo);

                if (_objFromDate.Year == _objToDate.Year)
                {
                    // Same year: from week 10 to week 12 in year Y gives "10_Y", "11_Y" and
                    // "12_Y". If the from date is later than the to date, the loop adds nothing.
                    int FromWeek = objCultureInfo.Calendar.GetWeekOfYear(_objFromDate, dinfo.CalendarWeekRule, dinfo.FirstDayOfWeek);
                    int toWeek = objCultureInfo.Calendar.GetWeekOfYear(_objToDate, dinfo.CalendarWeekRule, dinfo.FirstDayOfWeek);
                    for (int i = FromWeek; i <= toWeek; i++)
                    {
                        WeekItems.Add(i + "_" + _objFromDate.Year);
                    }
                }
                else
                {
                    DateTime FromDate = _objFromDate;
                    // Across years: week 50 of Y to week 3 of Y+1 gives Years = 1. The first pass
                    // adds 50_Y through 53_Y. The last pass adds 1_(Y+1) through 3_(Y+1).
                    int Years = _objToDate.Year - FromDate.Year;
                    int TempToWeek = 53;
                    for (int year = 0; year <= Years; year++)
                    {
                        DateTime? checkdate = null;
                        if (year == 0)
                        {
                            checkdate = FromDate;
                        }
                        else if (year != 0 && year != Years)
                        {
                            // Middle years start on January 1, so the loop covers week 1 through
                            // TempToWeek, which is still 53.
                            checkdate = new DateTime(FromDate.AddYears(year).Year, 1, 1);
                        }
                        else if (year == Years)
                        {
                            checkdate = _objToDate;
                        }
                        int tempFromWeek = objCultureInfo.Calendar.GetWeekOfYear(Convert.ToDateTime(checkdate), dinfo.CalendarWeekRule, dinfo.FirstDayOfWeek);
                        // In the last year, the to date's week becomes the upper bound and
                        // counting restarts at week 1.
                        if (year == Years)
                        {
                            TempToWeek = tempFromWeek;
                            tempFromWeek = 1;
                        }
                        // Every year except the last runs up to week 53, whether or not that year
                        // has a week 53.
                        for (int i = tempFromWeek; i <= TempToWeek; i++)
                        {
                            WeekItems.Add(i + "_" + checkdate.Value.Year);
                        }
                    }
                }
            }

            if (WeekItems.Count > 0)
            {
                WeekNames = String.Join(",", WeekItems);
            }


            // Data is fetched only when there is at least one column and at least one week label;
            // otherwise Result stays "".
            if (ColumnNames != "" || ColumnWeek != "")
            {
                if (WeekNames != "")
                {
                    if (Seller!="" || CityName!="" || Category!="")
                    {
                        if (Seller != "")
                        {
                            // The seller IDs go through ToNumberList, so non-numeric items are
                            // dropped, and an all-invalid list becomes "in (NULL)".
                            StringCondition = StringCondition + " and SellerID in (" + ToNumberList(Seller) + ") ";
                        }
                        if (CityName != "")
                        {
                            bool ischkNull = false;
                            // An empty quoted item '' stands for rows with no city. It is removed
                            // from the list and recorded in ischkNull.
                            if (CityName.Contains("'',"))
                            {
                                CityName = CityName.Replace("'',","");
                                ischkNull = true;
                            }
                            else if (CityName.Contains("''"))
                            {
                                CityName = CityName.Replace("''", "");
                                ischkNull = true;
                            }
                            CityName = ToQuotedList(CityName);
                            // Three forms result: with "'',A,B" the clause is "(CityName in
                            // ('A','B') or CityName is null)"; with only "A,B" it is "CityName in
                            // ('A','B')"; with only "''" it is "CityName is null".
                            if (CityName != "" && ischkNull)
                            {
                                StringCondition += " and (CityName  in (" + CityName + ") or CityName  is null) ";
                            }
                            else if (CityName != "")
                            {
                                StringCondition = StringCondition + " and CityName  in (" + CityName + ") ";
                            }
                            else if (ischkNull)
                            {
                                StringCondition += " and CityName  is null ";
                            }
                        }
                        if (Category != "")
                        {
                            // Drops the last character before parsing, so "4,7," becomes "4,7".
                            Category = Category.Substring(0, Category.Length - 1);
                            StringCondition = StringCondition + " and CategoryID in (" + ToNumberList(Category) + ") ";
                        }
                    }

                    // The paging bounds and sort settings are passed through as received.
                    DataSet dsResult = objBusinessClass.GetWeeklyReport(ColumnNames, WeekNames, ColumnWeek, StringCondition,StartIndex, EndIndex, SortColumn, SortDirection);

                    if (dsResult != null && dsResult.Tables.Count > 0)
                    {
                        DataTable dt = dsResult.Tables[0];
                        string Total = "";
                        if (dsResult.Tables.Count > 1)
                        {
                            // The total is read from the first row of a second table; if only one
                            // table comes back, Total stays "".
                            Total = dsResult.Tables[1].Rows[0]["Total"].ToString();
                        }

                        // For example, a total of 25 gives "25~!@#" followed by the JSON rows; the
                        // client can split the result on that separator.
                        Result = Total + "~!@#" + objBusinessClass.GetJson(dt);
                        if (System.Web.HttpContext.Current.Session["ReportData"] != null)
                        {
                            List<ReportSessionData> CurrentData = (List<ReportSessionData>)System.Web.HttpContext.Current.Session["ReportData"];
                            if (CurrentData != null && CurrentData.Count > 0)
                            {
                                // Each page's filter is kept under its own SID. An existing entry
                                // is overwritten, and a missing one is appended.
                                ReportSessionData objReportSessionData = CurrentData.Where(x => x.SID == SID).FirstOrDefault();
                                if (objReportSessionData != null)
                                {
                                    objReportSessionData.ReportFilterData = new ReportFilterData(ColumnNames, WeekNames, ColumnWeek, StringCondition, StartIndex, EndIndex, SortColumn, SortDirection);
                                }
                                else
                                {
                                    ReportSessionData objData = new ReportSessionData();
                                    objData.SID = SID;
                                    objData.ReportFilterData = new ReportFilterData(ColumnNames, WeekNames, ColumnWeek, StringCondition, StartIndex, EndIndex, SortColumn, SortDirection);
                                    // If the stored list exists but is empty, neither branch here
                                    // runs and no entry is added.
                                    CurrentData.Add(objData);
                                    System.Web.HttpContext.Current.Session["ReportData"] = CurrentData;
                                }
                            }
                        }
                        else
                        {
                            // The first successful report in a session creates the list.
                            List<ReportSessionData> CurrentData = new List<ReportSessionData>();
                            ReportSessionData objData = new ReportSessionData();
                            objData.SID = SID;
                            objData.ReportFilterData = new ReportFilterData(ColumnNames, WeekNames, ColumnWeek, StringCondition, StartIndex, EndIndex, SortColumn, SortDirection);
                            CurrentData.Add(objData);
                            System.Web.HttpContext.Current.Session["ReportData"] = CurrentData;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure, including one inside the session bookkeeping, discards a result that
            // was already built and returns "".
            Result = "";
            BusinessClass.AddErrorLog("Report > GetWeeklyReport", ex);
        }
        return Result;
    }

    /// <summary>
    /// Checks the login and then delegates. Here SID is the last argument, but GetWeeklyReport
    /// takes it before the sort arguments, so the call reorders it.
    /// </summary>
    [WebMethod]
    public static string GetReportData(string Column1, string Column2, string Column3, string Column4, string _FromDate, string _ToDate, string Seller, string CityName, string Category, string StartIndex, string EndIndex,string SortColumn, string SortDirection,string SID)
    {
        string Result = "";
        try
        {
            BusinessClass objBusinessClass = new BusinessClass();
            if (objBusinessClass.CheckUserLoginOrNot())
            {
                Result = GetWeeklyReport(Column1, Column2, Column3, Column4, _FromDate, _ToDate, Seller, CityName, Category, StartIndex, EndIndex, SID,SortColumn, SortDirection);
            }
            else
            {
                Result = "-1";
            }
        }
        catch (Exception ex)
        {
            Result = "";
            BusinessClass.AddErrorLog("Report > GetReportData", ex);
        }
        return Result;
    }

    /// <summary>
    /// Returns "1" when an entry with this SID was removed, and "" otherwise.
    /// </summary>
    [WebMethod]
    public static string DeleteSessionData(string SID)
    {
        string Result = "";
        try
        {
            if (!String.IsNullOrEmpty(SID.Trim()) && System.Web.HttpContext.Current.Session["ReportData"] != null)
            {
                List<ReportSessionData> SessionData = (List<ReportSessionData>)System.Web.HttpContext.Current.Session["ReportData"];
                if (SessionData != null && SessionData.Count > 0)
                {
                    ReportSessionData objData = SessionData.Where(x => x.SID == SID).FirstOrDefault();
                    if (objData != null)
                    {
                        SessionData.Remove(objData);
                        if (SessionData.Count <= 0)
                        {
                            // Clearing the key once the list is empty lets the next report create
                            // a fresh list, since an empty stored list would not receive new
                            // entries.
                            System.Web.HttpContext.Current.Session["ReportData"] = null;
                        }
                        Result = "1";
                    }
                }
            }
        }
        catch (Exception ex)
        {
            BusinessClass.AddErrorLog("Report > DeleteSessionData", ex);
            return "";
        }
        return Result;
    }

    [WebMethod]
    public static string GetSellerDetails(int start, int end, string filter)
    {
        string Result = "";
        try
        {
            BusinessClass BC = new BusinessClass();
            if (BC.CheckUserLoginOrNot())
            {
                DataTable dt = null;
                // Bounds of 0 and 0 request the unpaged list, with nulls passed as bounds and the
                // filter passed untrimmed; other bounds trim the filter.
                if (start == 0 && end == 0)
                {
                    dt = BC.GetSellerDetails(null, null, filter);
                }
                else
                {
                    dt = BC.GetSellerDetails(start, end, filter.Trim());
                }
                // An empty or null table returns "", while an unauthenticated call returns "-1".
                if (dt != null && dt.Rows.Count > 0)
                {
                    Result += BC.GetJson(dt);
                }
            }
            else
            {
                Result = "-1";
            }
        }
        catch (Exception ex)
        {
            BusinessClass.AddErrorLog("Report > GetSellerDetails", ex);
            return "";
        }
        return Result;
    }

    [WebMethod]
    public static string GetLocationDetails(int start, int end, string filter)
    {
        string Result = "";
        try
        {
            BusinessClass BC = new BusinessClass();
            if (BC.CheckUserLoginOrNot())
            {
                DataTable dt = null;
                if (start == 0 && end == 0)
                {
                    dt = BC.GetLocationDetails(null, null, filter);
                }
                else
                {
                    dt = BC.GetLocationDetails(start, end, filter.Trim());
                }
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Adds a numbering column that starts at 1 and steps by 1. Merging the rows in
                    // fills it, so the rows come back numbered 1, 2, 3 and so on in table order.
                    DataTable tempdt = new DataTable();
                    DataColumn autoIDCol = new DataColumn("ID", typeof(Int32));
                    autoIDCol.AutoIncrement = true;
                    autoIDCol.AutoIncrementSeed = 1;
                    autoIDCol.AutoIncrementStep = 1;

                    tempdt.Columns.Add(autoIDCol);
                    // Merge copies the columns and rows of dt into tempdt next to the numbering
                    // column.
                    tempdt.Merge(dt);

                    Result += BC.GetJson(tempdt);
                }
            }
            else
            {
                Result = "-1";
            }
        }
        catch (Exception ex)
        {
            BusinessClass.AddErrorLog("Report > GetLocationDetails", ex);
            return "";
        }
        return Result;
    }
    #endregion
}
