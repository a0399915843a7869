/*
 * Drives the running admin site and its web service over HTTP, and checks what pages, page methods
 * and service calls return against the database read directly through BusinessClass. Browser keeps
 * one cookie session per instance, replays WebForms postbacks by scraping the page's input fields,
 * uploads CSV files and calls page methods as JSON, while Soap posts hand-built SOAP 1.1
 * envelopes. Each instance gets an eight-character suffix u, so the codes and names it creates are
 * unlikely to clash with earlier runs. The constructor snapshots the system flags so Dispose can
 * write back any a test changed. StoreReportData seeds the categories, seller and products that
 * the report tests then query.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using System.Xml.Linq;
using BusinessLogic;
using Xunit;

// Through the served site (scripts/site-start.sh) against the database scripts/db-setup.sh loads.
public class SiteTests : IDisposable
{
    /// <summary>
    /// Every request is built from this base; the admin pages sit under Admin/Pages and the service
    /// at the root.
    /// </summary>
    private const string Root = "http://127.0.0.1:8085/";
    /// <summary>
    /// One serializer builds page-method and SOAP payloads and reads the "d" wrappers and flag
    /// lists that come back.
    /// </summary>
    private static readonly JavaScriptSerializer json = new JavaScriptSerializer();
    private readonly BusinessClass bc = new BusinessClass();
    /// <summary>
    /// Snapshot taken before the test body runs, so Flag and Dispose see the values as they were,
    /// not as the test left them.
    /// </summary>
    private readonly List<SystemFlag> flags;
    /// <summary>
    /// The first eight hex digits of a fresh GUID, e.g. "3f2a9c1b", which gives codes such as
    /// T3f2a9c1b and C3f2a9c1b.
    /// </summary>
    private readonly string u = Guid.NewGuid().ToString("N").Substring(0, 8);
    /// <summary>
    /// The invariant culture keeps the slashes and digits fixed whatever the machine's culture,
    /// matching the dd/MM/yyyy dates the pages take.
    /// </summary>
    private readonly string today = DateTime.Today.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);

    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own snapshot and suffix.
    /// </summary>
    public SiteTests() { flags = bc.GetSystemFlags(); }

    // Puts back the flags a test changed.
    public void Dispose()
    {
        // Reads the flags again and restores only those whose value differs; Single throws if a
        // snapshot flag is no longer found by its ID.
        List<SystemFlag> now = bc.GetSystemFlags();
        foreach (SystemFlag f in flags.Where(f => now.Single(n => n.ID == f.ID).Value != f.Value))
        {
            // Passes every field from the snapshot back, not only Value, so the whole row returns
            // to its earlier state.
            bc.UpdateSystemFlag(f.ID, f.SystemFlagName, f.Title, f.FlagGroupID, f.Value, f.DefaultValue, f.DisplayOrder, f.IsActive, f.IsDelete);
        }
    }

    // A browser with its own session.
    private class Browser
    {
        /// <summary>
        /// Each Browser has its own CookieContainer, so a login in one instance never carries over
        /// to another; redirects are followed by the handler's default.
        /// </summary>
        private readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
        /// <summary>
        /// The path of the last page reached, set by Read; Send leaves it unchanged.
        /// </summary>
        public string Url;

        public static Browser LoggedIn()
        {
            Browser b = new Browser();
            b.LogIn("admin", "admin");
            return b;
        }

        /// <summary>
        /// Returns only the body; Send returns the whole response so headers such as the content
        /// type can be checked.
        /// </summary>
        public string Get(string page) { return Read(http.GetAsync(Root + "Admin/Pages/" + page).Result); }

        public HttpResponseMessage Send(string page) { return http.GetAsync(Root + "Admin/Pages/" + page).Result; }

        // Posts the page's form back as __doPostBack(target) does, with the given fields changed.
        public string PostBack(string page, string html, string target, params string[] fields)
        {
            // Starts from every named input in the given HTML, including the hidden view state
            // fields, so the server accepts the post as coming from that page.
            Dictionary<string, string> form = Fields(html);
            form["__EVENTTARGET"] = target;
            // fields come in name/value pairs that overwrite scraped values, e.g.
            // ("txtUserName","a","txtPassword","b") sets two entries; an odd count throws on
            // fields[i + 1].
            for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
            return Read(http.PostAsync(Root + "Admin/Pages/" + page, new FormUrlEncodedContent(form)).Result);
        }

        public string Upload(string csv)
        {
            // A fresh GET supplies current hidden fields for the upload postback.
            string html = Get("ImportCategory.aspx");
            Dictionary<string, string> fields = Fields(html);
            // Posts as if the upload link had been clicked.
            fields["__EVENTTARGET"] = "ctl00$Main$lnkUpload";
            MultipartFormDataContent form = new MultipartFormDataContent();
            // Each form field becomes its own multipart part named by its key.
            foreach (KeyValuePair<string, string> f in fields) form.Add(new StringContent(f.Value), f.Key);
            // The header row is prepended, so callers pass only data rows; the part carries a file
            // name and the FileUpload control's name so the page reads it as the uploaded file.
            form.Add(new ByteArrayContent(Encoding.UTF8.GetBytes("CategoryCode,CategoryName,ParentCategoryCode,XTimes\r\n" + csv)), "ctl00$Main$FileUploadCategory", "categories.csv");
            return Read(http.PostAsync(Root + "Admin/Pages/ImportCategory.aspx", form).Result);
        }

        public object Call(string page, string method, object args)
        {
            // Page methods bind JSON properties to their parameters by name, so the anonymous
            // objects' property names must match the server's parameter names.
            StringContent body = new StringContent(json.Serialize(args), Encoding.UTF8, "application/json");
            // ASP.NET wraps page-method results as {"d": value}; the unwrapped value is a string,
            // number or object[] depending on what the method returned.
            return ((Dictionary<string, object>)json.DeserializeObject(Read(http.PostAsync(Root + "Admin/Pages/" + page + "/" + method, body).Result)))["d"];
        }

        public string LogIn(string user, string password)
        {
            // Fetches the login page first so its hidden fields go back with the credentials; the
            // returned HTML holds any error message and Url shows where the login led.
            return PostBack("Login.aspx", Get("Login.aspx"), "btnLogin", "txtUserName", user, "txtPassword", password);
        }

        private string Read(HttpResponseMessage response)
        {
            // After redirects RequestMessage is the last request sent, so Url is the final page's
            // path without its query string, e.g. Login.aspx after an unauthenticated GET.
            Url = response.RequestMessage.RequestUri.AbsolutePath;
            return response.Content.ReadAsStringAsync().Result;
        }

        private static Dictionary<string, string> Fields(string html)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            // Matches every input tag; only double-quoted name and value attributes are read.
            foreach (Match input in Regex.Matches(html, "<input\\b[^>]*>"))
            {
                Match name = Regex.Match(input.Value, "\\bname=\"([^\"]*)\""), value = Regex.Match(input.Value, "\\bvalue=\"([^\"]*)\"");
                // Checkbox and file inputs are left out, as a browser omits unchecked boxes and
                // Upload adds the file part itself; inputs with no name are skipped.
                if (name.Success && !Regex.IsMatch(input.Value, "type=\"(checkbox|file)\""))
                {
                    // A missing value gives an empty string because a failed match's group is
                    // empty; decoding turns entities such as &amp; back into the raw text the
                    // server expects.
                    form[name.Groups[1].Value] = WebUtility.HtmlDecode(value.Groups[1].Value);
                }
            }
            return form;
        }
    }

    // Calls a web method of the .asmx as a SOAP client does and returns the text of its result.
    private static string Soap(string method, params string[] args)
    {
        // args come in element/value pairs, e.g. ("ProductCode","K1") gives
        // <ProductCode>K1</ProductCode>; encoding keeps JSON payloads with quotes or angle
        // brackets as text inside the XML.
        string body = "";
        for (int i = 0; i < args.Length; i += 2) body += "<" + args[i] + ">" + WebUtility.HtmlEncode(args[i + 1]) + "</" + args[i] + ">";
        HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, Root + "MercadoLibre.asmx");
        // The service routes a SOAP 1.1 call by this header, which must be the namespace followed
        // by the method name.
        request.Headers.Add("SOAPAction", "\"http://tempuri.org/" + method + "\"");
        request.Content = new StringContent("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><" + method
            + " xmlns=\"http://tempuri.org/\">" + body + "</" + method + "></soap:Body></soap:Envelope>", Encoding.UTF8, "text/xml");
        // A new client with no cookies, so service calls run outside any admin session.
        string answer = new HttpClient().SendAsync(request).Result.Content.ReadAsStringAsync().Result;
        // The answer's element is named after the method plus "Result" in the same namespace;
        // Single throws if it is absent, and booleans come back as "true" or "false".
        return XDocument.Parse(answer).Descendants(XName.Get(method + "Result", "http://tempuri.org/")).Single().Value;
    }

    /// <summary>
    /// Reads the snapshot, so it returns the value from before the test changed anything.
    /// </summary>
    private string Flag(string name) { return flags.Single(f => f.SystemFlagName == name).Value; }

    // Categories T{u} > C{u}, seller S{u} in city Z{u} with products A{u} (4 sold) and B{u} (3 sold) in C{u}.
    private string[] StoreReportData(Browser site)
    {
        // Two CSV rows: a top category with no parent and a child whose parent code is the top
        // one, both with an empty XTimes.
        site.Upload("T" + u + ",Top " + u + ",,\r\nC" + u + ",Child " + u + ",T" + u + ",");
        // A random positive seller ID makes it unlikely that a row already exists for it.
        string seller = new Random().Next(1, int.MaxValue).ToString();
        Assert.Equal("true", Soap("AddSellertDetails", "XmlData", json.Serialize(new Seller { id = int.Parse(seller), SellerName = "S" + u, NickName = "S" + u })));
        // Both products are in city Z{u}, category C{u} and the new seller; A has 4 sold and B has
        // 3, which gives the report tests a known order.
        Soap("AddProductDetails", "XmlData", json.Serialize(new[] { "A", "B" }.Select(p => new PGI { PC = p + u, PN = "Product " + p + u, P = "5", SQ = p == "A" ? "4" : "3",
            PL = "http://p/" + p + u, CN = "Z" + u, SID = seller, CID = "C" + u })));
        // Scrapes the id of the checkbox labelled with the child category from the report page's
        // tree; the result is {seller ID, category ID}, read by Report as data[0] and data[1].
        return new[] { seller, Regex.Match(site.Get("Report.aspx"), "id='(\\d+)' type='checkbox' class='chkcategory' />Child " + u).Groups[1].Value };
    }

    private Dictionary<string, object> Report(string[] data, string column, string start, string sort, string sid)
    {
        // The city is wrapped in single quotes and the category ends with a comma, as lists the
        // report filter takes; EndIndex "1" asks for a single row, StartIndex picks it and sid
        // names the session data stored for later download.
        return new Dictionary<string, object> { { "Column1", column }, { "Column2", "" }, { "Column3", "" }, { "Column4", "" },
            { "_FromDate", DateTime.Today.AddDays(-7).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) }, { "_ToDate", today },
            { "Seller", data[0] }, { "CityName", "'Z" + u + "'" }, { "Category", data[1] + "," }, { "StartIndex", start }, { "EndIndex", "1" },
            { "SortColumn", sort }, { "SortDirection", "desc" }, { "SID", sid } };
    }

    [Fact]
    public void LoginTurnsAWrongPasswordAwayAndReturnsToTheAskedPage()
    {
        Browser site = new Browser();
        // An unauthenticated request is redirected to the login page.
        site.Get("Logs.aspx");
        Assert.Equal("/Admin/Pages/Login.aspx", site.Url);
        Assert.Contains("Wrong user name or password.", site.LogIn("admin", "wrong"));
        // After a correct login the site returns to the page first asked for.
        site.LogIn("admin", "admin");
        Assert.Equal("/Admin/Pages/Logs.aspx", site.Url);
    }

    [Fact]
    public void SettingsShowAndChangeTheUserNamePasswordAndLogFolder()
    {
        Browser site = Browser.LoggedIn();
        Assert.Contains("value=\"" + Flag("SysLogFilePath") + "\"", site.Get("Settings.aspx"));
        // A folder that does not exist is refused with "2" while an existing one is saved with
        // "1"; Dispose later restores the flag.
        Assert.Equal("2", site.Call("Settings.aspx", "UpdateLogFilePath", new { LogFilePath = "/missing/" + u }));
        Assert.Equal("1", site.Call("Settings.aspx", "UpdateLogFilePath", new { LogFilePath = Path.GetTempPath() }));
        Assert.Contains("value=\"" + Path.GetTempPath() + "\"", site.Get("Settings.aspx"));

        // Changing the login name and password affects every later LoggedIn call, so the finally
        // block puts them back even if an assertion fails.
        Assert.Equal("1", site.Call("Settings.aspx", "UpdateUserName", new { UserName = "user" + u }));
        try
        {
            Assert.Equal("1", site.Call("Settings.aspx", "UpdateUserPassword", new { Password = "pw" + u }));
            Assert.Contains("value=\"user" + u + "\"", site.Get("Settings.aspx"));
            // The saved password must not be echoed back into the settings page.
            Assert.DoesNotContain("pw" + u, site.Get("Settings.aspx"));
            Browser other = new Browser();
            other.LogIn("user" + u, "pw" + u);
            // A new session that logs in without first asking for a page lands on
            // ThreadSetting.aspx.
            Assert.Equal("/Admin/Pages/ThreadSetting.aspx", other.Url);
        }
        finally
        {
            bc.UpdateUserPassword("admin", "user" + u);
            bc.UpdateUserName("admin", "user" + u);
        }
    }

    [Fact]
    public void ThreadSettingStartsStopsAndPausesTheRoutines()
    {
        Browser site = Browser.LoggedIn();
        object[] all = (object[])site.Call("ThreadSetting.aspx", "ChangeThreadOperationByThreadType", new { TypeOfThread = "All", CurrentThreadOperation = "start" });
        // The first element of the answer pairs two statuses, both "Starting" after starting all
        // routines.
        Assert.Equal(new object[] { "Starting", "Starting" }, (object[])all[0]);
        site.Call("ThreadSetting.aspx", "ChangeThreadOperationByThreadType", new { TypeOfThread = "Item", CurrentThreadOperation = "pause" });
        site.Call("ThreadSetting.aspx", "ChangeThreadOperationByThreadType", new { TypeOfThread = "Seller", CurrentThreadOperation = "stop" });

        object[] status = (object[])site.Call("ThreadSetting.aspx", "GetThreadStatusByThreadType", new { });
        // Each status row's second element; the pause and stop above show Item is second and
        // Seller third of the four rows.
        Assert.Equal(new[] { "Starting", "Pausing", "Stopping", "Starting" }, status.Select(s => (string)((object[])s)[1]));
        string page = site.Get("ThreadSetting.aspx");
        Assert.Contains("<span id=\"lblItemThreadCurrentStatus\" class=\" Pausing\">Pausing</span>", page);
        // A routine that is running shows its start link as selected and disabled.
        Assert.Contains("<a id=\"CategoryStart\" class=\" Selected disabled\"", page);
    }

    [Fact]
    public void ThreadSettingSetsTheThreadCountsAndThrottles()
    {
        Browser site = Browser.LoggedIn();
        string threads = (string)site.Call("ThreadSetting.aspx", "CreateNumberOfThreadsByThreadType", new { TypeOfThread = "Seller", NumberOfThreads = "3", ThrotleTime = "7" });
        // Three seller slots named ST1 to ST3, each taking the throttle time 7.
        Assert.Equal(new[] { "ST1:7", "ST2:7", "ST3:7" }, json.Deserialize<List<ThreadJSON>>(threads).Select(t => t.ThreadName + ":" + t.NumberOfTime));
        // The lower-case type is accepted and only slot ST2 changes, giving 7, 9, 7.
        Assert.Equal("1", site.Call("ThreadSetting.aspx", "ChangeThrottleValue", new { TypeOfThread = "seller", ID = "ST2", Value = "9" }));
        // Row 2 of the status answer is the seller routine; its third element holds the slots as a
        // JSON string.
        object[] seller = (object[])((object[])site.Call("ThreadSetting.aspx", "GetThreadStatusByThreadType", new { }))[2];
        Assert.Equal(new[] { "7", "9", "7" }, json.Deserialize<List<ThreadJSON>>((string)seller[2]).Select(t => t.NumberOfTime));
        SystemFlag slots = bc.GetSystemFlags().Single(f => f.SystemFlagName == "SysNumberOfSellerThreadJson");
        List<ThreadJSON> crawled = json.Deserialize<List<ThreadJSON>>(slots.Value);
        // The current URL is written straight into the flag so the page can be checked to
        // HTML-encode it, as &amp; below.
        crawled[0].CurrentUrl = "http://s/items?ids=1&offset=50";
        bc.UpdateSystemFlag(slots.ID, slots.SystemFlagName, slots.Title, slots.FlagGroupID, json.Serialize(crawled), slots.DefaultValue, slots.DisplayOrder, slots.IsActive, slots.IsDelete);

        Assert.Equal("1", site.Call("ThreadSetting.aspx", "UpdateThrottingTime", new { ThrottingTime = "5" }));
        string page = site.Get("ThreadSetting.aspx");
        Assert.Contains("<span id=\"CurrentThrottingTimeStatusDiv\">5 (seconds)</span>", page);
        Assert.Contains("value=\"3\" name=\"ctl00$Main$txtSellerNumberOfThread\"", page);
        Assert.Contains("<div id='ST3'>", page);
        Assert.Contains("<span class='CurrentURL'>http://s/items?ids=1&amp;offset=50</span>", page);
    }

    [Fact]
    public void ThreadSettingSavesAndDisablesTheSchedule()
    {
        Browser site = Browser.LoggedIn();
        Assert.Equal("1", site.Call("ThreadSetting.aspx", "UpdateSchedule", new { ScheduleDuration = "Weekly", ScheduleWeekDay = "Friday", ScheduleMonthDay = "", ScheduleTime = "03:15", ScheduleActive = true }));
        string page = site.Get("ThreadSetting.aspx");
        // The spacing inside the status text is what the page emits for a weekly schedule with no
        // month day.
        Assert.Contains("class=\"  Enable\">Enabled</span> <span id=\"ScheduleStatusDiv\">Weekly   Friday  at  03:15</span>", page);
        Assert.Contains("<option selected=\"selected\" value=\"Friday\">", page);
        // Switching to monthly with day 31 replaces the weekday with the month day in the status
        // text.
        Assert.Equal("1", site.Call("ThreadSetting.aspx", "UpdateSchedule", new { ScheduleDuration = "Monthly", ScheduleWeekDay = "", ScheduleMonthDay = "31", ScheduleTime = "03:15", ScheduleActive = true }));
        page = site.Get("ThreadSetting.aspx");
        Assert.Contains("<span id=\"ScheduleStatusDiv\">Monthly 31    at  03:15</span>", page);
        Assert.Contains("<option selected=\"selected\" value=\"31\">", page);

        Assert.Equal("1", site.Call("ThreadSetting.aspx", "UpdateSchedule", new { ScheduleDuration = "Weekly", ScheduleWeekDay = "Friday", ScheduleMonthDay = "", ScheduleTime = "03:15", ScheduleActive = false }));
        Assert.Contains("class=\" Disable\">Disabled</span>", site.Get("ThreadSetting.aspx"));
        // Disabling the schedule clears the last-completed-sync flag.
        Assert.Equal("", bc.GetSystemFlags().Single(f => f.SystemFlagName == "SysScheduleLastSyncCompletedDatetime").Value);
    }

    [Fact]
    public void ReportShowsTheTreeThePickersAndTheWeeklyReportPagedAndSorted()
    {
        Browser site = Browser.LoggedIn();
        string[] data = StoreReportData(site);
        Assert.Equal("[{\"ID\":" + data[0] + ",\"SellerName\":\"S" + u + "\"}]", site.Call("Report.aspx", "GetSellerDetails", new { start = 0, end = 0, filter = "S" + u }));
        Assert.Equal("[{\"ID\":1,\"CityName\":\"Z" + u + "\"}]", site.Call("Report.aspx", "GetLocationDetails", new { start = 0, end = 10, filter = "Z" + u }));

        // Sorted by ProductCode descending the order is B{u}, A{u}, so StartIndex 1 with one row
        // returns A{u}.
        string report = (string)site.Call("Report.aspx", "GetReportData", Report(data, "ProductCode", "1", "ProductCode", "s" + u));
        Assert.StartsWith("2~!@#", report);
        // Substring(5) drops the five-character prefix checked above, leaving the JSON array of
        // rows.
        Dictionary<string, object> row = ((object[])json.DeserializeObject(report.Substring(5))).Cast<Dictionary<string, object>>().Single();
        Assert.Equal("A" + u, row["ProductCode"]);
        // The column for the current week, named by DatabaseTests.Week, holds A's 4 sales.
        Assert.Equal(4, Convert.ToInt32(row[DatabaseTests.Week(DateTime.Today)]));
        // Sorted by this week's column descending, A (4 sold) comes before B (3), so StartIndex 0
        // returns A.
        Assert.StartsWith("2~!@#[{\"ProductCode\":\"A" + u, (string)site.Call("Report.aspx", "GetReportData", Report(data, "ProductCode", "0", DatabaseTests.Week(DateTime.Today), "s" + u)));
        // A browser that never logged in gets "-1" instead of report data.
        Assert.Equal("-1", new Browser().Call("Report.aspx", "GetWeeklyReport", Report(data, "ProductCode", "0", "", "s" + u)));
    }

    [Fact]
    public void DownloadReportSendsTheShownReportAsXlsUntilItsSessionDataIsDeleted()
    {
        Browser site = Browser.LoggedIn();
        string[] data = StoreReportData(site);
        // Storing the report under SID d{u} is what lets DownloadReport.aspx find it by that query
        // value.
        site.Call("Report.aspx", "GetReportData", Report(data, "ProductName", "0", "", "d" + u));
        HttpResponseMessage xls = site.Send("DownloadReport.aspx?SID=d" + u);
        Assert.Equal("application/vnd.ms-excel", xls.Content.Headers.ContentType.MediaType);
        Assert.EndsWith(".xls", xls.Content.Headers.ContentDisposition.FileName);
        // The body is tab-separated lines with the column header first.
        string[] lines = xls.Content.ReadAsStringAsync().Result.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        Assert.StartsWith("ProductName\t", lines[0]);
        Assert.Equal(new[] { "Product A" + u, "Product B" + u }, lines.Skip(1).Select(l => l.Split('\t')[0]));

        // Once the session data is deleted the same download link shows a message instead of a
        // file.
        Assert.Equal("1", site.Call("Report.aspx", "DeleteSessionData", new { SID = "d" + u }));
        Assert.Contains("No report to download.", site.Get("DownloadReport.aspx?SID=d" + u));
    }

    [Fact]
    public void ImportCategoryImportsListsAndLogsTheRejectedRows()
    {
        Browser site = Browser.LoggedIn();
        // Two rows: I{u} with no parent and XTimes 2 is imported, O{u} names a parent N{u} that
        // does not exist and is rejected.
        string page = site.Upload("I" + u + ",Imported " + u + ",,2\r\nO" + u + ",Orphan " + u + ",N" + u + ",");
        Assert.Contains("CSV file imported successfully. But some category records are not imported.", page);
        Assert.Contains(">Total 1 records are not imported.</a>", page);
        // Substring(2) drops the leading "~/" so the path, double slash included, resolves against
        // Root.
        string file = Regex.Match(page, "FileName=\"(~/ImportExport//CategoryImportLogFile_[^\"]+)\"").Groups[1].Value;
        HttpClient plain = new HttpClient();
        Assert.Contains("CategoryCode=O" + u + ", CategoryName=Orphan " + u + ", ParentCategoryCode=N" + u + ", XTimes=, Reason=Parent category not found",
            plain.GetStringAsync(Root + file.Substring(2)).Result);

        // The pager's Last link target is read from its HTML-encoded __doPostBack call; with no
        // pager the imported row is already on the first page.
        string last = Regex.Match(page, "__doPostBack\\(&#39;([^&]+)&#39;,&#39;&#39;\\)\">Last<").Groups[1].Value;
        Assert.Contains("<td>I" + u + "</td><td>Imported " + u + "</td>", last == "" ? page : site.PostBack("ImportCategory.aspx", page, last));

        Assert.Equal("1", site.Call("ImportCategory.aspx", "DeleteErrorLogFile", new { FilePath = file }));
        // After deleting, the log file is no longer served.
        Assert.Equal(HttpStatusCode.NotFound, plain.GetAsync(Root + file.Substring(2)).Result.StatusCode);
    }

    [Fact]
    public void LogsListTheCrawlerLogFilesByTypeAndShowAndDownloadOne()
    {
        // The site's log folder is written directly, so the site and these tests must share a file
        // system.
        string folder = Path.Combine(Flag("SysLogFilePath"), "Logs");
        Directory.CreateDirectory(folder);
        string category = "Category-" + u + ".txt", item = "Item-" + u + ".txt";
        File.WriteAllText(Path.Combine(folder, category), "category run " + u);
        File.WriteAllText(Path.Combine(folder, item), "item run " + u);
        try
        {
            Browser site = Browser.LoggedIn();
            string page = site.Get("Logs.aspx");
            Assert.Contains("<a href='ShowLogFileContent.aspx?FN=" + category + "'>Show</a>", page);
            Assert.Contains("<a href='DownloadLogFIle.aspx?FN=" + item + "'>Download</a>", page);
            // The hidden field HdfSelected filters the list to one log type.
            page = site.PostBack("Logs.aspx", page, "ctl00$Main$btnFilters", "ctl00$Main$HdfSelected", "Item");
            Assert.Contains(item, page);
            Assert.DoesNotContain(category, page);
            // A date range in the past leaves out the files just written.
            page = site.PostBack("Logs.aspx", page, "ctl00$Main$btnFilters", "ctl00$Main$txtFromDate", "01/01/2020", "ctl00$Main$txtToDate", "02/01/2020");
            Assert.DoesNotContain(item, page);
            Assert.Contains("No log files for these dates and types.", page);

            Assert.Equal("category run " + u, site.Get("ShowLogFileContent.aspx?FN=" + category));
            HttpResponseMessage download = site.Send("DownloadLogFIle.aspx?FN=" + item);
            Assert.Equal(item, download.Content.Headers.ContentDisposition.FileName);
            Assert.Equal("item run " + u, download.Content.ReadAsStringAsync().Result);
        }
        finally
        {
            File.Delete(Path.Combine(folder, category));
            File.Delete(Path.Combine(folder, item));
        }
    }

    [Fact]
    public void ShowDataExtractionLogsShowsTheThreeErrorLogs()
    {
        string folder = Path.Combine(Flag("SysLogFilePath"), "ErrorLog");
        Directory.CreateDirectory(folder);
        // Keys are the three error-log paths; values start null and then hold any existing
        // content, so the finally block can restore a file or delete one this test created.
        Dictionary<string, string> kept = new[] { "Category", "Item", "Seller" }.ToDictionary(t => Path.Combine(folder, t + "DataExtractionErrorLog.txt"), t => (string)null);
        foreach (string file in kept.Keys.ToList())
        {
            kept[file] = File.Exists(file) ? File.ReadAllText(file) : null;
            // Appends a line such as "Item <error> {u}" to each log.
            File.AppendAllText(file, Path.GetFileName(file).Replace("DataExtractionErrorLog.txt", "") + " <error> " + u + Environment.NewLine);
        }
        try
        {
            Browser site = Browser.LoggedIn();
            Assert.Equal("1", site.Call("ThreadSetting.aspx", "CheckDataExtractionContainsErrorOrNot", new { }));
            string page = site.Get("ShowDataExtractionLogs.aspx");
            foreach (string type in new[] { "Category", "Item", "Seller" })
            {
                // The type's line must appear, HTML-encoded, inside its own div before that div
                // closes.
                Assert.Matches("<div id=\"Div" + type + "\">(?:(?!</div>).)*" + type + " &lt;error&gt; " + u, page);
            }
        }
        finally
        {
            foreach (KeyValuePair<string, string> file in kept)
            {
                if (file.Value == null) File.Delete(file.Key); else File.WriteAllText(file.Key, file.Value);
            }
        }
    }

    [Fact]
    public void AsmxHandsTheCategoriesToTheCrawler()
    {
        // An XTimes of 3 is given for this category.
        Browser.LoggedIn().Upload("G" + u + ",Crawled " + u + ",,3");
        Assert.Contains("\"CategoryCode\":\"G" + u + "\",\"CategoryName\":\"Crawled " + u + "\"", Soap("GetCategories"));
    }

    [Fact]
    public void AsmxReadsAndWritesTheSystemFlags()
    {
        // Read through the service, then written back with every field passed so only the value
        // changes; Dispose restores it because the snapshot holds the old value.
        SystemFlag time = json.Deserialize<List<SystemFlag>>(Soap("GetSystemFlags")).Single(f => f.SystemFlagName == "SysScheduleRoutineStartTime");
        Assert.Equal("true", Soap("UpdateSystemFlag", "_ID", time.ID.ToString(), "_SystemFlagName", time.SystemFlagName, "_Title", time.Title, "_FlagGroupID", time.FlagGroupID.ToString(),
            "_Value", "04:45", "_DefaultValue", time.DefaultValue, "_DisplayOrder", time.DisplayOrder.ToString(), "_IsActive", "true", "_IsDelete", "false"));
        Assert.Contains("value=\"04:45\" name=\"ctl00$Main$txtScheduleTime\"", Browser.LoggedIn().Get("ThreadSetting.aspx"));
    }

    [Fact]
    public void AsmxStoresTheCrawlResults()
    {
        // A product whose category code does not exist comes back with this rejection reason.
        Assert.Contains("\"Reason\":\"Category not found\"", Soap("AddProductDetails", "XmlData", json.Serialize(new[] { new PGI { PC = "X" + u, CID = "none" + u } })));
        Assert.Equal("true", Soap("AddItemDetails", "XmlData", json.Serialize(new[] { new Product { ProductCode = "Y" + u, ParentProductID = "-1", SoldQuantity = 2 } })));
        Assert.Equal("true", Soap("AddSellertDetails", "XmlData", json.Serialize(new Seller { id = new Random().Next(1, int.MaxValue), SellerName = "Crawled " + u })));
        // Filtering by the suffix alone finds the seller added above.
        Assert.Contains("\"SellerName\":\"Crawled " + u + "\"", (string)Browser.LoggedIn().Call("Report.aspx", "GetSellerDetails", new { start = 0, end = 0, filter = u }));
    }

    [Fact]
    public void AsmxAnswersTheCrawlerChecks()
    {
        Browser.LoggedIn().Upload("K" + u + ",Checked " + u + ",,");
        // The same product code is reported missing before the add and present after it.
        Assert.Equal("false", Soap("CheckProductExistsByProductCode", "ProductCode", "K" + u));
        Soap("AddProductDetails", "XmlData", json.Serialize(new[] { new PGI { PC = "K" + u, SQ = "1", SID = new Random().Next(1, int.MaxValue).ToString(), CID = "K" + u } }));
        Assert.Equal("true", Soap("CheckProductExistsByProductCode", "ProductCode", "K" + u));
        // After the adds above both checks answer "true".
        Assert.Equal("true", Soap("CheckNewItemFound"));
        Assert.Equal("true", Soap("CheckNewSellerFound"));
    }
}
