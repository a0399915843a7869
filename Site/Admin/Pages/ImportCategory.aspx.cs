/*
 * Admin page that imports categories from an uploaded CSV file, shows the stored categories in a
 * paged list, and manages per-upload error log files. An upload is saved under ImportExport with a
 * timestamped name and turned by CsvToXml into a list of lines. It is then sent to
 * BC.ImportCategoryData as XML in batches of up to 100 lines, each headed by the list's first
 * element. Rejected rows from all batches are merged and written to a text log that is linked on
 * the page. Afterwards each collected category code is looked up through the category API and its
 * permalink stored. Logs from earlier days are removed on first load, and DeleteErrorLogFile
 * removes one on request.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using BusinessLogic;
using System.Web.Script.Serialization;
using BaseLogic;
using System.Web.Services;
using System.Net;
using System.Text.RegularExpressions;



public partial class Admin_Pages_ImportCategory : AdminBaseClass
{
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Cleared on every request so a message from an earlier postback is not shown again.
            ErrorMessage.Text = "";
            if (!IsPostBack)
            {
                // Delete error log file which are generatd before current day.
                string CURRENT_DIR = @"~/ImportExport";
                System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(Server.MapPath(CURRENT_DIR));
                // Subfolders are searched too. A missing folder gives null, which skips the
                // cleanup.
                List<FileInfo> listLogFiles = dirInfo.Exists ? dirInfo.GetFiles("CategoryImportLogFile_*.txt", SearchOption.AllDirectories).ToList() : null;
                if (listLogFiles != null && listLogFiles.Count > 0)
                {
                    // Only files created before today's local midnight are deleted, so logs from
                    // today, including one still linked on the page, are kept.
                    listLogFiles = listLogFiles.Where(x => x.CreationTime < DateTime.Now.Date).ToList();
                    if (listLogFiles != null && listLogFiles.Count > 0)
                    {
                        foreach (FileInfo file in listLogFiles)
                        {
                            File.Delete(file.FullName);
                        }
                    }
                }


                // Binds the category list on first load. Postbacks rebind in their own handlers.
                FillData();
            }
        }
        catch (Exception ex)
        {
            BusinessClass.AddErrorLog("ImportCategory > Page_Load", ex, null);
        }
    }

    protected void lnkUpload_Click(object sender, EventArgs e)
    {
        try
        {
            ErrorMessage.Text = "";
            string CSV_PATH = @"~/ImportExport";
            // The error-log link area is hidden before each attempt and shown again only when a
            // new log file is written.
            ErrorLogMessageDiv.Attributes.CssStyle.Add("display", "none");

            if (FileUploadCategory.HasFile)
            {

                HttpFileCollection uploadFiles = Request.Files;
                for (int i = 0; i < uploadFiles.AllKeys.Count(); i++)
                {
                    string[] strArrID;
                    // Posted file keys are control UniqueIDs joined by '$', so the last segment is
                    // the control's own ID. This picks out the FileUploadCategory input from all
                    // posted files.
                    strArrID = uploadFiles.AllKeys[i].ToString().Split('$');
                    if (strArrID.Length > 0)
                    {
                        string strControlID = strArrID[strArrID.Length - 1].ToString();
                        if (strControlID.Trim() == "FileUploadCategory".Trim())
                        {
                            HttpPostedFile myfile = uploadFiles[i];

                            string _fileExt = System.IO.Path.GetExtension(myfile.FileName.ToString());

                            // The extension is lowercased first, so .CSV and .csv both pass. Any
                            // other file is skipped with no message.
                            if (Regex.IsMatch(_fileExt.ToLower(), @"^\.csv$"))
                            {
                                // If Directory is not exists then create directory
                                if (!Directory.Exists(Server.MapPath(CSV_PATH)))
                                {
                                    Directory.CreateDirectory(Server.MapPath(CSV_PATH));
                                }

                                // save csv file
                                string strFileName = System.IO.Path.GetFileNameWithoutExtension(myfile.FileName.Trim())
                                    + "- " + DateTime.Now.Day + DateTime.Now.Month + DateTime.Now.Year + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond + _fileExt.ToLower();

                                // The saved name is the upload's base name, then "- ", then the
                                // unpadded date and time parts through milliseconds run together,
                                // then the lowercased extension.
                                myfile.SaveAs(Server.MapPath(CSV_PATH + "/" + strFileName));

                                // This is the same physical path the file was saved to. It is used
                                // for conversion and for the final delete.
                                string strCSVFilePath = Server.MapPath("~/ImportExport/" + strFileName);


                                CsvToXml CTX = new CsvToXml();
                                List<string> lstCategoryIDs = new List<string>();
                                // Returns the lines to import. Through the ref argument it also
                                // fills lstCategoryIDs with the values later used as category
                                // codes for the permalink refresh.
                                List<string> lstCSV = CTX.ConvertCsvToXml(strCSVFilePath, ref lstCategoryIDs);

                                DataTable dtErrorLogData = new DataTable();
                                if (lstCSV != null && lstCSV.Count > 0)
                                {
                                    // idx starts at 1 because element 0 is never imported on its
                                    // own; instead it is put at the front of every batch.
                                    int idx = 1;
                                    int count = 100;
                                    List<string> lstCSVBatch = null;


                                    do
                                    {

                                        // With 251 lines, the batches cover elements 1–100,
                                        // 101–200 and 201–250. The next pass skips 301 and takes
                                        // nothing, which ends the loop.
                                        lstCSVBatch = lstCSV.Skip(idx).Take(count).ToList();

                                        if (lstCSVBatch != null && lstCSVBatch.Count > 0)
                                        {

                                            // Every batch gets the same first line, and idx
                                            // advances only when a batch was found.
                                            lstCSVBatch.Insert(0, lstCSV[0]);
                                            // Increment idx to next split
                                            idx = (idx + count);

                                            // genarte xml from csv list
                                            MemoryStream ms = CTX.GetXml(lstCSVBatch);

                                            // A null stream skips that batch without recording any
                                            // error rows for it.
                                            if (ms != null)
                                            {
                                                // Rewinds the stream so ReadToEnd returns the whole
                                                // XML wherever writing left the position.
                                                ms.Position = 0;
                                                StreamReader reader = new StreamReader(ms, Encoding.UTF8);
                                                String xml = reader.ReadToEnd();

                                                // import xml into database.
                                                DataTable dtErrorLog = BC.ImportCategoryData(xml);
                                                if (dtErrorLog != null && dtErrorLog.Rows.Count > 0)
                                                {
                                                    // Merge appends each batch's error rows, and adds
                                                    // any columns the earlier tables lacked.
                                                    dtErrorLogData.Merge(dtErrorLog);
                                                }
                                            }
                                        }

                                        // check loop conditions
                                    } while (lstCSVBatch != null && lstCSVBatch.Count > 0);

                                    if (dtErrorLogData != null)
                                    {
                                        if (dtErrorLogData.Rows.Count > 0)
                                        {
                                            // A blank return means the log could not be written.
                                            // The link then stays hidden, but the status message
                                            // below is still set.
                                            string FilePath = GenerateErrorLogFileForImportData(dtErrorLogData);
                                            if (!string.IsNullOrEmpty(FilePath))
                                            {
                                                ErrorLogMessage.InnerText = "Total " + dtErrorLogData.Rows.Count.ToString() + " records are not imported.";
                                                ErrorLogMessage.HRef = FilePath;
                                                ErrorLogMessageDiv.Attributes.CssStyle.Add("display", "block");
                                                // The same virtual path is used as the link target
                                                // and as the FileName attribute, which is the form
                                                // DeleteErrorLogFile maps back under ImportExport.
                                                btnDeleteErrorLogFile.Attributes.Add("FileName", FilePath);
                                            }
                                            // The import counts as failed when the error rows
                                            // equal the data lines, which is lstCSV.Count minus
                                            // its first element. For example, 251 lines with 250
                                            // error rows is a failure, while 249 error rows is a
                                            // partial success.
                                            if (dtErrorLogData.Rows.Count == (lstCSV.Count - 1))
                                            {
                                                ErrorMessage.Text = "CSV import failed.";
                                                ErrorMessage.CssClass = "error-msg";
                                            }
                                            else
                                            {
                                                ErrorMessage.Text = "CSV file imported successfully. But some category records are not imported.";
                                                ErrorMessage.CssClass = "success-msg";
                                            }

                                        }
                                        else
                                        {
                                            ErrorMessage.Text = "CSV file imported successfully.";
                                            ErrorMessage.CssClass = "success-msg";
                                        }
                                    }
                                    else
                                    {
                                        ErrorMessage.Text = "CSV file imported successfully.";
                                        ErrorMessage.CssClass = "success-msg";
                                    }

                                    // After data updated successfully
                                    // Refresh permalink field
                                    if (lstCategoryIDs != null && lstCategoryIDs.Count > 0)
                                    {
                                        // Runs for every collected code whatever the import
                                        // outcome, with one HTTP request per code. A code with no
                                        // API result or an empty permalink is left unchanged.
                                        foreach (string strCatID in lstCategoryIDs)
                                        {
                                            if (!string.IsNullOrEmpty(strCatID))
                                            {
                                                CategoryClassAPI ObjAPI = GetCategoryDetailsByCategoryCodeFromAPI(strCatID);
                                                if (ObjAPI != null && !string.IsNullOrEmpty(ObjAPI.permalink))
                                                {
                                                    BC.UpdatePermalinkOfCategoryByCategoryCode(strCatID, ObjAPI.permalink);
                                                }
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    ErrorMessage.Text = "CSV file is empty.";
                                    ErrorMessage.CssClass = "error-msg";
                                }

                                // Delete file at last
                                File.Delete(strCSVFilePath);

                            }
                        }
                    }
                }

            }
        }
        catch (Exception ex)
        {
            // Any exception during the upload ends up here. The delete step for the saved CSV is
            // skipped in that case, so the file stays in ImportExport.
            ErrorMessage.Text = "Untracked Error. Please try again.";
            ErrorMessage.CssClass = "error-msg";
            BusinessClass.AddErrorLog("ImportCategory > lnkUpload_Click", ex, null);
        }

        // Rebinds after every upload attempt, whether it succeeded or not, so the list shows
        // whatever rows were imported.
        FillData();
    }

    protected void OnPagePropertiesChanging(object sender, PagePropertiesChangingEventArgs e)
    {
        try
        {
            // The pager sits inside the ListView, so it is found by ID. Setting its page before
            // FillData makes the rebind show the requested page.
            DataPager pager = LVCategory.FindControl("DataPager1") as DataPager;
            pager.SetPageProperties(e.StartRowIndex, e.MaximumRows, false);
            FillData();
        }
        catch (Exception ex)
        {
            ErrorMessage.Text = "Untracked Error. Please try again.";
            ErrorMessage.CssClass = "error-msg";
            BusinessClass.AddErrorLog("ImportCategory > OnPagePropertiesChanging", ex, null);
        }

    }

    /// <summary>
    /// Reads a file line by line, detecting a byte order mark and otherwise using the system
    /// default code page. Returns the text as UTF-8 bytes with no byte order mark, every line, the
    /// last included, ending in Environment.NewLine. Any read error is logged and gives null.
    /// </summary>
    protected byte[] GetCSVFileContent(string fileName)
    {
        try
        {
            StringBuilder sb = new StringBuilder();
            using (StreamReader sr = new StreamReader(fileName, Encoding.Default, true))
            {
                string tmp;
                while ((tmp = sr.ReadLine()) != null)
                {
                    sb.AppendLine(tmp);
                }
            }
            string result = sb.ToString();

            Encoding srcEncodingFormat = new UTF8Encoding();
            Encoding dstEncodingFormat = new UTF8Encoding();
            srcEncodingFormat.GetPreamble();


            return (dstEncodingFormat.GetBytes(result));

        }
        catch (Exception ex)
        {
            BusinessClass.AddErrorLog("ImportCategory > GetCSVFileContent", ex, null);
            return null;
        }
    }

    /// <summary>
    /// Builds a DataTable of string columns from a CSV file. The first line gives the column names
    /// and each later line one row, split on every comma, quotes included. Extra fields are
    /// ignored. A line with fewer fields than headers, a repeated header name or an empty file
    /// raises an exception, which is logged and returns null.
    /// </summary>
    public static DataTable ConvertCSVtoDataTable(string strFilePath)
    {
        try
        {
            StreamReader sr = new StreamReader(strFilePath);
            string[] headers = sr.ReadLine().Split(',');
            System.Data.DataTable dt = new System.Data.DataTable();
            foreach (string header in headers)
            {
                dt.Columns.Add(header);
            }
            while (!sr.EndOfStream)
            {
                string[] rows = sr.ReadLine().Split(',');
                DataRow dr = dt.NewRow();
                for (int i = 0; i < headers.Length; i++)
                {
                    dr[i] = rows[i];

                }
                dt.Rows.Add(dr);
            }

            return dt;
        }
        catch (Exception ex)
        {
            BusinessClass.AddErrorLog("ImportCategory > ConvertCSVtoDataTable", ex, null);
            return null;
        }

    }

    /// <summary>
    /// Reloads all categories through BC.GetCategoryData and rebinds the list view. On error it
    /// sets the generic message and logs.
    /// </summary>
    private void FillData()
    {
        try
        {
            System.Data.DataTable dt = BC.GetCategoryData();

            LVCategory.DataSource = dt;
            LVCategory.DataBind();

        }
        catch (Exception ex)
        {
            ErrorMessage.Text = "Untracked Error. Please try again.";
            ErrorMessage.CssClass = "error-msg";
            BusinessClass.AddErrorLog("ImportCategory > FillData", ex, null);
        }
    }

    /// <summary>
    /// Fetches one category as JSON from the MercadoLibreApiUrl app setting, or the public
    /// MercadoLibre API when that is unset, at /categories/{code}, and deserializes it into
    /// CategoryClassAPI. Network failures, error status codes (which make GetResponse throw) and
    /// content that does not parse are all logged and return null.
    /// </summary>
    public static CategoryClassAPI GetCategoryDetailsByCategoryCodeFromAPI(string CategoryCode)
    {
        try
        {
            string url = (System.Configuration.ConfigurationManager.AppSettings["MercadoLibreApiUrl"] ?? "https://api.mercadolibre.com") + "/categories/" + CategoryCode;
            HttpWebRequest hwrequest = (HttpWebRequest)WebRequest.Create(url);
            HttpWebResponse hwresponse = (HttpWebResponse)hwrequest.GetResponse();
            StreamReader reader = new StreamReader(hwresponse.GetResponseStream());
            string strContent = reader.ReadToEnd();
            reader.Close();

            JavaScriptSerializer js = new JavaScriptSerializer();
            return (CategoryClassAPI)js.Deserialize(strContent, typeof(CategoryClassAPI));
        }
        catch (Exception ex)
        {
            BusinessClass.AddErrorLog("ImportCategory > GetCategoryDetailsByCategoryCodeFromAPI", ex, null);
            return null;
        }
    }

    public string GenerateErrorLogFileForImportData(DataTable dtErrorLogData)
    {
        string FilePath = string.Empty;
        try
        {
            string CURRENT_DIR = @"~/ImportExport";
            // The name uses UTC date and time parts down to milliseconds, joined by underscores
            // with no padding. The CategoryImportLogFile_ prefix and .txt extension are what
            // Page_Load matches when clearing old logs.
            string strFileName = "CategoryImportLogFile_" + DateTime.Now.ToUniversalTime().Day + "_" + DateTime.Now.ToUniversalTime().Month + "_" + DateTime.Now.ToUniversalTime().Year + "_" + DateTime.Now.ToUniversalTime().Hour + "_" + DateTime.Now.ToUniversalTime().Minute + "_" + DateTime.Now.ToUniversalTime().Second + "_" + DateTime.Now.ToUniversalTime().Millisecond + ".txt";
            if (!Directory.Exists(Server.MapPath(CURRENT_DIR)))
            {
                Directory.CreateDirectory(Server.MapPath(CURRENT_DIR));
            }

            // The file is opened in append mode, so a call that produces an existing name adds to
            // that file instead of replacing it.
            StreamWriter objWriter = new StreamWriter(Server.MapPath(CURRENT_DIR + "//" + strFileName), true);
            objWriter.WriteLine("=================================================================================================");
            objWriter.WriteLine("Total " + dtErrorLogData.Rows.Count.ToString() + " records not imported.");
            objWriter.WriteLine("=================================================================================================");

            if (dtErrorLogData != null && dtErrorLogData.Rows.Count > 0)
            {


                objWriter.WriteLine("List of not imported records are given below");
                objWriter.WriteLine("=================================================================================================");
                foreach (DataRow objDR in dtErrorLogData.Rows)
                {
                    string strLogLine = string.Empty;
                    int colIDX = 0;
                    foreach (DataColumn objDC in dtErrorLogData.Columns)
                    {
                        string ColName = objDC.ColumnName.ToString();
                        string ColValue = objDR[objDC.ColumnName].ToString().Trim();
                        // Each error row becomes one line of Column=Value pairs separated by ", ",
                        // and only the first pair has no separator in front. For example, columns
                        // A and B holding 1 and x give A=1, B=x.
                        if (colIDX == 0)
                        {
                            ColValue = ColName + "=" + ColValue;
                            colIDX = 1;
                        }
                        else
                        {
                            ColValue = ", " + ColName + "=" + ColValue;
                        }
                        strLogLine = strLogLine + ColValue;
                    }
                    objWriter.WriteLine(strLogLine.Trim());
                    objWriter.WriteLine("=================================================================================================");
                }
            }

            objWriter.Flush();
            objWriter.Close();
            // Returns a virtual path with a doubled slash, such as
            // ~/ImportExport//CategoryImportLogFile_….txt. The page links to it, and
            // DeleteErrorLogFile maps it back to disk.
            return FilePath = CURRENT_DIR + "//" + strFileName;

        }
        catch (Exception ex)
        {
            // On any failure the caller receives an empty string and leaves the link hidden.
            FilePath = "";
            BusinessClass.AddErrorLog("ImportCategory > GenerateErrorLogFileForImportData", ex, null);
        }

        return FilePath;
    }

    /// <summary>
    /// Page method that deletes one error log file. It returns "1" when the file is deleted and
    /// "-1" when no user is logged in. It returns an empty string for an empty path, a path outside
    /// ImportExport, a missing file or an exception.
    /// </summary>
    [WebMethod]
    public static string DeleteErrorLogFile(string FilePath)
    {
        string _Result = "";

        try
        {
            BusinessClass bc = new BusinessClass();
            if (bc.CheckUserLoginOrNot())
            {
                if (!string.IsNullOrEmpty(FilePath))
                {
                    // Both paths go through GetFullPath, so ../ segments are resolved before the
                    // prefix check. The base gets exactly one trailing separator, so a sibling
                    // folder such as ImportExport2 does not count as inside ImportExport.
                    string baseDir = Path.GetFullPath(HttpContext.Current.Server.MapPath("~/ImportExport")).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    string fullPath = Path.GetFullPath(HttpContext.Current.Server.MapPath(FilePath));
                    if (fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase) && System.IO.File.Exists(fullPath))
                    {
                        System.IO.File.Delete(fullPath);
                        _Result = "1";
                    }
                }
            }
            else
            {
                _Result = "-1";
            }
        }
        catch (Exception ex)
        {
            _Result = "";
            BusinessClass.AddErrorLog("ImportCategory > DeleteErrorLogFile", ex, null);
        }

        return _Result;
    }
}
