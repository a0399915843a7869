using BusinessLogic;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web.UI.WebControls;

/// <summary>
/// This partial class is used to list all the log files.
/// </summary>
public partial class Admin_Pages_Logs : global::BaseLogic.AdminBaseClass
{
    /// <summary>
    /// The IsFirstTimeLoad is used to indicate that the page is loaded first time.
    /// </summary>
    private bool IsFirstTimeLoad = true;

    /// <summary>
    /// The Page_Load event is used to perform all the page load events.
    /// </summary>
    /// <param name="sender">The Page_Load event handler's sender argument is used to refer the sender object of 
    /// Page_Load event.</param>
    /// <param name="e">The Page_Load event handler's e argument is used to refer the event 
    /// arguments of the event(Page_Load).</param>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!IsPostBack)
            {
                // From date
                this.txtFromDate.Text = DateTime.Now.ToString(
                   "dd/MM/yyyy", CultureInfo.InvariantCulture);

                // To date
                this.txtToDate.Text = DateTime.Now.ToString(
                    "dd/MM/yyyy", CultureInfo.InvariantCulture);

                this.txtFromDate.Attributes.Add("readonly", "readonly");
                this.txtToDate.Attributes.Add("readonly", "readonly");

                this.HdfSelected.Value = "All";
                this.FillAllLogFiles("All");
            }
        }
        catch (Exception ex)
        {
            BusinessClass.AddErrorLog("Logs > Page_Load", ex);
        }
    }

    /// <summary>
    /// Page Properties Changing Event
    /// </summary>
    /// <param name="sender">The OnPagePropertiesChanging event handler's sender argument is used to refer the sender object of 
    /// OnPagePropertiesChanging event.</param>
    /// <param name="e">The OnPagePropertiesChanging event handler's e argument is used to refer the event 
    /// arguments of the event(OnPagePropertiesChanging).</param>
    protected void OnPagePropertiesChanging(object sender, PagePropertiesChangingEventArgs e)
    {
        try
        {
            //populate the results passing in new values for StartRowIndex & Page Size
            var pager = (this.LVLogFiles.FindControl("DataPager1") as DataPager);
            pager.SetPageProperties(e.StartRowIndex, e.MaximumRows, false);
            // re-set the page size
            pager.PageSize = 10;
            this.FillAllLogFiles(this.HdfSelected.Value.Trim());
        }
        catch (Exception ex)
        {
            BusinessClass.AddErrorLog("Logs > OnPagePropertiesChanging", ex);
        }
    }

    protected void btnFilters_Click(object sender, EventArgs e)
    {
        try
        {
            this.IsFirstTimeLoad = false;
            this.FillAllLogFiles(this.HdfSelected.Value.Trim());
            //populate the results passing in new values for StartRowIndex & Page Size
            var pager = (this.LVLogFiles.FindControl("DataPager1") as DataPager);
            if (pager != null)
            {
                pager.SetPageProperties(0, pager.PageSize, false);
                // re-set the page size
                pager.PageSize = 10;
            }
        }
        catch (Exception ex)
        {
            BusinessClass.AddErrorLog("Logs > btnFilters_Click", ex);
        }
    }

    /// <summary>
    /// This method is used to fill all log files names.
    /// </summary>
    /// <param name="SelectedFilters">The SelectedFilters specify the filters to be applied to Log files.</param>
    private void FillAllLogFiles(string SelectedFilters)
    {
        try
        {
            if (this.SystemFlagList != null && this.SystemFlagList.Count > 0)
            {
                SystemFlag objSysFlag = this.SystemFlagList.Where(
                    x => x.SystemFlagName.ToString().Trim().ToLower() == "SysLogFilePath".ToLower()).FirstOrDefault();

                string strLogFilePath = "";
                if (objSysFlag != null && !string.IsNullOrEmpty(objSysFlag.Value.ToString().Trim()))
                {
                    // Log file path
                    strLogFilePath = objSysFlag.Value.ToString().Trim();
                }

                if (strLogFilePath != "")
                {
                    // Specify the error log file
                    strLogFilePath = strLogFilePath + "\\Logs";

                    if (Directory.Exists(strLogFilePath))
                    {
                        bool isCategory = false;
                        bool isItem = false;
                        bool isSeller = false;
                        bool isAll = false;

                        // Check whether filters are applied
                        if (!string.IsNullOrEmpty(SelectedFilters))
                        {
                            List<string> filters = SelectedFilters.Split(',').ToList<string>();
                            if (filters != null && filters.Count > 0)
                            {
                                if (filters.Where(x => (x.ToString().Trim().ToLower() == "all")).ToList().Count > 0)
                                {
                                    isAll = true;
                                }
                                else
                                {
                                    // Category files
                                    if (filters.Where(x => (x.ToString().Trim().ToLower() == "category")).ToList().Count > 0)
                                    {
                                        isCategory = true;
                                    }
                                    // Items files
                                    if (filters.Where(x => (x.ToString().Trim().ToLower() == "item")).ToList().Count > 0)
                                    {
                                        isItem = true;
                                    }
                                    // Seller Files
                                    if (filters.Where(x => (x.ToString().Trim().ToLower() == "seller")).ToList().Count > 0)
                                    {
                                        isSeller = true;
                                    }
                                }
                            }
                        }

                        // Get Logs files date filters
                        DateTime FromDate = BC.ConvertToDateTime(this.txtFromDate.Text);
                        DateTime ToDate = BC.ConvertToDateTime(this.txtToDate.Text);

                        // Filtered log files
                        List<FileInfo> lstFilteredLogFiles = new List<FileInfo>();

                        // Apply filters for All files
                        if (isAll)
                        {
                            try
                            {
                                // Get log files
                                lstFilteredLogFiles = new DirectoryInfo(strLogFilePath).
                                        GetFiles("*.*", SearchOption.AllDirectories).ToList().Where(
                        x => x.CreationTime.Date >= FromDate.Date
                         && x.CreationTime.Date <= ToDate.Date).ToList();
                            }
                            catch (Exception ex)
                            {
                                BusinessLogic.BusinessClass.WriteToTextFile(ex.Message.ToString());
                            }
                        }

                        // Apply filters for Category files
                        if (isCategory)
                        {
                            try
                            {
                                // Get log files
                                lstFilteredLogFiles.AddRange(new DirectoryInfo(strLogFilePath).
                                        GetFiles("*.*", SearchOption.AllDirectories).ToList().Where(
                            x => x.CreationTime.Date >= FromDate.Date
                         && x.CreationTime.Date <= ToDate.Date).ToList().Where(
                         x => Path.GetFileName(x.FullName).ToLower().StartsWith("category")).ToList());
                            }
                            catch (Exception ex)
                            {
                                BusinessLogic.BusinessClass.WriteToTextFile(ex.Message.ToString());
                            }
                        }

                        // Apply filters for Item files
                        if (isItem)
                        {
                            try
                            {
                                // Get log files
                                lstFilteredLogFiles.AddRange(new DirectoryInfo(strLogFilePath).
                                        GetFiles("*.*", SearchOption.AllDirectories).ToList().Where(
                         x => x.CreationTime.Date >= FromDate.Date
                          && x.CreationTime.Date <= ToDate.Date).Where(
                          x => Path.GetFileName(x.FullName).ToLower().StartsWith("item")).ToList());
                            }
                            catch (Exception ex)
                            {
                                BusinessLogic.BusinessClass.WriteToTextFile(ex.Message.ToString());
                            }
                        }

                        // Apply filters for Seller files
                        if (isSeller)
                        {
                            try
                            {
                                // Get log files
                                lstFilteredLogFiles.AddRange(new DirectoryInfo(strLogFilePath).
                                    GetFiles("*.*", SearchOption.AllDirectories).ToList().Where(
                        x => x.CreationTime.Date >= FromDate.Date
                         && x.CreationTime.Date <= ToDate.Date).Where(
                         x => Path.GetFileName(x.FullName).ToLower().StartsWith("seller")).ToList());
                            }
                            catch (Exception ex)
                            {
                                BusinessLogic.BusinessClass.WriteToTextFile(ex.Message.ToString());
                            }
                        }

                        List<string> lstLogFileNames = lstFilteredLogFiles.OrderByDescending(x => x.CreationTime).Select(x => Path.GetFileName(x.FullName)).ToList();
                        this.LVLogFiles.DataSource = lstLogFileNames;
                        this.LVLogFiles.DataBind();

                        // Show the no records message
                        Label lblErrorMessage = (Label)this.LVLogFiles.Controls[0].FindControl("lblErrorMessage");
                        if (lblErrorMessage != null)
                        {
                            if (this.IsFirstTimeLoad)
                            {
                                lblErrorMessage.Visible = false;
                            }
                            else if (lstLogFileNames == null || lstLogFileNames.Count <= 0)
                            {
                                lblErrorMessage.Visible = true;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            BusinessClass.AddErrorLog("Logs > FillAllLogFiles", ex);
        }
    }
}
