/*
 * Sends a log file as plain text. The FN query value is cut to its bare file name and joined to
 * the Logs folder under the path in the SysLogFilePath system flag. The file is written to the
 * response only if it exists; otherwise the normal page output is left as it is.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using BusinessLogic;
public partial class Admin_Pages_ShowLogFileContent : BaseLogic.AdminBaseClass
{
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!IsPostBack)
            {
                if (Request.QueryString["FN"] != null && !string.IsNullOrEmpty(Request.QueryString["FN"].Trim()))
                {
                    // GetFileName drops any directory part, so ..\x.txt becomes x.txt and only
                    // names inside the Logs folder are looked up.
                    string _FileName = System.IO.Path.GetFileName(Request.QueryString["FN"].Trim());
                    if (SystemFlagList != null && SystemFlagList.Count > 0)
                    {
                        // The flag name is matched trimmed and without regard to case.
                        SystemFlag item = SystemFlagList.Where(x => x.SystemFlagName.Trim().ToLower() == "SysLogFilePath".ToLower()).FirstOrDefault();
                        if (item != null && !string.IsNullOrEmpty(item.Value.Trim()))
                        {
                            string _LogFilePath = item.Value.Trim();
                            if(!string.IsNullOrEmpty(_LogFilePath))
                            {
                                _LogFilePath = _LogFilePath + "\\Logs\\";
                                if (System.IO.File.Exists(_LogFilePath + _FileName))
                                {
                                    Response.Clear();
                                    Response.ClearHeaders();
                                    Response.AddHeader("Content-Type", "text/plain");
                                    Response.WriteFile(_LogFilePath + _FileName);
                                    Response.Flush();
                                    // Response.End ends the request by throwing
                                    // ThreadAbortException, which the empty catch below keeps out
                                    // of the error log.
                                    Response.End();
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (System.Threading.ThreadAbortException)
        {
        }
        catch (Exception ex)
        {
            BusinessLogic.BusinessClass.AddErrorLog("ShowLogFileContent > Page_Load", ex);
        }
    }
}
