/*
 * Serves an admin report page. On first load it fills a one-month date range and draws a category
 * checkbox tree; after that, three static page methods answer client calls. GetWeeklyReport checks
 * the chosen column names, turns the date range into week_year keys, builds an "and ... in (...)"
 * filter from the seller, city and category lists, and returns the report table as JSON.
 * GetSellerDetails and GetLocationDetails return lookup lists as JSON, and the location list gets
 * an added 1-based ID column. Each page method returns "-1" when the login check fails and "" when
 * there is no data or an error occurred.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Web.Caching;
using System.Web.Profile;
using System.Web.Security;
using System.Web.Services;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;

/// <summary>
/// IRequiresSessionState is the marker interface that makes ASP.NET load session state for requests
/// to this page, including calls to its static page methods.
/// </summary>
public class Admin_Pages_Report : global::BaseLogic.AdminBaseClass, System.Web.SessionState.IRequiresSessionState {
    
    protected global::System.Web.UI.WebControls.DropDownList ddlColumn1;
    
    protected global::System.Web.UI.WebControls.DropDownList ddlColumn2;
    
    protected global::System.Web.UI.WebControls.DropDownList ddlColumn3;
    
    protected global::System.Web.UI.WebControls.DropDownList ddlColumn4;
    
    protected global::System.Web.UI.WebControls.HiddenField HdfSelectedSellers;
    
    protected global::System.Web.UI.WebControls.HiddenField HdfSelectedLocations;
    
    /// <summary>
    /// Container whose InnerHtml is replaced by FillDropDown with the nested category checkbox
    /// list.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl tree;
    
    /// <summary>
    /// Date boxes filled by Page_Load in dd/MM/yyyy form; GetWeeklyReport receives their text as
    /// _FromDate and _ToDate strings.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    
    protected global::System.Web.UI.WebControls.LinkButton btnSearch;
    
    /// <summary>
    /// Setup runs only on the first request. Postbacks skip it so the posted date values are not
    /// overwritten.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e) {
        if (!IsPostBack) {
            // One month back from now. AddMonths clamps to the last day of the target month when
            // that day does not exist, so the 31st can become the 30th or the 28th/29th.
            // InvariantCulture makes the separator always '/' whatever the server culture.
            txtFromDate.Text = DateTime.Now.AddMonths(-1).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            txtToDate.Text = DateTime.Now.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            // readonly blocks typing in the browser, but readonly inputs are still submitted with
            // the form, so the dates still reach the server on postback.
            txtFromDate.Attributes.Add("readonly", "readonly");
            txtToDate.Attributes.Add("readonly", "readonly");
            FillDropDown();
        }
    }
    
    /// <summary>
    /// Builds nested &lt;ul&gt;/&lt;li&gt; markup for at most three category levels: roots with
    /// ParentCategoryID NULL, their children and their grandchildren. Rows nested deeper than that
    /// are never drawn. Each item is an unchecked checkbox whose id is the category ID and whose
    /// class is chkcategory, followed by the category name. tree is written only when the table has
    /// at least one root row. Any exception is logged and leaves tree as it was.
    /// </summary>
    private void FillDropDown() {
        try {
            DataTable categories = BC.GetCategoryDetails();
            if (categories != null && categories.Rows.Count > 0) {
                string html = "";
                // DataTable.Select filter expression; roots are the rows whose ParentCategoryID
                // column is null, returned in the table's row order.
                DataRow[] rootRows = categories.Select("ParentCategoryID Is NULL");
                if (rootRows != null && rootRows.Length > 0) {
                    html += "<ul>";
                    foreach (DataRow root in rootRows) {
                        html += "<li>";
                        html += "<input id='" + root["ID"] + "' type='checkbox' class='chkcategory' />";
                        html += root["CategoryName"];
                        // Children are found with an equality filter on the parent's ID; a root
                        // with ID 4, for example, gives the filter ParentCategoryID=4.
                        DataRow[] childRows = categories.Select("ParentCategoryID=" + root["ID"]);
                        if (childRows != null && childRows.Length > 0) {
                            html += "<ul>";
                            foreach (DataRow child in childRows) {
                                html += "<li>";
                                html += "<input id='" + child["ID"] + "' type='checkbox' class='chkcategory' />";
                                html += child["CategoryName"];
                                // Third and last level. Rows below these grandchildren are not
                                // queried, so they never appear in the tree.
                                DataRow[] leafRows = categories.Select("ParentCategoryID=" + child["ID"]);
                                if (leafRows != null && leafRows.Length > 0) {
                                    html += "<ul>";
                                    foreach (DataRow leaf in leafRows) {
                                        html += "<li>";
                                        html += "<input id='" + leaf["ID"] + "' type='checkbox' class='chkcategory' />";
                                        html += leaf["CategoryName"];
                                        html += "</li>";
                                    }
                                    html += "</ul>";
                                }
                                html += "</li>";
                            }
                            html += "</ul>";
                        }
                        html += "</li>";
                    }
                    html += "</ul>";
                    // html always holds at least the outer <ul></ul> pair by this point, so the
                    // tree is replaced whenever root rows exist.
                    if (html.Length > 0) {
                        tree.InnerHtml = html;
                    }
                }
            }
        } catch (Exception ex) {
            // Errors are logged under this method's name, and the page still renders with tree
            // unchanged.
            BusinessLogic.BusinessClass.AddErrorLog(MethodBase.GetCurrentMethod().Name, ex, null);
        }
    }
    
    /// <summary>
    /// Accepts only non-empty names made of letters, digits and underscores. "ProductName" and "0"
    /// pass; "Product Name" and "a.b" fail. char.IsLetterOrDigit is Unicode-aware, so non-ASCII
    /// letters also pass.
    /// </summary>
    private static bool IsColumnName(string name) {
        foreach (char c in name) {
            if (!char.IsLetterOrDigit(c) && c != '_') {
                return false;
            }
        }
        // For an empty string the loop does not run, so the length test alone makes "" fail.
        return name.Length > 0;
    }
    
    /// <summary>
    /// Turns a comma-separated list into SQL single-quoted literals joined by commas. Example: "
    /// 12,'34', ,ab'c" gives "'12','34','ab''c'". Blank items are dropped, so null, "" or a list of
    /// only commas and spaces all return "".
    /// </summary>
    private static string ToSqlValueList(string values) {
        if (string.IsNullOrEmpty(values)) {
            return "";
        }
        List<string> items = new List<string>();
        foreach (string item in values.Split(',')) {
            // Spaces are trimmed first, then any leading and trailing single quotes, so 'abc' and
            // abc produce the same literal.
            string value = item.Trim().Trim('\'');
            if (value.Length > 0) {
                // Inner single quotes are doubled, as SQL string literals require; ab'c becomes
                // 'ab''c'.
                items.Add("'" + value.Replace("'", "''") + "'");
            }
        }
        return string.Join(",", items);
    }
    
    /// <summary>
    /// Page method behind the weekly report. It returns "" as soon as any selected column fails
    /// IsColumnName, before the login check runs. It returns "-1" when not logged in, the report
    /// table as JSON when the table has rows, and "" otherwise. The query is made only when there
    /// is at least one column and at least one week key.
    /// </summary>
    [WebMethod]
    public static string GetWeeklyReport(string Column1, string Column2, string Column3, string Column4, string _FromDate, string _ToDate, string Seller, string CityName, string Category) {
        string result = "";
        try {
            string columnList = "";
            string weekList = "";
            List<string> weeks = new List<string>();
            List<string> columns = new List<string>();
            string periodColumn = "";
            string filter = "";
            // Blank selections are dropped, so choosing only columns 1 and 3 gives a two-item list
            // in that order.
            if (Column1.Trim() != "") {
                columns.Add(Column1.Trim());
            }
            if (Column2.Trim() != "") {
                columns.Add(Column2.Trim());
            }
            if (Column3.Trim() != "") {
                columns.Add(Column3.Trim());
            }
            if (Column4.Trim() != "") {
                columns.Add(Column4.Trim());
            }
            // All chosen names must be plain identifiers; they are later joined into columnList
            // and passed on as text.
            if (columns.Any(c => !IsColumnName(c))) {
                return result;
            }
            if (columns.Count > 0) {
                // A chosen ProductName is moved to the end of the list, e.g. [ProductName, A, B]
                // becomes [A, B, ProductName]. The order of columnList passed to
                // business.GetWeeklyReport follows this change.
                if (columns.Contains("ProductName")) {
                    int productIndex = columns.FindIndex(c => c == "ProductName");
                    string productColumn = columns[productIndex];
                    columns.Remove(productColumn);
                    columns.Add(productColumn);
                }
                // The selections "0", "1" and "2" pass IsColumnName as digit strings. The first of
                // them in the reordered list becomes periodColumn, which is passed on separately
                // and also stays inside columnList.
                if (columns.Contains("0") || columns.Contains("1") || columns.Contains("2")) {
                    int periodIndex = columns.FindIndex(c => c == "0" || c == "1" || c == "2");
                    periodColumn = columns[periodIndex];
                }
                columnList = string.Join(",", columns);
            }
            BusinessLogic.BusinessClass business = new BusinessLogic.BusinessClass();
            // The login check comes after column validation, so an invalid column gets "" even
            // without a login.
            if (!business.CheckUserLoginOrNot()) {
                return "-1";
            }
            // Week keys are built only when both dates are non-blank; otherwise weeks stays empty
            // and the report is not requested.
            if (_FromDate.Trim() != "" && _ToDate.Trim() != "") {
                DateTime fromDate = business.ConvertToDateTime(_FromDate.Trim());
                DateTime toDate = business.ConvertToDateTime(_ToDate.Trim());
                // Weeks are numbered with the hi-IN culture and Monday as the first day.
                // GetInstance(culture) returns this culture's DateTimeFormat, so format carries
                // both the Monday setting and hi-IN's CalendarWeekRule.
                CultureInfo culture = new CultureInfo("hi-IN");
                culture.DateTimeFormat.FirstDayOfWeek = DayOfWeek.Monday;
                // Sets the culture of the current thread for the rest of this request, not only
                // for the week calculation.
                Thread.CurrentThread.CurrentCulture = culture;
                DateTimeFormatInfo format = DateTimeFormatInfo.GetInstance(culture);
                // Same year: one key per week from the from-date's week to the to-date's week.
                // Weeks 10 to 12 of year Y give 10_Y, 11_Y and 12_Y. If the to-date's week is
                // earlier, no keys are produced.
                if (fromDate.Year == toDate.Year) {
                    int fromWeek = culture.Calendar.GetWeekOfYear(fromDate, format.CalendarWeekRule, format.FirstDayOfWeek);
                    int toWeek = culture.Calendar.GetWeekOfYear(toDate, format.CalendarWeekRule, format.FirstDayOfWeek);
                    for (int week = fromWeek; week <= toWeek; week++) {
                        weeks.Add(week + "_" + fromDate.Year);
                    }
                } else {
                    // Years differ: the first year runs from the from-date's week to 53, each
                    // middle year from 1 January's week to 53, and the last year from 1 to the
                    // to-date's week. From week 50 of year Y to week 2 of Y+1 gives 50_Y to 53_Y,
                    // then 1_(Y+1) and 2_(Y+1). If toDate's year is earlier, yearSpan is negative
                    // and the loop does not run.
                    DateTime startDate = fromDate;
                    int yearSpan = toDate.Year - startDate.Year;
                    // lastWeek stays 53 for every year except the last, whatever the real number
                    // of weeks in that year.
                    int lastWeek = 53;
                    for (int yearOffset = 0; yearOffset <= yearSpan; yearOffset++) {
                        DateTime? periodDate = null;
                        // Each offset picks the date whose week number starts that year's range;
                        // every offset matches exactly one branch, so periodDate is never null
                        // below.
                        if (yearOffset == 0) {
                            periodDate = startDate;
                        } else if (yearOffset != 0 && yearOffset != yearSpan) {
                            periodDate = new DateTime(startDate.AddYears(yearOffset).Year, 1, 1);
                        } else if (yearOffset == yearSpan) {
                            periodDate = toDate;
                        }
                        // For the last year this computes the to-date's week, which the next lines
                        // turn into the upper bound and reset the start to 1.
                        int firstWeek = culture.Calendar.GetWeekOfYear(Convert.ToDateTime(periodDate), format.CalendarWeekRule, format.FirstDayOfWeek);
                        if (yearOffset == yearSpan) {
                            lastWeek = firstWeek;
                            firstWeek = 1;
                        }
                        for (int week = firstWeek; week <= lastWeek; week++) {
                            weeks.Add(week + "_" + periodDate.Value.Year);
                        }
                    }
                }
            }
            if (weeks.Count > 0) {
                weekList = string.Join(",", weeks);
            }
            // The report is requested only with at least one column or period column and at least
            // one week key; otherwise result stays "".
            if (columnList != "" || periodColumn != "") {
                if (weekList != "") {
                    if (Seller != "" || CityName != "" || Category != "") {
                        if (Seller != "") {
                            // Each non-blank list adds an "and <column> in (...)" clause. Seller
                            // "12,34" adds " and SellerID in ('12','34') ".
                            filter = filter + " and SellerID in (" + ToSqlValueList(Seller) + ") ";
                        }
                        if (CityName != "") {
                            filter = filter + " and CityName  in (" + ToSqlValueList(CityName) + ") ";
                        }
                        if (Category != "") {
                            // The last character of Category is dropped before quoting, so "3,5,"
                            // becomes "3,5" and then "'3','5'".
                            Category = Category.Substring(0, Category.Length - 1);
                            filter = filter + " and CategoryID in (" + ToSqlValueList(Category) + ") ";
                        }
                    }
                    // columnList, weekList, periodColumn and the filter text are passed to the
                    // business layer, which runs the query.
                    DataTable report = business.GetWeeklyReport(columnList, weekList, periodColumn, filter);
                    if (report != null && report.Rows.Count > 0) {
                        result = business.GetJson(report);
                    }
                }
            }
        } catch (Exception ex) {
            // Any failure while building the request or reading the result yields "", and the
            // exception is logged.
            result = "";
            BusinessLogic.BusinessClass.AddErrorLog(MethodBase.GetCurrentMethod().Name, ex, null);
        }
        return result;
    }
    
    /// <summary>
    /// Returns the seller list as JSON. When start and end are both 0, null bounds and the
    /// untrimmed filter are passed; any other pair is passed as given with the filter trimmed.
    /// Returns "-1" when the login check fails, and "" when there are no rows or an exception was
    /// caught. Exceptions here are not logged.
    /// </summary>
    [WebMethod]
    public static string GetSellerDetails(int start, int end, string filter) {
        string result = "";
        try {
            BusinessLogic.BusinessClass business = new BusinessLogic.BusinessClass();
            if (business.CheckUserLoginOrNot()) {
                DataTable sellers = null;
                // Only the exact pair 0,0 selects the null-bounds call; a pair such as 0,10 uses
                // the bounded call.
                if (start == 0 && end == 0) {
                    sellers = business.GetSellerDetails(null, null, filter);
                } else {
                    sellers = business.GetSellerDetails(start, end, filter.Trim());
                }
                if (sellers != null && sellers.Rows.Count > 0) {
                    result += business.GetJson(sellers);
                }
            } else {
                result = "-1";
            }
        } catch (Exception) {
            return "";
        }
        return result;
    }
    
    /// <summary>
    /// Same contract as GetSellerDetails for the location list. Each returned row also gets an ID
    /// numbered from 1, in the order the rows came back.
    /// </summary>
    [WebMethod]
    public static string GetLocationDetails(int start, int end, string filter) {
        string result = "";
        try {
            BusinessLogic.BusinessClass business = new BusinessLogic.BusinessClass();
            if (business.CheckUserLoginOrNot()) {
                DataTable locations = null;
                // As for sellers, only the 0,0 pair passes null bounds and the untrimmed filter.
                if (start == 0 && end == 0) {
                    locations = business.GetLocationDetails(null, null, filter);
                } else {
                    locations = business.GetLocationDetails(start, end, filter.Trim());
                }
                if (locations != null && locations.Rows.Count > 0) {
                    // The new table starts with an auto-increment ID column, seed 1, step 1. When
                    // locations has no ID column of its own, Merge adds its columns and rows and
                    // each imported row takes the next value, so three rows get 1, 2, 3.
                    DataTable numbered = new DataTable();
                    DataColumn idColumn = new DataColumn("ID", typeof(int));
                    idColumn.AutoIncrement = true;
                    idColumn.AutoIncrementSeed = 1L;
                    idColumn.AutoIncrementStep = 1L;
                    numbered.Columns.Add(idColumn);
                    // Merge brings in the location columns after ID, so ID is the first column of
                    // the JSON rows.
                    numbered.Merge(locations);
                    result += business.GetJson(numbered);
                }
            } else {
                result = "-1";
            }
        } catch (Exception) {
            return "";
        }
        return result;
    }
    
    /// <summary>
    /// Typed view of the request's profile, cast to DefaultProfile.
    /// </summary>
    protected global::System.Web.Profile.DefaultProfile Profile {
        get {
            return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }
    
    /// <summary>
    /// Typed view of the running HttpApplication, cast to the site's global_asax class.
    /// </summary>
    protected global::ASP.global_asax ApplicationInstance {
        get {
            return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
}
