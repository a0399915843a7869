/*
 * Covers code that runs without the database. A CSV file becomes header-named XML parts and a list
 * of distinct codes. A CSV file becomes a DataTable. DataTable rows become typed objects. The base
 * page raises InitComplete, and the crawler's ErrorLog writes each kind of log to its own folder.
 * Every test gets a new temporary folder, created in the constructor and deleted with its contents
 * in Dispose. The crawler alias keeps the crawler assembly's classes apart from the site's classes
 * of the same names.
 */
extern alias crawler;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using BusinessLogic;
using Xunit;
using CrawlerErrorLog = crawler::MercadoLibre.Classes.ErrorLog;

public class CsvAndDataTests : IDisposable
{
    /// <summary>
    /// A new instance is made per test, so every test writes into a folder of its own.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), "mltest-" + Guid.NewGuid().ToString("N"));

    public CsvAndDataTests() { Directory.CreateDirectory(folder); }

    public void Dispose() { Directory.Delete(folder, true); }

    private string WriteCsv(params string[] lines)
    {
        string path = Path.Combine(folder, "categories.csv");
        // Written as ISO-8859-1, so the é in Café is a single Latin-1 byte that the conversion
        // must still read back as é.
        File.WriteAllLines(path, lines, Encoding.GetEncoding("iso-8859-1"));
        return path;
    }

    [Fact]
    public void CsvBecomesPartsAndDistinctFirstColumnCodes()
    {
        // The header's space and quotes must disappear from the element names (CategoryCode,
        // CategoryName). "mlm1" repeats MLM1 in other case: it still becomes a part but not a
        // second code.
        string path = WriteCsv("Category Code,\"Category Name\"", "MLM1,Autos", "mlm1,Autos again", "MLM2,Café");
        List<string> codes = new List<string>();
        List<string> lines = new CsvToXml().ConvertCsvToXml(path, ref codes);

        Assert.Equal(new[] { "MLM1", "MLM2" }, codes);
        XElement xml = XElement.Load(new MemoryStream(new CsvToXml().GetXml(lines).ToArray()));
        Assert.Equal("VendorParts", xml.Name.LocalName);
        Assert.Equal(3, xml.Elements("Part").Count());
        XElement last = xml.Elements("Part").Last();
        Assert.Equal("MLM2", last.Element("CategoryCode").Value);
        Assert.Equal("Café", last.Element("CategoryName").Value);
    }

    [Fact]
    public void CsvOfAMissingFileIsNullAndALineWithTooManyFieldsGivesNoXml()
    {
        List<string> codes = null;
        // The codes list is null here and a missing file returns null without touching it.
        Assert.Null(new CsvToXml().ConvertCsvToXml(Path.Combine(folder, "none.csv"), ref codes));
        // A row with three fields under a two-column header makes GetXml return null instead of a
        // stream.
        Assert.Null(new CsvToXml().GetXml(new List<string> { "Code,Name", "MLM1,A,B" }));
    }

    [Fact]
    public void CsvFieldsInQuotesKeepTheirCommasAndQuotes()
    {
        // The quoted name keeps its comma, the doubled quotes become single ones, and the trailing
        // comma gives an empty XTimes.
        string path = WriteCsv("CategoryCode,CategoryName,XTimes", "MLM1,\"Ropa, Bolsas y Calzado\",2", "MLM2,\"Llaves \"\"L\"\"\",");
        List<string> codes = new List<string>();
        XElement xml = XElement.Load(new MemoryStream(new CsvToXml().GetXml(new CsvToXml().ConvertCsvToXml(path, ref codes)).ToArray()));
        Assert.Equal(new[] { "Ropa, Bolsas y Calzado", "2", "Llaves \"L\"", "" }, xml.Elements("Part").SelectMany(p => new[] { p.Element("CategoryName").Value, p.Element("XTimes").Value }));

        DataTable table = new BusinessClass().ConvertCSVtoDataTable(path);
        Assert.Equal("Ropa, Bolsas y Calzado", table.Rows[0]["CategoryName"]);
        Assert.Equal("2", table.Rows[0]["XTimes"]);
    }

    [Fact]
    public void CsvOfOneColumnGivesItsCodes()
    {
        List<string> codes = new List<string>();
        // The returned lines include the header, so two codes give a count of 3, while the codes
        // list holds only the data rows' first column.
        Assert.Equal(3, new CsvToXml().ConvertCsvToXml(WriteCsv("CategoryCode", "MLM1", "MLM2"), ref codes).Count);
        Assert.Equal(new[] { "MLM1", "MLM2" }, codes);
    }

    [Fact]
    public void ConvertCSVtoDataTableReadsHeadersAndRows()
    {
        string path = WriteCsv("Code,Name", "MLM1,Autos", "MLM2,Motos");
        DataTable table = new BusinessClass().ConvertCSVtoDataTable(path);
        Assert.Equal("Name", table.Columns[1].ColumnName);
        Assert.Equal(2, table.Rows.Count);
        Assert.Equal("Motos", table.Rows[1]["Name"]);
        // A missing file gives null rather than an empty table.
        Assert.Null(new BusinessClass().ConvertCSVtoDataTable(Path.Combine(folder, "none.csv")));
    }

    [Fact]
    public void DataTableToListFillsFlagsByColumnNameAndLeavesMissingOnes()
    {
        DataTable table = new DataTable();
        table.Columns.Add("ID", typeof(int));
        table.Columns.Add("SystemFlagName", typeof(string));
        table.Columns.Add("Value", typeof(string));
        table.Columns.Add("IsActive", typeof(bool));
        table.Rows.Add(7, "SysLogFilePath", DBNull.Value, true);

        SystemFlag flag = Helper.DataTableToList<SystemFlag>(table).Single();
        Assert.Equal(7, flag.ID);
        Assert.Equal("SysLogFilePath", flag.SystemFlagName);
        // A DBNull string cell becomes "", not null, while Title, which has no column, stays null.
        Assert.Equal("", flag.Value);
        Assert.True(flag.IsActive);
        Assert.Null(flag.Title);

        table = new DataTable();
        table.Columns.Add("ProductCode", typeof(string));
        table.Columns.Add("SoldQuantity", typeof(int));
        table.Rows.Add("MLM1", 5);
        table.Rows.Add("MLM2", DBNull.Value);
        // A DBNull cell in a nullable int property becomes null.
        Assert.Equal(new int?[] { 5, null }, Helper.DataTableToList<Product>(table).Select(p => p.SoldQuantity));
    }

    private class InitPage : BaseClass
    {
        /// <summary>
        /// Exposes the protected OnInitComplete, which raises InitComplete.
        /// </summary>
        public void CompleteInit() { OnInitComplete(EventArgs.Empty); }
    }

    // In an AppDomain of its own: a Page turns System.Web's configuration on for its domain,
    // which hides the connection string from the tests that run after it.
    [Fact]
    public void BasePageRaisesInitComplete()
    {
        // Copies this domain's setup so the new domain loads the same assemblies and configuration
        // file.
        AppDomain domain = AppDomain.CreateDomain("page", null, AppDomain.CurrentDomain.SetupInformation);
        try
        {
            // The callback is a static method, so nothing of this test instance has to cross into
            // the other domain; the result comes back through domain data.
            domain.DoCallBack(RaiseInitComplete);
            Assert.Equal(true, domain.GetData("raised"));
        }
        finally
        {
            AppDomain.Unload(domain);
        }
    }

    private static void RaiseInitComplete()
    {
        InitPage page = new InitPage();
        page.InitComplete += (sender, e) => AppDomain.CurrentDomain.SetData("raised", true);
        page.CompleteInit();
    }

    [Fact]
    public void ErrorLogWritesEachKindIntoItsFolder()
    {
        // These settings are static, so they stay in force for any later code in the same process.
        CrawlerErrorLog.LogFilePath = folder;
        CrawlerErrorLog.ItemErrorLogFileName = "Item-test.txt";
        CrawlerErrorLog.WriteToTextFile("item progress", "Item");
        CrawlerErrorLog.WriteLog("GetItem", "boom", "", "item");
        CrawlerErrorLog.WriteDataExtractionErrorLog("GetItem", "404", "Item");

        // WriteToTextFile writes under Logs with the configured file name, WriteLog writes to the
        // same name under ErrorLog, and WriteDataExtractionErrorLog writes to a file named after
        // the kind under ErrorLog.
        Assert.Equal(new[] { "item progress" }, File.ReadAllLines(Path.Combine(folder, "Logs", "Item-test.txt")));
        Assert.Contains("ErrorMessage : boom", File.ReadAllText(Path.Combine(folder, "ErrorLog", "Item-test.txt")));
        Assert.Contains("ErrorMessage : 404", File.ReadAllText(Path.Combine(folder, "ErrorLog", "ItemDataExtractionErrorLog.txt")));
    }
}
