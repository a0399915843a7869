/*
 * Runs the crawler end to end. StandIn is shared by the class's tests through IClassFixture and
 * makes sure an HTTP server answers on port 8090; it launches the stub executable under Mono only
 * when nothing answers, and it kills only a process it launched itself. Each CrawlerTests instance
 * first deletes the product codes and sellers the tests own, imports two categories and sets the
 * crawl flags. A test then queues products through the site's web service class, runs the console
 * crawler or the service, and checks the written rows with plain SQL and the log files under the
 * log folder flag. Flags that a test changes are set back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web.Script.Serialization;
using BusinessLogic;
using MySql.Data.MySqlClient;
using Xunit;

// The API stand-in (stubs/) on 127.0.0.1:8090, started here when none answers there.
public class StandIn : IDisposable
{
    /// <summary>
    /// Four directories above the test output directory; stubs/ and MercadoLibre/bin are found
    /// relative to it.
    /// </summary>
    public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));
    /// <summary>
    /// Stays null when a server already answered, so Dispose leaves that server running.
    /// </summary>
    private readonly Process process;

    public StandIn()
    {
        if (!Answers("http://127.0.0.1:8090/"))
        {
            process = Process.Start(new ProcessStartInfo("mono", "stubs/bin/MercadoLibreApiStub.exe stubs/data.json") { WorkingDirectory = Root, UseShellExecute = false });
            // Polls every half second for up to 10 seconds; if the server never answers, the
            // constructor still returns and the tests fail later on their own calls.
            Until(() => Answers("http://127.0.0.1:8090/"), 10);
        }
    }

    public void Dispose()
    {
        if (process != null) { process.Kill(); process.Dispose(); }
    }

    /// <summary>
    /// Any HTTP reply counts, even an error status, because a WebException that carries a Response
    /// still means something is listening; a refused connection has no Response and gives false.
    /// </summary>
    public static bool Answers(string url)
    {
        try { WebRequest.Create(url).GetResponse().Close(); return true; }
        catch (WebException e) { return e.Response != null; }
    }

    /// <summary>
    /// Checks done before each sleep and returns silently when time runs out, so callers assert the
    /// condition again afterwards.
    /// </summary>
    public static void Until(Func<bool> done, int seconds)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!done() && DateTime.Now < end) Thread.Sleep(500);
    }
}

// The crawler as the service runs it: ConsoleApplication1.exe and MercadoLibreService.exe from
// MercadoLibre/bin with their configs, against the stand-in, the site's MercadoLibre.asmx
// (127.0.0.1:8085) and the database. The routines are started and stopped as the ThreadSetting
// page does. The codes and sellers of stubs/data.json belong to these tests.
public class CrawlerTests : IClassFixture<StandIn>
{
    private static readonly string Bin = Path.Combine(StandIn.Root, "MercadoLibre", "bin");
    /// <summary>
    /// The product codes these tests own; the constructor deletes them, so every test starts
    /// without them.
    /// </summary>
    private static readonly string[] Codes = { "MLM1001", "MLM1002", "MLM1003", "MLM1004", "MLM1005", "MLM2001", "MLM2002" };
    private readonly BusinessClass bc = new BusinessClass();
    private readonly MercadoLibre asmx = new MercadoLibre();
    private readonly JavaScriptSerializer json = new JavaScriptSerializer();

    public CrawlerTests()
    {
        // A new instance is made for each test, so this cleanup runs before every test.
        // ProductSale rows go first because they point at Product rows through ProductID. The
        // codes travel as one comma-joined parameter that FIND_IN_SET splits.
        Sql("DELETE ps FROM ProductSale ps JOIN Product p ON p.ID = ps.ProductID WHERE FIND_IN_SET(p.ProductCode, @p0)", string.Join(",", Codes));
        Sql("DELETE FROM Product WHERE FIND_IN_SET(ProductCode, @p0)", string.Join(",", Codes));
        Sql("DELETE FROM Seller WHERE FIND_IN_SET(ID, @p0)", "501,502,503,599");
        // Both categories get XTimes 5, and their codes are the ones the stub data lists products
        // under.
        bc.ImportCategoryData("<VendorParts><Part><CategoryCode>MLM1055</CategoryCode><CategoryName>Celulares</CategoryName><ParentCategoryCode/><XTimes>5</XTimes></Part>"
            + "<Part><CategoryCode>MLM1648</CategoryCode><CategoryName>Computación</CategoryName><ParentCategoryCode/><XTimes>5</XTimes></Part></VendorParts>");
        Flag("SysCategoryProductLimit", "2");
        Admin_Pages_ThreadSetting.CreateNumberOfThreadsByThreadType("category", "2", "0");
        Admin_Pages_ThreadSetting.CreateNumberOfThreadsByThreadType("item", "2", "0");
        Admin_Pages_ThreadSetting.CreateNumberOfThreadsByThreadType("seller", "2", "0");
    }

    private static List<object[]> Sql(string sql, params object[] values)
    {
        using (var connection = new MySqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["DefaultConnection"].ConnectionString))
        using (var command = new MySqlCommand(sql, connection))
        {
            connection.Open();
            for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
            var rows = new List<object[]>();
            using (MySqlDataReader reader = command.ExecuteReader())
                while (reader.Read()) { var row = new object[reader.FieldCount]; reader.GetValues(row); rows.Add(row); }
            return rows;
        }
    }

    private SystemFlag FlagRow(string name)
    {
        // Exact, case-sensitive name match; Single throws if the flag is absent or appears twice.
        return bc.GetSystemFlags().Single(f => f.SystemFlagName == name);
    }

    private void Flag(string name, string value)
    {
        SystemFlag f = FlagRow(name);
        // Writes through the web service class, copying every field but Value, and fails the test
        // if the update returns false.
        Assert.True(asmx.UpdateSystemFlag(f.ID, f.SystemFlagName, f.Title, f.FlagGroupID, value, f.DefaultValue, f.DisplayOrder, f.IsActive, f.IsDelete));
    }

    // As the service's worker starts it (S BWCategory_DoWork): stdin redirected and left open.
    private void RunConsole(string mode)
    {
        // Marks the routine as manually started before the process starts, as the page would.
        Admin_Pages_ThreadSetting.ChangeThreadOperationByThreadType(mode, "start");
        var info = new ProcessStartInfo("mono", "ConsoleApplication1.exe " + mode) { WorkingDirectory = Bin, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
        // Makes Mono resolve file paths case-insensitively and accept backslashes, so the
        // crawler's path strings work on this system.
        info.EnvironmentVariables["MONO_IOMAP"] = "all";
        using (Process console = Process.Start(info))
        {
            // Two-minute limit; a run that hangs is killed so the test can end.
            bool exited = console.WaitForExit(120000);
            if (!exited) console.Kill();
            // Both flags are reset before the asserts so that a failed or killed run still leaves
            // the routine idle for the next test.
            Flag("SysManually" + mode + "ThreadOperation", "");
            Flag("Sys" + mode + "ScheduleRoutineCurrentStatus", "Stopped");
            Assert.True(exited, mode + " run did not end");
            Assert.Equal(0, console.ExitCode);
        }
    }

    /// <summary>
    /// Read from the database on each use, so it follows any change to the flag.
    /// </summary>
    private string LogFolder { get { return FlagRow("SysLogFilePath").Value; } }

    private bool Logged(string name, DateTime since)
    {
        string folder = Path.Combine(LogFolder, "Logs");
        // Only files in the Logs subfolder that were written after since count; a missing folder
        // gives false.
        return Directory.Exists(folder) && Directory.GetFiles(folder, name).Any(f => File.GetLastWriteTime(f) > since);
    }

    [Fact]
    public void CategoryRunStoresEverySoldResultOfEveryPageAndLogsAFailedSearch()
    {
        // The random suffix makes the category code new on every run; its search is expected to
        // fail and be logged.
        bc.ImportCategoryData("<VendorParts><Part><CategoryCode>MLM9" + Guid.NewGuid().ToString("N").Substring(0, 6) + "</CategoryCode><CategoryName>Unknown</CategoryName><ParentCategoryCode/><XTimes/></Part></VendorParts>");
        // One second back, so a log file stamped in the same second as the start still counts.
        DateTime start = DateTime.Now.AddSeconds(-1);
        RunConsole("Category");

        List<object[]> rows = Sql("SELECT p.ProductCode, c.CategoryCode, p.SellerID, p.StateName, ps.SoldQuantity FROM Product p JOIN Category c ON c.ID = p.CategoryID "
            + "JOIN ProductSale ps ON ps.ProductID = p.ID WHERE FIND_IN_SET(p.ProductCode, @p0) ORDER BY p.ProductCode", string.Join(",", Codes));
        // MLM1004 is expected to be absent from the stored rows.
        Assert.Equal(new[] { "MLM1001", "MLM1002", "MLM1003", "MLM1005", "MLM2001", "MLM2002" }, rows.Select(r => r[0]).ToArray());
        // The third row by code: category MLM1055, seller 502, state Jalisco and sold quantity 3.
        Assert.Equal(new object[] { "MLM1003", "MLM1055", 502L, "Jalisco", 3 }, rows[2]);
        Assert.True(Logged("Category-*.txt", start));
        Assert.Contains("GetProductDetailsByCategoryCode > Category = MLM9", File.ReadAllText(Path.Combine(LogFolder, "ErrorLog", "CategoryDataExtractionErrorLog.txt")));
    }

    [Fact]
    public void ItemRunStoresTheDetailsOfEachWaitingProduct()
    {
        // Takes every code already waiting off the queue, so the item run sees only the three
        // added next.
        asmx.GetProductCodes("0", "1000000");
        asmx.AddProductDetails(json.Serialize(new[] { "MLM1055:MLM1001:501", "MLM1055:MLM1002:501", "MLM1648:MLM2001:502" }.Select(s => s.Split(':'))
            .Select(s => new PGI { CID = s[0], PC = s[1], SID = s[2], PN = "From the search", P = "1", SQ = "1", BM = "", PL = "", SN = "", CN = "" })));
        RunConsole("Item");

        List<object[]> rows = Sql("SELECT ProductCode, ParentProductCode, ProductName, Price, Status, WaitsForCrawl FROM Product WHERE FIND_IN_SET(ProductCode, @p0) ORDER BY ProductCode", string.Join(",", Codes));
        Assert.Equal(3, rows.Count);
        // MLM1002 is stored as a child of MLM1001, with the fetched name in place of the
        // placeholder and WaitsForCrawl cleared.
        Assert.Equal(new object[] { "MLM1002", "MLM1001", "Teléfono A1 128 GB", 4299.00m, "active", false }, rows[1]);
        Assert.Equal("Laptop 14 pulgadas", rows[2][2]);
    }

    [Fact]
    public void SellerRunStoresEachWaitingSellerAndLogsAnUnknownOne()
    {
        // Takes every seller already waiting off the queue, so only sellers 501 and 599 wait for
        // this run.
        asmx.GetSellerCodes("0", "1000000");
        asmx.AddProductDetails(json.Serialize(new[] { "MLM1001:501", "MLM1005:599" }.Select(s => s.Split(':'))
            .Select(s => new PGI { CID = "MLM1055", PC = s[0], SID = s[1], PN = "", P = "1", SQ = "1", BM = "", PL = "", SN = "", CN = "" })));
        RunConsole("Seller");

        Assert.Equal(new object[] { "TIENDA_UNO", "TIENDA_UNO", "Av. Universidad 100", "04000", "active", false },
            Sql("SELECT SellerName, NickName, AddressLine, ZipCode, Status, WaitsForCrawl FROM Seller WHERE ID = 501").Single());
        // Seller 599 is expected to be unknown to the API and so to end up in the extraction error
        // log.
        Assert.Contains("Seller = 599", File.ReadAllText(Path.Combine(LogFolder, "ErrorLog", "SellerDataExtractionErrorLog.txt")));
    }

    // Two codes a page: the queue runs dry while more codes still wait.
    [Fact]
    public void ItemAndSellerRunsFetchTheNextPageWhenTheQueueRunsDry()
    {
        asmx.GetProductCodes("0", "1000000");
        asmx.GetSellerCodes("0", "1000000");
        asmx.AddProductDetails(json.Serialize(new[] { "MLM1055:MLM1001:501", "MLM1055:MLM1003:502", "MLM1055:MLM1005:599", "MLM1648:MLM2002:503" }.Select(s => s.Split(':'))
            .Select(s => new PGI { CID = s[0], PC = s[1], SID = s[2], PN = "From the search", P = "1", SQ = "1", BM = "", PL = "", SN = "", CN = "" })));
        // With a page size of 2, the four products and four sellers take more than one page each.
        Flag("SysGetItemLimitFromOurDatabese", "2");
        Flag("SysGetSellerLimitFromOurDatabese", "2");
        try
        {
            RunConsole("Item");
            RunConsole("Seller");
        }
        finally
        {
            // Restored even when a run fails, so later tests fetch with the larger page again.
            Flag("SysGetItemLimitFromOurDatabese", "1000");
            Flag("SysGetSellerLimitFromOurDatabese", "1000");
        }
        Assert.Equal(new object[] { "Teléfono A1 64 GB", "Teléfono B2", "Teléfono C3", "Teclado inalámbrico" }, Sql("SELECT ProductName FROM Product WHERE FIND_IN_SET(ProductCode, @p0) ORDER BY ProductCode", string.Join(",", Codes)).Select(r => r[0]).ToArray());
        // Seller 599 is expected to fail, so only the three known sellers are stored, ordered by
        // ID.
        Assert.Equal(new object[] { "TIENDA_UNO", "ELECTRO_DOS", "ACCESORIOS_TRES" }, Sql("SELECT NickName FROM Seller WHERE FIND_IN_SET(ID, '501,502,503') ORDER BY ID").Select(r => r[0]).ToArray());
    }

    [Fact]
    public void ImportCategoryAsksTheConfiguredApiForThePermalink()
    {
        Assert.Equal("https://computacion.mercadolibre.com.mx/", Admin_Pages_ImportCategory.GetCategoryDetailsByCategoryCodeFromAPI("MLM1648").permalink);
    }

    [Fact]
    public void ServiceStartsAManualCategoryRunAndStopsIt()
    {
        // Shortened for this test and set back to 0.16 in the finally block.
        Flag("SysWindowServiceSettingThreadCallTime", "0.05");
        Admin_Pages_ThreadSetting.CreateNumberOfThreadsByThreadType("category", "1", "600");
        Process service = StartService();
        try
        {
            DateTime start = DateTime.Now.AddSeconds(-1);
            Admin_Pages_ThreadSetting.ChangeThreadOperationByThreadType("category", "start");
            // Waits up to a minute for both a fresh category log file and the Running status.
            StandIn.Until(() => Logged("Category-*.txt", start) && FlagRow("SysCategoryScheduleRoutineCurrentStatus").Value == "Running", 60);
            Assert.True(Logged("Category-*.txt", start));
            Assert.Equal("Running", FlagRow("SysCategoryScheduleRoutineCurrentStatus").Value);

            Admin_Pages_ThreadSetting.ChangeThreadOperationByThreadType("category", "stop");
            // After the stop request, the service is expected to mark the routine Stopped and to
            // clear the manual operation flag.
            StandIn.Until(() => FlagRow("SysCategoryScheduleRoutineCurrentStatus").Value == "Stopped" && FlagRow("SysManuallyCategoryThreadOperation").Value == "", 30);
            Assert.Equal("Stopped", FlagRow("SysCategoryScheduleRoutineCurrentStatus").Value);
            Assert.Equal("", FlagRow("SysManuallyCategoryThreadOperation").Value);
        }
        finally
        {
            Flag("SysWindowServiceSettingThreadCallTime", "0.16");
            StopService(service);
        }
    }

    // Due now: UpdateSchedule writes the next Daily time after now, one day on from the due one.
    [Fact]
    public void ServiceRunsADueScheduledCycleOfCategoryItemAndSeller()
    {
        // The start time is the current minute, and UpdateSchedule answers "1" when it saves.
        Assert.Equal("1", Admin_Pages_ThreadSetting.UpdateSchedule("Daily", "", "", DateTime.Now.ToString("HH:mm"), true));
        DateTime next = Convert.ToDateTime(FlagRow("SysScheduleLastSyncCompletedDatetime").Value);
        string due = next.AddDays(-1).ToString();
        // Writing the earlier time makes the cycle due as soon as the service looks.
        Flag("SysScheduleLastSyncCompletedDatetime", due);
        Process service = StartService();
        try
        {
            // Waits until the cycle has finished and rewritten the time; comparing against the
            // written string catches any change.
            StandIn.Until(() => FlagRow("SysScheduleRoutineCurrentStatus").Value == "Stopped" && FlagRow("SysScheduleLastSyncCompletedDatetime").Value != due, 240);
            // The finished cycle writes back the same next time that UpdateSchedule had stored.
            Assert.Equal(next, Convert.ToDateTime(FlagRow("SysScheduleLastSyncCompletedDatetime").Value));
            Assert.Equal(new[] { "Stopped", "Stopped", "Stopped" }, new[] { "Category", "Item", "Seller" }.Select(t => FlagRow("Sys" + t + "ScheduleRoutineCurrentStatus").Value).ToArray());
            Assert.Equal(new object[] { "Teléfono A1 128 GB", false }, Sql("SELECT ProductName, WaitsForCrawl FROM Product WHERE ProductCode = 'MLM1002'").Single());
            Assert.Equal("TIENDA_UNO", Sql("SELECT SellerName FROM Seller WHERE ID = 501").Single()[0]);
        }
        finally
        {
            // Turns the schedule off again so no other test starts a cycle.
            Admin_Pages_ThreadSetting.UpdateSchedule("Daily", "", "", "00:00", false);
            StopService(service);
        }
    }

    // A category status left Running (a service ended mid-run) holds a due cycle back; once it
    // reads Stopped again, the cycle runs. The service's first pass comes about 31 s after its start.
    [Fact]
    public void ServiceRunsADueScheduledCycleOnceTheCategoryStatusReadsStoppedAgain()
    {
        Assert.Equal("1", Admin_Pages_ThreadSetting.UpdateSchedule("Daily", "", "", DateTime.Now.ToString("HH:mm"), true));
        DateTime next = Convert.ToDateTime(FlagRow("SysScheduleLastSyncCompletedDatetime").Value);
        string due = next.AddDays(-1).ToString();
        Flag("SysScheduleLastSyncCompletedDatetime", due);
        Flag("SysCategoryScheduleRoutineCurrentStatus", "Running");
        Process service = StartService();
        try
        {
            // Longer than the first pass, so that pass sees Running and must hold the cycle back.
            Thread.Sleep(45000);
            DateTime stopped = DateTime.Now.AddSeconds(-1);
            Flag("SysCategoryScheduleRoutineCurrentStatus", "Stopped");
            StandIn.Until(() => FlagRow("SysScheduleRoutineCurrentStatus").Value == "Stopped" && FlagRow("SysScheduleLastSyncCompletedDatetime").Value != due, 240);
            Assert.Equal(next, Convert.ToDateTime(FlagRow("SysScheduleLastSyncCompletedDatetime").Value));
            // The cycle's start time must fall after the status went back to Stopped.
            Assert.True(Convert.ToDateTime(FlagRow("SysScheduleLastSyncDatetime").Value) >= stopped, "the due cycle never started");
        }
        finally
        {
            Admin_Pages_ThreadSetting.UpdateSchedule("Daily", "", "", "00:00", false);
            Flag("SysCategoryScheduleRoutineCurrentStatus", "Stopped");
            StopService(service);
        }
    }

    private static Process StartService()
    {
        // A lock file with a unique name in the temp folder, so an earlier lock does not stop this
        // service from starting. --no-daemon keeps the service in this process, so the returned
        // Process tracks it.
        var info = new ProcessStartInfo("mono-service", "-l:" + Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".lock") + " -d:. --no-daemon MercadoLibreService.exe") { WorkingDirectory = Bin, UseShellExecute = false };
        info.EnvironmentVariables["MONO_IOMAP"] = "all";
        return Process.Start(info);
    }

    private static void StopService(Process service)
    {
        // kill sends the default termination signal, so mono-service can stop the service in an
        // orderly way; the wait is capped at 30 seconds.
        Process.Start("kill", service.Id.ToString()).WaitForExit();
        service.WaitForExit(30000);
    }
}
