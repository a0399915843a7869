/*
 * Sends one log file to the browser as a plain-text attachment on the first request that carries a
 * file name in the FN query value. The folder comes from the SysLogFilePath system flag with a
 * Logs subfolder appended. If the value, the flag or the file is missing, the normal page response
 * goes out instead. Exceptions are logged, not shown.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data;
using System.Linq;
using System.IO;
using BusinessLogic;
using BaseLogic;

public partial class Admin_Pages_DownloadLogFIle : AdminBaseClass
{
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!IsPostBack)
            {
                if (Request.QueryString["FN"] != null && !string.IsNullOrEmpty(Request.QueryString["FN"].Trim()))
                {
                    // GetFileName keeps only the last segment of FN, so any directory parts in the
                    // query value are dropped and the lookup stays within the Logs folder.
                    string FileName = Path.GetFileName(Request.QueryString["FN"].Trim());

                    if (base.SystemFlagList != null && base.SystemFlagList.Count > 0)
                    {
                        // Flag names are trimmed and compared case-insensitively, and the first
                        // match is used.
                        SystemFlag objSysFlag = base.SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysLogFilePath".ToLower()).FirstOrDefault();
                        if (objSysFlag != null && !string.IsNullOrEmpty(objSysFlag.Value.ToString().Trim()))
                        {
                            string LogFilePath = objSysFlag.Value.ToString().Trim();

                            if (!string.IsNullOrEmpty(LogFilePath))
                            {
                                LogFilePath = LogFilePath + "\\Logs\\";

                                if (System.IO.File.Exists(LogFilePath + FileName))
                                {
                                    // Clearing buffered output and headers first keeps page markup
                                    // out of the downloaded file, and Close ends the response
                                    // after the file bytes.
                                    Response.Clear();
                                    Response.ClearHeaders();
                                    Response.ContentType = "text/plain";
                                    Response.AppendHeader("content-disposition", "attachment;filename=" + FileName);
                                    Response.WriteFile(LogFilePath + FileName);
                                    Response.Flush();
                                    Response.Close();
                                }
                            }

                        }
                    }



                }
            }
        }
        catch (Exception ex)
        {
            BusinessClass.AddErrorLog("DownloadLogFile > Page_Load", ex, null);
        }

    }
}
