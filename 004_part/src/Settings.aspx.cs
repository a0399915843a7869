/*
 * Backs an admin settings page. The first load shows the user name and the value of the
 * SysLogFilePath system flag, and three static page methods change the user name, the password and
 * the log folder. Each page method runs the business login check first and answers "-1" when it
 * fails. Otherwise it answers "1" on success and "" when the update is refused or throws; only the
 * thrown case is logged. The account to change is found through the "UserName" session value. The
 * log path is saved only for a folder that exists on the server; otherwise the answer is "2".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Caching;
using System.Web.Profile;
using System.Web.Security;
using System.Web.Services;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

/// <summary>
/// IRequiresSessionState makes session state available to the static page methods, which read and
/// write Session["UserName"].
/// </summary>
public class Admin_Pages_Settings : global::BaseLogic.AdminBaseClass, System.Web.SessionState.IRequiresSessionState {
    
    protected global::System.Web.UI.WebControls.TextBox txtLogFilePath;
    
    protected global::System.Web.UI.WebControls.RequiredFieldValidator RFVLogFilePath;
    
    protected global::System.Web.UI.WebControls.TextBox txtUserName;
    
    protected global::System.Web.UI.WebControls.RequiredFieldValidator RFVUserName;
    
    protected global::System.Web.UI.WebControls.TextBox txtPassword;
    
    protected global::System.Web.UI.WebControls.RequiredFieldValidator RFVPassword;
    
    /// <summary>
    /// Fills the form only on the first request; errors are logged and the page still renders.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e) {
        try {
            if (!IsPostBack) {
                FillSettingDetails();
            }
        } catch (Exception ex) {
            BusinessLogic.BusinessClass.AddErrorLog(MethodBase.GetCurrentMethod().Name, ex, null);
        }
    }
    
    /// <summary>
    /// Fills txtUserName from the first row of the lookup keyed by the page's UserName. Fills
    /// txtLogFilePath from the SysLogFilePath flag in SystemFlagList, matched after trimming and
    /// ignoring case.
    /// </summary>
    private void FillSettingDetails() {
        try {
            DataTable userDetails = BC.GetUserLoginDetailsByUserName(UserName);
            if (userDetails != null && userDetails.Rows.Count > 0) {
                // Only the first matching row is used; a null or empty table leaves the box at its
                // markup value.
                txtUserName.Text = userDetails.Rows[0]["UserName"].ToString().Trim();
            }
            // The box is cleared first, so it ends up empty when the flag list is empty, the flag
            // is missing or its value is empty.
            txtLogFilePath.Text = "";
            if (SystemFlagList != null && SystemFlagList.Count > 0) {
                // Both sides are lower-cased and the stored name is trimmed, so " syslogfilepath"
                // also matches.
                SystemFlag logPathFlag = SystemFlagList.Where(f => f.SystemFlagName.Trim().ToLower() == "SysLogFilePath".ToLower()).FirstOrDefault();
                if (logPathFlag != null && !string.IsNullOrEmpty(logPathFlag.Value)) {
                    txtLogFilePath.Text = logPathFlag.Value.Trim();
                }
            }
        } catch (Exception ex) {
            BusinessLogic.BusinessClass.AddErrorLog(MethodBase.GetCurrentMethod().Name, ex, null);
        }
    }
    
    /// <summary>
    /// Renames the logged-in account. Session["UserName"] names the account to rename; a missing
    /// session value throws and the method returns "" after logging. A false result from the update
    /// also gives "", without a log entry.
    /// </summary>
    [WebMethod]
    public static string UpdateUserName(string UserName) {
        string result = "";
        try {
            BusinessLogic.BusinessClass business = new BusinessLogic.BusinessClass();
            if (business.CheckUserLoginOrNot()) {
                string currentUserName = HttpContext.Current.Session["UserName"].ToString().Trim();
                bool updated = business.UpdateUserName(UserName.Trim(), currentUserName);
                if (updated) {
                    // Keeps the session in step with the stored name, so later calls that read
                    // Session["UserName"] find the renamed account.
                    HttpContext.Current.Session["UserName"] = UserName.Trim();
                    result = "1";
                }
            } else {
                result = "-1";
            }
        } catch (Exception ex) {
            result = "";
            BusinessLogic.BusinessClass.AddErrorLog(MethodBase.GetCurrentMethod().Name, ex, null);
        }
        return result;
    }
    
    /// <summary>
    /// Changes the password of the account named by Session["UserName"]. The password is trimmed
    /// first, so leading and trailing spaces are never stored. Returns "1" only when the update
    /// reports success.
    /// </summary>
    [WebMethod]
    public static string UpdateUserPassword(string Password) {
        string result = "";
        try {
            BusinessLogic.BusinessClass business = new BusinessLogic.BusinessClass();
            if (business.CheckUserLoginOrNot()) {
                string currentUserName = HttpContext.Current.Session["UserName"].ToString().Trim();
                // The second argument is the session user name, which identifies the account to
                // change.
                bool updated = business.UpdateUserPassword(Password.Trim(), currentUserName);
                if (updated) {
                    result = "1";
                }
            } else {
                result = "-1";
            }
        } catch (Exception ex) {
            result = "";
            BusinessLogic.BusinessClass.AddErrorLog(MethodBase.GetCurrentMethod().Name, ex, null);
        }
        return result;
    }
    
    /// <summary>
    /// Saves a new log folder into the SysLogFilePath flag. Returns "2" when the folder does not
    /// exist. Returns "" when the flag list is empty, the flag is missing, the update reports false
    /// or an exception occurs.
    /// </summary>
    [WebMethod]
    public static string UpdateLogFilePath(string LogFilePath) {
        string result = "";
        try {
            BusinessLogic.BusinessClass business = new BusinessLogic.BusinessClass();
            if (business.CheckUserLoginOrNot()) {
                bool directoryExists = false;
                // Directory.Exists already returns false for null, empty or invalid paths. The
                // inner try treats any exception from it the same way, leading to the answer "2".
                try {
                    directoryExists = Directory.Exists(LogFilePath);
                } catch (Exception) {
                    directoryExists = false;
                }
                // Only an existing folder reaches the flag update.
                if (directoryExists) {
                    List<SystemFlag> flags = business.GetSystemFlags();
                    if (flags != null && flags.Count > 0) {
                        // The flag is found in a freshly loaded list, matched on its trimmed,
                        // lower-cased name.
                        SystemFlag logPathFlag = flags.Where(f => f.SystemFlagName.Trim().ToLower() == "SysLogFilePath".ToLower()).FirstOrDefault();
                        if (logPathFlag != null) {
                            bool updated = business.UpdateSystemFlag(logPathFlag.ID, logPathFlag.SystemFlagName, logPathFlag.Title, logPathFlag.FlagGroupID, LogFilePath, logPathFlag.DefaultValue, logPathFlag.DisplayOrder, logPathFlag.IsActive, logPathFlag.IsDelete);
                            if (updated) {
                                // After the store reports success, the Value on the flag object
                                // from that list is updated too.
                                logPathFlag.Value = LogFilePath;
                                result = "1";
                            }
                        }
                    }
                } else {
                    // "2" tells the caller the folder was not found, as distinct from "" for other
                    // failures.
                    result = "2";
                }
            } else {
                result = "-1";
            }
        } catch (Exception ex) {
            result = "";
            BusinessLogic.BusinessClass.AddErrorLog(MethodBase.GetCurrentMethod().Name, ex, null);
        }
        return result;
    }
    
    /// <summary>
    /// Typed view of the request's profile, cast to DefaultProfile.
    /// </summary>
    protected global::System.Web.Profile.DefaultProfile Profile {
        get {
            return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }
    
    /// <summary>
    /// Typed view of the running HttpApplication, cast to the site's global_asax class.
    /// </summary>
    protected global::ASP.global_asax ApplicationInstance {
        get {
            return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
}
