using BusinessLogic;
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using System.Web.UI.WebControls;

/// <summary>
/// This class is used to show the content of the log file with specified filename.
/// </summary>
public partial class Admin_Pages_ShowLogFileContent : global::BaseLogic.AdminBaseClass
{
    /// <summary>
    /// The Page_Load event is used to perform all the page load events.
    /// </summary>
    /// <param name="sender">The Page_Load event handler's sender argument is used to refer the sender object of Page_Load event.</param>
    /// <param name="e">The Page_Load event handler's e argument is used to refer the event arguments of the event(Page_Load).</param>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!IsPostBack)
            {
                if (Request.QueryString["FN"] != null && !string.IsNullOrEmpty(Request.QueryString["FN"].Trim()))
                {
                    string FileName = Path.GetFileName(Request.QueryString["FN"].Trim());

                    if (this.SystemFlagList != null && this.SystemFlagList.Count > 0)
                    {
                        SystemFlag objSysFlag = this.SystemFlagList.Where(
                            x => x.SystemFlagName.ToString().Trim().ToLower() == "SysLogFilePath".ToLower()).FirstOrDefault();
                        if (objSysFlag != null && !string.IsNullOrEmpty(objSysFlag.Value.ToString().Trim()))
                        {
                            // Log file path
                            string strLogFilePath = objSysFlag.Value.ToString().Trim();

                            if (!string.IsNullOrEmpty(strLogFilePath))
                            {
                                // Specify the file name
                                strLogFilePath = strLogFilePath + "\\Logs\\";
                                if (File.Exists(strLogFilePath + FileName))
                                {
                                    Response.Clear();
                                    Response.ClearHeaders();
                                    Response.AddHeader("Content-Type", "text/plain");
                                    Response.WriteFile(strLogFilePath + FileName);
                                    Response.Flush();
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
            BusinessClass.AddErrorLog("ShowLogFileContent > Page_Load", ex);
        }
    }
}
