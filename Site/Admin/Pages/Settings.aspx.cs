/*
 * Backs the admin settings page. On the first load it fills the user name box from the login table
 * and the log folder box from the cached system flags. Three static web methods, called from the
 * page's script, change the logged-in user's name, the password and the log folder flag. Each
 * checks the login first and answers with a short code: "1" for a saved change, "-1" when nobody
 * is logged in, and "" when the update returned false or threw, with the error written to the
 * error log. UpdateLogFilePath also answers "2" for a folder that does not exist on the server.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using BaseLogic;
using BusinessLogic;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Web.Services;

public partial class Admin_Pages_Settings : AdminBaseClass
{
    protected void Page_Load(object sender, EventArgs e)
    {

        try
        {
            // Filled only on the first GET, so a postback keeps what the user typed.
            if (!IsPostBack)
            {
                FillSettingDetails();

            }
        }
        catch (Exception ex)
        {
            // Errors are logged, not rethrown, so the page still renders with whatever boxes were
            // filled before the failure.
            BusinessClass.AddErrorLog("Settings > Page_Load", ex, null);
        }
    }

    private void FillSettingDetails()
    {
        try
        {
            DataTable dt = BC.GetUserLoginDetailsByUserName(base.UserName);
            if (dt != null && dt.Rows.Count > 0)
            {
                // The box shows the stored spelling of the name from the first matching row; with
                // no row it stays empty.
                txtUserName.Text = dt.Rows[0]["UserName"].ToString().Trim();
            }

            // Fill LogFile Path
            txtLogFilePath.Text = "";
            if (base.SystemFlagList != null && base.SystemFlagList.Count > 0)
            {
                // Matched by trimmed, case-insensitive name; a missing flag or an empty value
                // leaves the box blank as set above.
                SystemFlag objSysFlag = base.SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysLogFilePath".ToLower()).FirstOrDefault();
                if (objSysFlag != null && !string.IsNullOrEmpty(objSysFlag.Value))
                {
                    txtLogFilePath.Text = objSysFlag.Value.ToString().Trim();
                }
            }
        }
        catch (Exception ex)
        {
            BusinessClass.AddErrorLog("Settings > FillSettingDetails", ex, null);
        }
    }

    [WebMethod]
    public static string UpdateUserName(string UserName)
    {
        string _Result = "";

        try
        {
            BusinessClass bc = new BusinessClass();
            if (bc.CheckUserLoginOrNot())
            {
                // The old name from the session is the key for the update; if the session holds no
                // name, ToString throws, the catch runs and the answer is "".
                string UserNameOld = HttpContext.Current.Session["UserName"].ToString().Trim();
                bool isUpdated = bc.UpdateUserName(UserName.Trim(), UserNameOld);
                if (isUpdated)
                {
                    // The session follows the new name so that later calls, such as
                    // UpdateUserPassword, find the renamed row.
                    HttpContext.Current.Session["UserName"] = UserName.Trim();
                    _Result = "1";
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
            BusinessClass.AddErrorLog("Settings > UpdateUserName", ex, null);
        }

        return _Result;
    }

    [WebMethod]
    public static string UpdateUserPassword(string Password)
    {
        string _Result = "";

        try
        {
            BusinessClass bc = new BusinessClass();
            if (bc.CheckUserLoginOrNot())
            {
                string UserName = HttpContext.Current.Session["UserName"].ToString().Trim();
                // The password is trimmed before it is stored, so spaces typed around it are
                // dropped.
                bool isUpdated = bc.UpdateUserPassword(Password.Trim(), UserName);
                if (isUpdated)
                {
                    _Result = "1";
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
            BusinessClass.AddErrorLog("Settings > UpdateUserPassword", ex, null);
        }

        return _Result;
    }

    [WebMethod]
    public static string UpdateLogFilePath(string LogFilePath)
    {
        string _Result = "";

        try
        {
            BusinessClass bc = new BusinessClass();
            if (bc.CheckUserLoginOrNot())
            {
                bool IsDirectoryExists = false;
                // Any exception from the path check counts as a missing folder, so the answer is
                // "2" rather than "".
                try
                {
                    IsDirectoryExists = System.IO.Directory.Exists(LogFilePath);
                }
                catch (Exception)
                {
                    IsDirectoryExists = false;
                }

                if (IsDirectoryExists)
                {

                    // Flags are read fresh from the database, since a static method has no page
                    // instance and so no cached list.
                    List<SystemFlag> FlagList = bc.GetSystemFlags();
                    if (FlagList != null && FlagList.Count > 0)
                    {
                        SystemFlag objSystemFlag = FlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysLogFilePath".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            // Every field of the row is passed back unchanged except Value, which
                            // becomes the new path.
                            bool isupdated = bc.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, LogFilePath, objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                            if (isupdated)
                            {
                                // Keeps the fetched object in step with the database after a
                                // successful write.
                                objSystemFlag.Value = LogFilePath;
                                _Result = "1";
                            }
                        }
                    }


                }
                else
                {
                    _Result = "2";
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
            BusinessClass.AddErrorLog("Settings > UpdateLogFilePath", ex, null);
        }

        return _Result;
    }
}
