/*
 * On first load, finds the system flag named SysLogFilePath, compared case-insensitively, and
 * looks in its ErrorLog subfolder for three fixed text files holding category, item and seller
 * data extraction errors. Each file that exists is read whole and shown in its own div, one log
 * line per visual line; a missing file leaves its div as it was. Any exception is written to the
 * error log.
 */
using BusinessLogic;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;

public partial class Admin_Pages_ShowDataExtractionLogs : global::BaseLogic.AdminBaseClass
{
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!Page.IsPostBack)
            {
                BusinessClass objBusinessClass = new BusinessClass();
                List<SystemFlag> SystemFlagList = objBusinessClass.GetSystemFlags();

                if (SystemFlagList != null && SystemFlagList.Count > 0)
                {
                    // FirstOrDefault takes the first match if several flags share the name, and
                    // gives null if none does.
                    SystemFlag objSysFlag = SystemFlagList.Where(
                        x => x.SystemFlagName.ToString().Trim().ToLower() == "SysLogFilePath".ToLower()).FirstOrDefault();
                    if (objSysFlag != null)
                    {
                        var subPath = objSysFlag.Value.ToString().Trim();
                        if (!string.IsNullOrEmpty(subPath))
                        {
                            // Specify the error log file
                            subPath = subPath + "\\ErrorLog";

                            if (Directory.Exists(subPath))
                            {
                                if (File.Exists(subPath + "\\CategoryDataExtractionErrorLog.txt"))
                                {
                                    List<string> lstLogEntries = File.ReadAllLines(subPath + "\\CategoryDataExtractionErrorLog.txt").ToList();

                                    // Each line is HTML-encoded before joining, so text such as <
                                    // or & in the log shows literally instead of being read as
                                    // markup; an empty file gives an empty div.
                                    this.DivCategory.InnerHtml = String.Join("<br />", lstLogEntries.Select(x => HttpUtility.HtmlEncode(x)));
                                }                                    

                                if (File.Exists(subPath + "\\ItemDataExtractionErrorLog.txt"))
                                {
                                    List<string> lstLogEntries = File.ReadAllLines(subPath + "\\ItemDataExtractionErrorLog.txt").ToList();

                                    this.DivItem.InnerHtml = String.Join("<br />", lstLogEntries.Select(x => HttpUtility.HtmlEncode(x)));
                                }                                    

                                if (File.Exists(subPath + "\\SellerDataExtractionErrorLog.txt"))
                                {
                                    List<string> lstLogEntries = File.ReadAllLines(subPath + "\\SellerDataExtractionErrorLog.txt").ToList();

                                    this.DivSeller.InnerHtml = String.Join("<br />", lstLogEntries.Select(x => HttpUtility.HtmlEncode(x)));
                                }                                    
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            BusinessClass.AddErrorLog("ShowDataExtractionLogs > Page_Load", ex);
        }
    }
}
