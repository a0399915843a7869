/*
 * Tests the site's data layer and its web service class against a real database. Every test builds
 * its own categories, products and sellers, suffixed with a random 8-character tag, so rows left
 * by earlier runs do not match. Categories are imported the way the import page does it, CSV to
 * XML to ImportCategoryData, and products and sellers are added as JSON through the web service.
 * Results are read back through the queue calls, the picker queries and the weekly report. The
 * assembly-wide attribute below turns off parallel runs, because these tests and the crawler tests
 * share the database and the system flags.
 */
extern alias crawler;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using BusinessLogic;
using Xunit;
using CrawlerFlag = crawler::MercadoLibre.Classes.SystemFlag;
using ErrorLogResult = crawler::MercadoLibre.Classes.ErrorLogResult;
using ProductCodeClass = crawler::MercadoLibre.Classes.ProductCodeClass;
using SellerCodeClass = crawler::MercadoLibre.Classes.SellerCodeClass;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Against the database scripts/db-setup.sh loads; every test makes its own rows.
public class DatabaseTests
{
    /// <summary>
    /// Shared, so the seller IDs drawn across tests come from one sequence; values range from 1 to
    /// int.MaxValue - 1.
    /// </summary>
    private static readonly Random random = new Random();
    private readonly BusinessClass bc = new BusinessClass();
    private readonly MercadoLibre asmx = new MercadoLibre();
    private readonly JavaScriptSerializer json = new JavaScriptSerializer();
    private readonly string u = Guid.NewGuid().ToString("N").Substring(0, 8);

    // As ImportCategory.lnkUpload_Click makes the XML of the uploaded CSV.
    private DataTable Import(params string[] lines)
    {
        // The header row is added here, so callers pass only data lines in the column order
        // CategoryCode, CategoryName, ParentCategoryCode, XTimes.
        string path = Path.Combine(Path.GetTempPath(), "categories-" + u + ".csv");
        File.WriteAllLines(path, new[] { "CategoryCode,CategoryName,ParentCategoryCode,XTimes" }.Concat(lines));
        List<string> codes = new List<string>();
        MemoryStream ms = new CsvToXml().GetXml(new CsvToXml().ConvertCsvToXml(path, ref codes));
        File.Delete(path);
        // Rewinds the stream so ReadToEnd reads the XML from its start, wherever the writer left
        // the position.
        ms.Position = 0;
        // Returns the rows that the import rejected.
        return bc.ImportCategoryData(new StreamReader(ms, Encoding.UTF8).ReadToEnd());
    }

    private int CategoryID(string name)
    {
        // The name must match exactly one category, or Single throws.
        return (int)bc.GetCategoryDetails().Select("CategoryName = '" + name + "'").Single()["ID"];
    }

    private string AddProducts(params string[][] rows)
    {
        // Each row is code, category code, sold quantity, seller ID, city. The price is the string
        // "10,5", with a comma.
        return asmx.AddProductDetails(json.Serialize(rows.Select(r => new PGI { PC = r[0], PN = "Name " + r[0], P = "10,5",
            SQ = r[2], BM = "buy_it_now", PL = "http://p/" + r[0], SN = "CDMX", CN = r[4], SID = r[3], CID = r[1] })));
    }

    private int AddSeller(string name)
    {
        int id = random.Next(1, int.MaxValue);
        Assert.True(asmx.AddSellertDetails(json.Serialize(new Seller { id = id, SellerName = name, NickName = name, Status = "active" })));
        return id;
    }

    private List<string> ProductCodes(string start, string count)
    {
        // Each call takes the returned codes off the waiting queue, so a second call does not
        // return them again.
        return json.Deserialize<List<ProductCodeClass>>(asmx.GetProductCodes(start, count)).Select(c => c.ProductCode).ToList();
    }

    private List<string> SellerCodes()
    {
        return json.Deserialize<List<SellerCodeClass>>(asmx.GetSellerCodes("0", "1000000")).Select(c => c.ID).ToList();
    }

    // A week column as Report.aspx.cs names it.
    internal static string Week(DateTime day)
    {
        // Week number with weeks starting on Monday and week 1 holding the first day of the year,
        // then an underscore and the calendar year, for example week 12 gives "12_" and the year.
        return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(day, CalendarWeekRule.FirstDay, DayOfWeek.Monday) + "_" + day.Year;
    }

    // The report for last week and this week, with the parameters shaped as Report.GetWeeklyReport makes them.
    private string Report(out DataTable rows, string columns, string depth, string where, string start = "", string end = "", string sort = "", string direction = "")
    {
        // The two week columns are passed as one comma-separated string, last week first. Table 1
        // holds the row count before paging, which is why a paged call can show one row while
        // reporting a total of 2.
        DataSet report = bc.GetWeeklyReport(columns, Week(DateTime.Today.AddDays(-7)) + "," + Week(DateTime.Today), depth, where, start, end, sort, direction);
        rows = report.Tables[0];
        return report.Tables[1].Rows[0]["Total"].ToString();
    }

    [Fact]
    public void LoginNeedsTheRightPasswordAndSettingsChangeIt()
    {
        Assert.True(bc.ValidateUser("admin", "admin"));
        // The password check is case-sensitive.
        Assert.False(bc.ValidateUser("admin", "Admin"));
        Assert.False(bc.ValidateUser("nobody", "admin"));
        Assert.True(bc.UpdateUserName("user" + u, "admin"));
        try
        {
            Assert.True(bc.UpdateUserPassword("pw" + u, "user" + u));
            Assert.True(bc.ValidateUser("user" + u, "pw" + u));
            Assert.Equal("pw" + u, bc.GetUserLoginDetailsByUserName("user" + u).Rows[0]["Password"]);
        }
        finally
        {
            // Restored in this order because both calls look the user up by the current name: the
            // password first, while the name is still the test one, then the name.
            bc.UpdateUserPassword("admin", "user" + u);
            bc.UpdateUserName("admin", "user" + u);
        }
    }

    [Fact]
    public void FlagUpdateIsReadBackBySiteAndCrawler()
    {
        SystemFlag flag = bc.GetSystemFlags().Single(f => f.SystemFlagName == "SysScheduleRoutineStartTime");
        // The value is written with surrounding spaces; the web service reads it back trimmed, as
        // the next assert checks.
        Assert.True(bc.UpdateSystemFlag(flag.ID, flag.SystemFlagName, flag.Title, flag.FlagGroupID, " 03:30 ", flag.DefaultValue, flag.DisplayOrder, flag.IsActive, flag.IsDelete));
        List<CrawlerFlag> flags = json.Deserialize<List<CrawlerFlag>>(asmx.GetSystemFlags());
        Assert.Equal("03:30", flags.Single(f => f.SystemFlagName == flag.SystemFlagName).Value);
        Assert.True(asmx.UpdateSystemFlag(flag.ID, flag.SystemFlagName, flag.Title, flag.FlagGroupID, flag.Value, flag.DefaultValue, flag.DisplayOrder, flag.IsActive, flag.IsDelete));
        Assert.Equal(flag.Value, bc.GetSystemFlags().Single(f => f.ID == flag.ID).Value);
        Assert.True(Directory.Exists(flags.Single(f => f.SystemFlagName == "SysLogFilePath").Value));
    }

    // The checks and the data layer where the database cannot be reached: each throws the driver's error.
    [Fact]
    public void ChecksFailWhenTheDatabaseCannotBeReached()
    {
        string config = Path.Combine(Path.GetTempPath(), "nodb-" + u + ".config");
        // Port 1 is the address given, so every connection attempt fails while the rest of the
        // connection string stays valid.
        File.WriteAllText(config, "<configuration><connectionStrings><add name=\"DefaultConnection\" connectionString=\"server=127.0.0.1;port=1;database=mercadolibre;uid=mercadolibre;pwd=mercadolibre;\" /></connectionStrings></configuration>");
        // The new domain reads this file as its configuration, so its DefaultConnection points at
        // the unreachable address.
        AppDomain domain = AppDomain.CreateDomain("nodb", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
        try
        {
            domain.DoCallBack(CallWithoutDatabase);
            // All six calls must throw a MySqlException, and none may swallow the failure.
            Assert.Equal(string.Join(",", Enumerable.Repeat("MySqlException", 6)), domain.GetData("errors"));
        }
        finally
        {
            AppDomain.Unload(domain);
            File.Delete(config);
        }
    }

    private static void CallWithoutDatabase()
    {
        MercadoLibre asmx = new MercadoLibre();
        Action[] calls = { () => new DataAccessLogic.DBUtility().Execute_StoreProc_DataSet("GetCategoryData"), () => new DataAccessLogic.DBUtility().Execute_StoreProc("CheckNewItemFound"),
            () => asmx.CheckProductExistsByProductCode("P1"), () => asmx.CheckCategoryExistsByCategoryCode("C1"), () => asmx.CheckNewItemFound(), () => asmx.CheckNewSellerFound() };
        // Each call is reported as "none" if it returned, or as its exception's type name if it
        // threw.
        AppDomain.CurrentDomain.SetData("errors", string.Join(",", calls.Select(call => { try { call(); return "none"; } catch (Exception e) { return e.GetType().Name; } })));
    }

    [Fact]
    public void ImportStoresTheTreeAndReturnsTheRejectedRows()
    {
        // A top-level category whose name holds an ampersand and whose XTimes is 3, its child, and
        // a row whose parent code does not exist.
        DataTable rejected = Import("A" + u + ",Autos & Motos " + u + ",,3", "B" + u + ",Sedan " + u + ",A" + u + ",", "C" + u + ",Orphan,N" + u + ",");
        Assert.Equal("C" + u, rejected.Rows.Cast<DataRow>().Single()["CategoryCode"]);
        Assert.Equal("Parent category not found", rejected.Rows[0]["Reason"]);

        Assert.True(bc.UpdatePermalinkOfCategoryByCategoryCode("B" + u, "http://c/B"));
        DataRow imported = bc.GetCategoryData().Select("CategoryCode = 'B" + u + "'").Single();
        Assert.Equal("A" + u, imported["ParentCategoryCode"]);
        Assert.Equal("http://c/B", imported["Permalink"]);
        DataRow child = bc.GetCategoryDetails().Select("ParentCategoryID = " + CategoryID("Autos & Motos " + u)).Single();
        Assert.Equal("Sedan " + u, child["CategoryName"]);

        Dictionary<string, object> crawled = json.Deserialize<List<Dictionary<string, object>>>(asmx.GetCategories()).Single(c => (string)c["CategoryCode"] == "A" + u);
        // The JSON serializer reads XTimes back as the number 3.
        Assert.Equal(3, crawled["XTimes"]);
        Assert.True(asmx.CheckCategoryExistsByCategoryCode("B" + u));
        Assert.False(asmx.CheckCategoryExistsByCategoryCode("C" + u));
    }

    [Fact]
    public void ProductsAreStoredAndHandedToTheItemAndSellerCrawlsOnce()
    {
        Import("K" + u + ",Cat " + u + ",,");
        // Empties both queues first, so only this test's codes come back below.
        ProductCodes("0", "1000000");
        SellerCodes();
        string seller = random.Next(1, int.MaxValue).ToString();
        // P has a seller, Q has none, and R names a category that does not exist.
        string result = AddProducts(new[] { "P" + u, "K" + u, "4", seller, "Town" }, new[] { "Q" + u, "K" + u, "2", "", "" },
            new[] { "R" + u, "N" + u, "4", "", "" });

        ErrorLogResult rejected = json.Deserialize<List<ErrorLogResult>>(result).Single();
        Assert.Equal("R" + u, rejected.ProductCode);
        Assert.Equal("Category not found", rejected.Reason);
        Assert.True(asmx.CheckProductExistsByProductCode("Q" + u));
        Assert.False(asmx.CheckProductExistsByProductCode("R" + u));

        Assert.True(asmx.CheckNewItemFound());
        // Start 1, count 1 returns the second waiting code, Q; the next call then returns only P,
        // since Q has already been handed out.
        Assert.Equal(new[] { "Q" + u }, ProductCodes("1", "1"));
        Assert.Equal(new[] { "P" + u }, ProductCodes("0", "10"));
        Assert.Empty(ProductCodes("0", "10"));
        Assert.False(asmx.CheckNewItemFound());

        Assert.True(asmx.CheckNewSellerFound());
        // Only P's seller waits, and it is handed out once.
        Assert.Equal(new[] { seller }, SellerCodes());
        Assert.False(asmx.CheckNewSellerFound());
    }

    [Fact]
    public void ItemsAreStoredWithTheirSoldQuantityAndSeller()
    {
        Import("K" + u + ",Cat " + u + ",,");
        SellerCodes();
        string seller = random.Next(1, int.MaxValue).ToString();
        Assert.True(asmx.AddItemDetails(json.Serialize(new[] {
            new Product { ProductCode = "R" + u, ParentProductID = "-1", CategoryID = "K" + u, SellerID = seller, ProductName = "Parent <1>", Price = "12.25", SoldQuantity = 5, Status = "active" },
            new Product { ProductCode = "S" + u, ParentProductID = "R" + u, CategoryID = "K" + u, ProductName = "Child", SoldQuantity = null } })));
        // An empty array stores nothing and returns false.
        Assert.False(asmx.AddItemDetails("[]"));

        Assert.True(asmx.CheckProductExistsByProductCode("S" + u));
        // Storing R's item details takes it out of the waiting codes, while its seller now waits.
        Assert.DoesNotContain("R" + u, ProductCodes("0", "1000000"));
        Assert.Equal(new[] { seller }, SellerCodes());

        DataTable rows;
        // The report for the new category has a single row, the parent's, with its sold quantity
        // of 5 in this week's column.
        Assert.Equal("1", Report(out rows, "ProductName", "", " and CategoryID in (" + CategoryID("Cat " + u) + ") "));
        Assert.Equal("Parent <1>", rows.Rows[0]["ProductName"]);
        Assert.Equal(5m, rows.Rows[0][Week(DateTime.Today)]);
    }

    [Fact]
    public void SellersAreStoredAndThePickerPagesAndFilters()
    {
        int b = AddSeller("Pick " + u + " b"), a = AddSeller("Pick " + u + " a");
        // An empty JSON object stores nothing and returns false.
        Assert.False(asmx.AddSellertDetails("{}"));

        DataTable all = bc.GetSellerDetails(null, null, "Pick " + u);
        // b is added before a, but the list is ordered by name, so a comes first; IDs come back as
        // long.
        Assert.Equal(new object[] { "Pick " + u + " a", "Pick " + u + " b" }, all.Rows.Cast<DataRow>().Select(r => r["SellerName"]));
        Assert.Equal((long)a, all.Rows[0]["ID"]);
        // Offset 1 and count 1 in name order give the second seller, b.
        Assert.Equal((long)b, bc.GetSellerDetails(1, 1, "Pick " + u).Rows.Cast<DataRow>().Single()["ID"]);
    }

    [Fact]
    public void CityPickerPagesAndFilters()
    {
        Import("K" + u + ",Cat " + u + ",,");
        AddProducts(new[] { "P" + u, "K" + u, "1", "", "Town " + u + " b" }, new[] { "Q" + u, "K" + u, "1", "", "Town " + u + " a" },
            new[] { "R" + u, "K" + u, "1", "", "Town " + u + " a" });

        DataTable all = bc.GetLocationDetails(null, null, "Town " + u);
        // Two products in the same town give one entry, and the list has no ID column.
        Assert.Equal(new object[] { "Town " + u + " a", "Town " + u + " b" }, all.Rows.Cast<DataRow>().Select(r => r["CityName"]));
        Assert.False(all.Columns.Contains("ID"));
        Assert.Equal("Town " + u + " b", bc.GetLocationDetails(1, 1, "Town " + u).Rows.Cast<DataRow>().Single()["CityName"]);
    }

    [Fact]
    public void ReportGroupsTheChosenColumnsWithAColumnPerWeekAndATotal()
    {
        // A three-level tree: Top, Mid under Top, and Low under Mid.
        Import("A" + u + ",Top " + u + ",,", "B" + u + ",Mid " + u + ",A" + u + ",", "C" + u + ",Low " + u + ",B" + u + ",");
        string s1 = AddSeller("S1 " + u).ToString(), s2 = AddSeller("S2 " + u).ToString();
        AddProducts(new[] { "P" + u, "C" + u, "4", s1, "X" }, new[] { "Q" + u, "B" + u, "3", s2, "Y" }, new[] { "R" + u, "C" + u, "2", s1, "" });
        // P is reported a second time with quantity 6.
        AddProducts(new[] { "P" + u, "C" + u, "6", s1, "X" });
        string categories = " and CategoryID in (" + CategoryID("Top " + u) + "," + CategoryID("Mid " + u) + "," + CategoryID("Low " + u) + ") ";
        string lastWeek = Week(DateTime.Today.AddDays(-7)), thisWeek = Week(DateTime.Today);

        DataTable rows;
        Assert.Equal("2", Report(out rows, "1,SellerName", "1", categories));
        Assert.Equal(new[] { "CategoryLevel1", "SellerName", lastWeek, thisWeek }, rows.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        // Depth 1 rolls Low up into Mid. S1's 8 this week is P's later quantity 6 plus R's 2; last
        // week is 0.
        Assert.Equal(new object[] { "Mid " + u, "S1 " + u, 0m, 8m }, rows.Rows[0].ItemArray);
        Assert.Equal(new object[] { "Mid " + u, "S2 " + u, 0m, 3m }, rows.Rows[1].ItemArray);

        // Start 1 and count 1 give the second row, while the total stays 2.
        Assert.Equal("2", Report(out rows, "1,SellerName", "1", categories, "1", "1"));
        Assert.Equal("S2 " + u, rows.Rows.Cast<DataRow>().Single()["SellerName"]);
        Assert.Equal("2", Report(out rows, "SellerName", "", categories, "", "", thisWeek, "desc"));
        // Sorted by this week's column in descending order, S1's 8 comes first.
        Assert.Equal(8m, rows.Rows[0][thisWeek]);
        Assert.Equal("1", Report(out rows, "SellerName", "", categories + " and SellerID in (" + s2 + ") "));
        // R was added with an empty city and alone matches this filter, giving one row with its 2.
        Assert.Equal("1", Report(out rows, "SellerName", "", categories + " and CityName  is null "));
        Assert.Equal(2m, rows.Rows.Cast<DataRow>().Single()[thisWeek]);
    }
}
