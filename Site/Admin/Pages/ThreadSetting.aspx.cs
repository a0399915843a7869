using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Script.Services;
using System.Web.Services;
using System.Web.Script.Serialization;
using BusinessLogic;
using System.IO;
/// <summary>
/// SystemFlagList and BC are inherited from AdminBaseClass, and only the instance methods use them.
/// The static WebMethods run without a page instance, so they cannot reach these members and load
/// their own flag list on every call instead.
/// </summary>
public class Admin_Pages_ThreadSetting : BaseLogic.AdminBaseClass, System.Web.SessionState.IRequiresSessionState
{
    #region Controls
    /// <summary>
    /// ASP.NET fills each protected field below from the markup control with the same ID. If a
    /// field is renamed without renaming its control, the field stays null, and its first use in
    /// GetAllThreadSettings throws into that method's catch, which skips the rest of the page
    /// setup.
    /// </summary>
    protected HtmlAnchor ErrorLogMessage;
    protected HtmlAnchor btnDeleteErrorLogFile;
    protected HtmlGenericControl ErrorLogMessageDiv;
    /// <summary>
    /// These are status pairs for one group. The label repeats the group's current status with a
    /// matching color class, and GetAllThreadSettings shows, disables or hides the stop link
    /// depending on that status.
    /// </summary>
    protected Label CategoryPoolStartingCurrentStatus;
    protected LinkButton CategoryPoolStopCurrentStatus;
    protected Label ItemPoolStartingCurrentStatus;
    protected LinkButton ItemPoolStopCurrentStatus;
    protected Label SellerPoolStartingCurrentStatus;
    protected LinkButton SellerPoolStopCurrentStatus;
    /// <summary>
    /// These buttons act on all groups at once. Their state is shown only through the Selected and
    /// disabled CSS classes, which are set from SysAllThreadCurrentStatus.
    /// </summary>
    protected LinkButton AllStart;
    protected LinkButton AllStop;
    protected LinkButton AllPause;
    protected Label lblAllThreadCurrentStatus;
    /// <summary>
    /// Schedule controls: ScheduleEnableStatus shows Enabled or Disabled, ScheduleStatusDiv shows a
    /// one-line summary, and the dropdowns and the time box hold the stored duration, days and
    /// time.
    /// </summary>
    protected Label ScheduleEnableStatus;
    protected HtmlGenericControl ScheduleStatusDiv;
    protected LinkButton ScheduleDisableStatus;
    protected DropDownList ddlScheduleDuration;
    protected DropDownList ddlMonthDay;
    protected DropDownList ddlWeekDay;
    protected TextBox txtScheduleTime;
    protected LinkButton lnkScheduleSave;
    /// <summary>
    /// A single throttle value is shown for all groups. It is read from the first thread JSON entry
    /// that has one.
    /// </summary>
    protected HtmlGenericControl CurrentThrottingTimeStatusDiv;
    protected TextBox txtThrottingTime;
    protected LinkButton lnkSaveThrottingTime;
    /// <summary>
    /// These are the category group controls; the item and seller groups below repeat the same
    /// layout. The thread-count box and its add link are enabled only while the group status is
    /// Stopped.
    /// </summary>
    protected Label lblCategoryThreadCurrentStatus;
    protected LinkButton CategoryStart;
    protected LinkButton CategoryStop;
    protected LinkButton CategoryPause;
    protected TextBox txtCategoryNumberOfThread;
    protected LinkButton lnkAddCategoryNumberOfThread;
    protected HtmlGenericControl CategoryThreadsDiv;
    protected Label lblItemThreadCurrentStatus;
    protected LinkButton ItemStart;
    protected LinkButton ItemStop;
    protected LinkButton ItemPause;
    protected TextBox txtItemNumberOfThread;
    protected LinkButton lnkAddItemNumberOfThread;
    protected HtmlGenericControl ItemThreadsDiv;
    protected Label lblSellerThreadCurrentStatus;
    protected LinkButton SellerStart;
    protected LinkButton SellerStop;
    protected LinkButton SellerPause;
    protected TextBox txtSellerNumberOfThread;
    protected LinkButton lnkAddSellerNumberOfThread;
    protected HtmlGenericControl SellerThreadsDiv;
    protected HtmlGenericControl StatusMessage;
    #endregion Controls

    /// <summary>
    /// Runs on every request. Settings are loaded only on the first, non-postback request, so on
    /// postbacks the controls keep the values restored from view state.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // The message is cleared on every request so that text set during an earlier request
            // is not shown again.
            StatusMessage.InnerHtml = "";
            if (!IsPostBack)
            {
                GetAllThreadSettings();
            }
        }
        catch (Exception ex)
        {

            // Errors are logged and not rethrown. The page still renders, with whatever controls
            // were filled before the failure.
            BusinessClass.AddErrorLog("ThreadSetting > Page_Load", ex, null);
        }
    }

    /// <summary>
    /// Maps a day name to DayOfWeek by comparing lower-cased text with the English enum names; for
    /// example "FRIDAY" or "friday" gives Friday. Spaces are not trimmed, so " Monday" and any
    /// other unmatched text return null. A null argument makes ToLower throw, which is logged and
    /// also returns null. The only caller, UpdateSchedule, casts the result to DayOfWeek, so a null
    /// ends that call with an empty result.
    /// </summary>
    private static Nullable<DayOfWeek> GetDayOfWeek(string SelectedDayOfWeek)
    {
        try
        {
            if (SelectedDayOfWeek.ToLower() == DayOfWeek.Sunday.ToString().ToLower())
            {
                return DayOfWeek.Sunday;
            }
            if (SelectedDayOfWeek.ToLower() == DayOfWeek.Monday.ToString().ToLower())
            {
                return DayOfWeek.Monday;
            }
            if (SelectedDayOfWeek.ToLower() == DayOfWeek.Tuesday.ToString().ToLower())
            {
                return DayOfWeek.Tuesday;
            }
            if (SelectedDayOfWeek.ToLower() == DayOfWeek.Wednesday.ToString().ToLower())
            {
                return DayOfWeek.Wednesday;
            }
            if (SelectedDayOfWeek.ToLower() == DayOfWeek.Thursday.ToString().ToLower())
            {
                return DayOfWeek.Thursday;
            }
            if (SelectedDayOfWeek.ToLower() == DayOfWeek.Friday.ToString().ToLower())
            {
                return DayOfWeek.Friday;
            }
            if (SelectedDayOfWeek.ToLower() == DayOfWeek.Saturday.ToString().ToLower())
            {
                return DayOfWeek.Saturday;
            }
        }
        catch (Exception ex)
        {
            BusinessClass.AddErrorLog("ThreadSetting > GetDayOfWeek", ex, null);
        }
        return null;
    }

    /// <summary>
    /// Fills every control from one snapshot of the flags. The sections run in a fixed order:
    /// schedule and throttle values first, then the all-groups buttons, then the category, item and
    /// seller sections, each ending with its *DynamicThread helper. All sections share one try
    /// block. The first exception, such as invalid JSON or a dropdown value not in its list,
    /// therefore skips every later section, and those controls keep their markup state.
    /// </summary>
    private void GetAllThreadSettings()
    {
        try
        {
            // The list is stored in the inherited SystemFlagList rather than a local variable
            // because CategoryDynamicThread, ItemDynamicThread and SellerDynamicThread read that
            // same list. They must therefore run after this assignment.
            SystemFlagList = BC.GetSystemFlags();
            // When there are no flags, the schedule and throttle controls keep their markup
            // values. The button-reset steps that follow this block still run.
            if (SystemFlagList != null && SystemFlagList.Count > 0)
            {
                SystemFlag objCurrentSystemFlag = null;

                #region Schedule Time
                // A flag is found by lower-casing and trimming its stored name and comparing that
                // with the lower-cased literal. If several flags share a name, FirstOrDefault
                // takes the first one. A flag with a null name makes this lambda throw.
                objCurrentSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysScheduleRoutineStartTime".ToLower()).FirstOrDefault();
                if (objCurrentSystemFlag != null)
                {
                    // An empty or blank value clears the box, the same as a missing flag does.
                    if (!string.IsNullOrEmpty(objCurrentSystemFlag.Value.ToString().Trim()))
                    {
                        txtScheduleTime.Text = objCurrentSystemFlag.Value.ToString().Trim();
                    }
                    else
                    {
                        txtScheduleTime.Text = string.Empty;
                    }
                }
                else
                {
                    txtScheduleTime.Text = string.Empty;
                }
                #endregion

                #region Duration Of Schedule
                objCurrentSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysScheduleRoutineDuration".ToLower()).FirstOrDefault();
                if (objCurrentSystemFlag != null)
                {
                    if (!string.IsNullOrEmpty(objCurrentSystemFlag.Value.ToString().Trim()))
                    {
                        // Setting SelectedValue to text that matches no item of a filled
                        // DropDownList throws ArgumentOutOfRangeException, which jumps to the
                        // catch and skips all later setup. An empty or missing flag selects the
                        // first item instead.
                        ddlScheduleDuration.SelectedValue = objCurrentSystemFlag.Value.ToString().Trim();
                    }
                    else
                    {
                        ddlScheduleDuration.SelectedIndex = 0;
                    }
                }
                else
                {
                    ddlScheduleDuration.SelectedIndex = 0;
                }
                #endregion

                // Kept for the schedule summary at the end of the next block. It stays empty when
                // no month day is stored.
                string SysScheduleMonthDay = "";
                #region Monthly Schedule Day
                objCurrentSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysScheduleMonthDay".ToLower()).FirstOrDefault();
                if (objCurrentSystemFlag != null)
                {
                    if (!string.IsNullOrEmpty(objCurrentSystemFlag.Value.ToString().Trim()))
                    {
                        ddlMonthDay.SelectedValue = objCurrentSystemFlag.Value.ToString().Trim();
                        SysScheduleMonthDay = objCurrentSystemFlag.Value.ToString().Trim();
                        // Removing the inline display rule makes the dropdown visible only when a
                        // month day is stored. Otherwise its visibility is left as the markup sets
                        // it.
                        ddlMonthDay.Attributes.CssStyle.Remove("display");
                    }
                    else
                    {
                        ddlMonthDay.SelectedIndex = 0;
                    }
                }
                else
                {
                    ddlMonthDay.SelectedIndex = 0;
                }
                #endregion

                // Handled the same way as the month day: the value is remembered for the summary,
                // and the week-day dropdown is made visible only when a value exists.
                string SysScheduleWeekDay = "";
                #region Weekly Schedule Day
                objCurrentSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysScheduleWeekDay".ToLower()).FirstOrDefault();
                if (objCurrentSystemFlag != null)
                {
                    if (!string.IsNullOrEmpty(objCurrentSystemFlag.Value.ToString().Trim()))
                    {
                        ddlWeekDay.SelectedValue = objCurrentSystemFlag.Value.ToString().Trim();
                        SysScheduleWeekDay = objCurrentSystemFlag.Value.ToString().Trim();
                        ddlWeekDay.Attributes.CssStyle.Remove("display");
                    }
                    else
                    {
                        ddlWeekDay.SelectedIndex = 0;
                    }
                }
                else
                {
                    ddlWeekDay.SelectedIndex = 0;
                }
                #endregion

                #region Schedule Duration Status
                // The schedule controls start from the Disabled state: the summary is cleared, old
                // Enable and Disable classes are stripped, and the stop link is hidden. Only an
                // SysScheduleIsActive value that parses as true switches them to Enabled, so a
                // missing or empty flag shows Disabled.
                ScheduleStatusDiv.InnerHtml = "";
                // Class words are removed by plain substring replacement. Any other class on this
                // label that contains Enable or Disable would be cut as well.
                ScheduleEnableStatus.CssClass = ScheduleEnableStatus.CssClass.Replace("Enable", "");
                ScheduleEnableStatus.CssClass = ScheduleEnableStatus.CssClass.Replace("Disable", "");

                ScheduleDisableStatus.Attributes.CssStyle.Add("display", "none");

                ScheduleEnableStatus.Text = "Disabled";
                ScheduleEnableStatus.CssClass = ScheduleEnableStatus.CssClass + " Disable";

                objCurrentSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysScheduleIsActive".ToLower()).FirstOrDefault();

                if (objCurrentSystemFlag != null && !string.IsNullOrEmpty(objCurrentSystemFlag.Value.ToString().Trim()))
                {
                    // Convert.ToBoolean accepts True or False in any case, with surrounding
                    // spaces. Any other text throws FormatException into the method's catch.
                    // UpdateSchedule stores ScheduleActive.ToString(), which gives True or False.
                    if (Convert.ToBoolean(objCurrentSystemFlag.Value.ToString().Trim()))
                    {
                        ScheduleDisableStatus.Attributes.CssStyle.Add("display", "inline-block");

                        ScheduleEnableStatus.CssClass = ScheduleEnableStatus.CssClass.Replace("Disable", "") + " Enable";
                        ScheduleEnableStatus.Text = "Enabled";
                        // The summary is built from the stored values. For example, duration
                        // Weekly, no month day, week day Monday and time 10:30 give "Weekly
                        // Monday  at  10:30". Both day values appear when both are stored, because
                        // UpdateSchedule saves both whatever the duration.
                        ScheduleStatusDiv.InnerHtml = ddlScheduleDuration.SelectedItem.Value.ToString() + " " + SysScheduleMonthDay + "  " + SysScheduleWeekDay + "  at  " + txtScheduleTime.Text.ToString();
                    }
                    else
                    {
                        // When the flag is False, the stop link stays hidden by the earlier
                        // display:none rule and also gets the ActiveClass and disabled classes.
                        ScheduleDisableStatus.CssClass = ScheduleDisableStatus.CssClass + " ActiveClass disabled";
                    }
                }


                #endregion

                #region Throtting Time
                // One throttle value is shown for all groups: the first non-empty NumberOfTime in
                // the category JSON, else in the item JSON, else in the seller JSON.
                // UpdateThrottingTime writes the same value into every thread, so normally any
                // thread gives the same number. After ChangeThrottleValue the values can differ,
                // and then only the first one found is shown.
                string ThrottlingTime = "";
                #region Category Throtting Time
                objCurrentSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfCategoryThreadJson".ToLower()).FirstOrDefault();
                if (objCurrentSystemFlag != null && !string.IsNullOrEmpty(objCurrentSystemFlag.Value))
                {
                    JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                    // JavaScriptSerializer maps the stored text onto ThreadJSON objects by
                    // property name. Text that is not valid JSON for this type throws, which skips
                    // every later section of this method.
                    List<ThreadJSON> lstThreadJSON = (List<ThreadJSON>)jsSerializer.Deserialize(objCurrentSystemFlag.Value.ToString().Trim(), typeof(List<ThreadJSON>));
                    if (lstThreadJSON != null && lstThreadJSON.Count > 0)
                    {
                        foreach (ThreadJSON objThreadJSON in lstThreadJSON)
                        {
                            if (!string.IsNullOrEmpty(objThreadJSON.NumberOfTime))
                            {
                                ThrottlingTime = objThreadJSON.NumberOfTime;
                                break;
                            }
                        }
                    }
                }
                #endregion

                #region Item Throtting Time
                // The item list is read only while no value has been found in the category list,
                // and the seller list below follows the same rule.
                if (string.IsNullOrEmpty(ThrottlingTime))
                {
                    objCurrentSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfItemThreadJson".ToLower()).FirstOrDefault();
                    if (objCurrentSystemFlag != null && !string.IsNullOrEmpty(objCurrentSystemFlag.Value))
                    {
                        JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                        List<ThreadJSON> lstThreadJSON = (List<ThreadJSON>)jsSerializer.Deserialize(objCurrentSystemFlag.Value.ToString().Trim(), typeof(List<ThreadJSON>));
                        if (lstThreadJSON != null && lstThreadJSON.Count > 0)
                        {
                            foreach (ThreadJSON objThreadJSON in lstThreadJSON)
                            {
                                if (!string.IsNullOrEmpty(objThreadJSON.NumberOfTime))
                                {
                                    ThrottlingTime = objThreadJSON.NumberOfTime;
                                    break;
                                }
                            }
                        }
                    }
                }
                #endregion

                #region Seller Throtting Time
                if (string.IsNullOrEmpty(ThrottlingTime))
                {
                    objCurrentSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfSellerThreadJson".ToLower()).FirstOrDefault();
                    if (objCurrentSystemFlag != null && !string.IsNullOrEmpty(objCurrentSystemFlag.Value))
                    {
                        JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                        List<ThreadJSON> lstThreadJSON = (List<ThreadJSON>)jsSerializer.Deserialize(objCurrentSystemFlag.Value.ToString().Trim(), typeof(List<ThreadJSON>));
                        if (lstThreadJSON != null && lstThreadJSON.Count > 0)
                        {
                            foreach (ThreadJSON objThreadJSON in lstThreadJSON)
                            {
                                if (!string.IsNullOrEmpty(objThreadJSON.NumberOfTime))
                                {
                                    ThrottlingTime = objThreadJSON.NumberOfTime;
                                    break;
                                }
                            }
                        }
                    }
                }
                #endregion

                // Left empty when no group has a thread with a throttle value.
                txtThrottingTime.Text = ThrottlingTime;
                
                CurrentThrottingTimeStatusDiv.InnerHtml = "";
                if (!string.IsNullOrEmpty(ThrottlingTime))
                {
                    // For example, a stored 30 is shown as "30 (seconds)".
                    CurrentThrottingTimeStatusDiv.InnerHtml = ThrottlingTime + " (seconds)";
                }

                #endregion
            }

            #region Remove Status Class
            // The button classes are reset before any status is applied. This runs even when no
            // flags were found, so the buttons start with neither class.
            AllStart.CssClass = AllStart.CssClass.Replace("Selected", "");
            AllStop.CssClass = AllStop.CssClass.Replace("Selected", "");
            AllPause.CssClass = AllPause.CssClass.Replace("Selected", "");

            AllStart.CssClass = AllStart.CssClass.Replace("disabled", "");
            AllStop.CssClass = AllStop.CssClass.Replace("disabled", "");
            AllPause.CssClass = AllPause.CssClass.Replace("disabled", "");
            #endregion

            #region All Thread Start Stop
            // The list is checked again here because the reset above runs unconditionally, while
            // the status rules need the flags.
            if (SystemFlagList != null && SystemFlagList.Count > 0)
            {
                SystemFlag objCurrentSystemFlag = null;

                string SysAllThreadCurrentStatus = "";
                // SysAllThreadCurrentStatus drives both the label text and the button classes. An
                // empty or missing value shows an empty label and leaves all three buttons
                // enabled.
                objCurrentSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysAllThreadCurrentStatus".ToLower()).FirstOrDefault();
                if (objCurrentSystemFlag != null)
                {
                    if (!string.IsNullOrEmpty(objCurrentSystemFlag.Value.ToString().Trim()))
                    {
                        lblAllThreadCurrentStatus.Text = objCurrentSystemFlag.Value.ToString().Trim();
                        SysAllThreadCurrentStatus = objCurrentSystemFlag.Value.ToString().Trim();
                    }
                    else
                    {
                        lblAllThreadCurrentStatus.Text = string.Empty;
                    }
                }
                else
                {
                    lblAllThreadCurrentStatus.Text = string.Empty;
                }

                if (!string.IsNullOrEmpty(SysAllThreadCurrentStatus.Trim()))
                {
                    // Starting or Running: Start is marked Selected and disabled so it cannot be
                    // pressed again, while Stop and Pause stay usable. Status text is compared in
                    // lower case with the ThreadStatus enum names.
                    if (SysAllThreadCurrentStatus.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Starting.ToString().Trim().ToLower() || SysAllThreadCurrentStatus.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Running.ToString().Trim().ToLower())
                    {
                        AllStart.CssClass = AllStart.CssClass + " Selected";
                        AllStart.CssClass = AllStart.CssClass + " disabled";

                        AllStop.CssClass = AllStop.CssClass.Replace("disabled", "");
                        AllPause.CssClass = AllPause.CssClass.Replace("disabled", "");
                    }
                    else if (SysAllThreadCurrentStatus.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Stopping.ToString().Trim().ToLower())
                    {
                        AllStop.CssClass = AllStop.CssClass + " Selected";
                        AllStop.CssClass = AllStop.CssClass + " disabled";

                        AllStart.CssClass = AllStart.CssClass + " disabled";
                        AllPause.CssClass = AllPause.CssClass + " disabled";
                    }
                    else if (SysAllThreadCurrentStatus.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Stopped.ToString().Trim().ToLower())
                    {
                        AllStart.CssClass = AllStart.CssClass.Replace("disabled", "");
                        AllStop.CssClass = AllStop.CssClass.Replace("disabled", "");
                        AllPause.CssClass = AllPause.CssClass.Replace("disabled", "");
                    }
                }
            }

            #endregion

            #region Category Start Stop
            #region Remove Status Class
            CategoryStart.CssClass = CategoryStart.CssClass.Replace("Selected", "");
            CategoryStop.CssClass = CategoryStop.CssClass.Replace("Selected", "");
            CategoryPause.CssClass = CategoryPause.CssClass.Replace("Selected", "");

            CategoryStart.CssClass = CategoryStart.CssClass.Replace("disabled", "");
            CategoryStop.CssClass = CategoryStop.CssClass.Replace("disabled", "");
            CategoryPause.CssClass = CategoryPause.CssClass.Replace("disabled", "");

            #endregion
            // The group's stop link starts out visible. The steps below disable it for Stopping,
            // and for Stopped they also hide it.
            CategoryPoolStopCurrentStatus.Attributes.CssStyle.Add("display", "inline-block");

            if (SystemFlagList != null && SystemFlagList.Count > 0)
            {
                SystemFlag objCurrentSystemFlag = null;


                string SysCategoryScheduleRoutineCurrentStatus = "";
                objCurrentSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysCategoryScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                if (objCurrentSystemFlag != null)
                {
                    if (!string.IsNullOrEmpty(objCurrentSystemFlag.Value.ToString().Trim()))
                    {
                        lblCategoryThreadCurrentStatus.Text = objCurrentSystemFlag.Value.ToString().Trim();
                        // The same status is written to both the section label and the pool label,
                        // and both receive one shared color class, so they always agree.
                        CategoryPoolStartingCurrentStatus.Text = objCurrentSystemFlag.Value.ToString().Trim();
                        SysCategoryScheduleRoutineCurrentStatus = objCurrentSystemFlag.Value.ToString().Trim();
                    }
                    else
                    {
                        lblCategoryThreadCurrentStatus.Text = string.Empty;
                        CategoryPoolStartingCurrentStatus.Text = string.Empty;
                    }
                }
                else
                {
                    lblCategoryThreadCurrentStatus.Text = string.Empty;
                    CategoryPoolStartingCurrentStatus.Text = string.Empty;
                }

                // The color class is the enum name that matches the status; for example "running"
                // gives Running. RemoveColorClass first strips any earlier status class so that
                // only one remains. An unknown status appends only a space.
                string ColorClass = GetColorClassByStatus(lblCategoryThreadCurrentStatus.Text);

                RemoveColorClass(lblCategoryThreadCurrentStatus);
                lblCategoryThreadCurrentStatus.CssClass = lblCategoryThreadCurrentStatus.CssClass + " " + ColorClass;

                RemoveColorClass(CategoryPoolStartingCurrentStatus);
                CategoryPoolStartingCurrentStatus.CssClass = CategoryPoolStartingCurrentStatus.CssClass + " " + ColorClass;

                // Stopping and Stopped both disable the stop link, but only Stopped also hides it.
                // A stop in progress is therefore still shown, but cannot be used.
                if (lblCategoryThreadCurrentStatus.Text.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Stopped.ToString().Trim().ToLower() || lblCategoryThreadCurrentStatus.Text.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Stopping.ToString().Trim().ToLower())
                {
                    CategoryPoolStopCurrentStatus.CssClass = CategoryPoolStopCurrentStatus.CssClass + " disabled";
                    if (lblCategoryThreadCurrentStatus.Text.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Stopped.ToString().Trim().ToLower())
                    {
                        CategoryPoolStopCurrentStatus.Attributes.CssStyle.Add("display", "none");
                    }
                }

                // An empty status applies none of the rules below. The buttons stay enabled, and
                // the thread-count box and add link keep their markup state.
                if (!string.IsNullOrEmpty(SysCategoryScheduleRoutineCurrentStatus.Trim()))
                {
                    if (SysCategoryScheduleRoutineCurrentStatus.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Starting.ToString().Trim().ToLower() || SysCategoryScheduleRoutineCurrentStatus.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Running.ToString().Trim().ToLower())
                    {
                        CategoryStart.CssClass = CategoryStart.CssClass + " Selected";
                        CategoryStart.CssClass = CategoryStart.CssClass + " disabled";

                        CategoryStop.CssClass = CategoryStop.CssClass.Replace("disabled", "");
                        CategoryPause.CssClass = CategoryPause.CssClass.Replace("disabled", "");
                    }
                    else if (SysCategoryScheduleRoutineCurrentStatus.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Stopping.ToString().Trim().ToLower())
                    {
                        CategoryStop.CssClass = CategoryStop.CssClass + " Selected";
                        CategoryStop.CssClass = CategoryStop.CssClass + " disabled";

                        CategoryStart.CssClass = CategoryStart.CssClass + " disabled";
                        CategoryPause.CssClass = CategoryPause.CssClass + " disabled";
                    }
                    else if (SysCategoryScheduleRoutineCurrentStatus.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Stopped.ToString().Trim().ToLower())
                    {
                        CategoryStart.CssClass = CategoryStart.CssClass.Replace("disabled", "");
                        CategoryStop.CssClass = CategoryStop.CssClass.Replace("disabled", "");
                        CategoryPause.CssClass = CategoryPause.CssClass.Replace("disabled", "");
                        // Only a Stopped group may receive a new thread count: the box loses its
                        // disabled attribute and the add link loses its disabled class. Every
                        // other non-empty status disables both in the next step.
                        txtCategoryNumberOfThread.Attributes.Remove("disabled");
                        lnkAddCategoryNumberOfThread.CssClass = lnkAddCategoryNumberOfThread.CssClass.Replace("disabled", "");
                    }

                    if (SysCategoryScheduleRoutineCurrentStatus.ToString().Trim().ToLower() != BusinessClass.ThreadStatus.Stopped.ToString().Trim().ToLower())
                    {
                        txtCategoryNumberOfThread.Attributes.Add("disabled", "disabled");

                        lnkAddCategoryNumberOfThread.CssClass = lnkAddCategoryNumberOfThread.CssClass + " disabled";
                    }
                }


                string SysManuallyCategoryThreadOperation = "";
                objCurrentSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysManuallyCategoryThreadOperation".ToLower()).FirstOrDefault();

                if (objCurrentSystemFlag != null && !string.IsNullOrEmpty(objCurrentSystemFlag.Value.ToString().Trim()))
                {
                    SysManuallyCategoryThreadOperation = objCurrentSystemFlag.Value.ToString().Trim();
                }


                // Runs last in this section because it reads SystemFlagList again to fill the
                // thread count and render one row per thread.
                CategoryDynamicThread();
            }

            #endregion

            #region Item Start Stop
            #region Remove Status Class
            // The item section repeats the category section's steps and rules, using the Item
            // controls and the SysItemScheduleRoutineCurrentStatus flag.
            ItemStart.CssClass = ItemStart.CssClass.Replace("Selected", "");
            ItemStop.CssClass = ItemStop.CssClass.Replace("Selected", "");
            ItemPause.CssClass = ItemPause.CssClass.Replace("Selected", "");

            ItemStart.CssClass = ItemStart.CssClass.Replace("disabled", "");
            ItemStop.CssClass = ItemStop.CssClass.Replace("disabled", "");
            ItemPause.CssClass = ItemPause.CssClass.Replace("disabled", "");
            #endregion
            ItemPoolStopCurrentStatus.Attributes.CssStyle.Add("display", "inline-block");
            if (SystemFlagList != null && SystemFlagList.Count > 0)
            {
                SystemFlag objCurrentSystemFlag = null;


                string SysItemScheduleRoutineCurrentStatus = "";
                objCurrentSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysItemScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                if (objCurrentSystemFlag != null)
                {
                    if (!string.IsNullOrEmpty(objCurrentSystemFlag.Value.ToString().Trim()))
                    {
                        lblItemThreadCurrentStatus.Text = objCurrentSystemFlag.Value.ToString().Trim();
                        ItemPoolStartingCurrentStatus.Text = objCurrentSystemFlag.Value.ToString().Trim();
                        SysItemScheduleRoutineCurrentStatus = objCurrentSystemFlag.Value.ToString().Trim();
                    }
                    else
                    {
                        lblItemThreadCurrentStatus.Text = string.Empty;
                        ItemPoolStartingCurrentStatus.Text = string.Empty;
                    }
                }
                else
                {
                    lblItemThreadCurrentStatus.Text = string.Empty;
                    ItemPoolStartingCurrentStatus.Text = string.Empty;
                }

                string ColorClass = GetColorClassByStatus(lblItemThreadCurrentStatus.Text);

                RemoveColorClass(lblItemThreadCurrentStatus);
                lblItemThreadCurrentStatus.CssClass = lblItemThreadCurrentStatus.CssClass + " " + ColorClass;

                RemoveColorClass(ItemPoolStartingCurrentStatus);
                ItemPoolStartingCurrentStatus.CssClass = ItemPoolStartingCurrentStatus.CssClass + " " + ColorClass;

                if (lblItemThreadCurrentStatus.Text.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Stopped.ToString().Trim().ToLower() || lblItemThreadCurrentStatus.Text.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Stopping.ToString().Trim().ToLower())
                {
                    ItemPoolStopCurrentStatus.CssClass = ItemPoolStopCurrentStatus.CssClass + " disabled";
                    if (lblItemThreadCurrentStatus.Text.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Stopped.ToString().Trim().ToLower())
                    {
                        ItemPoolStopCurrentStatus.Attributes.CssStyle.Add("display", "none");
                    }
                }

                if (!string.IsNullOrEmpty(SysItemScheduleRoutineCurrentStatus.Trim()))
                {
                    if (SysItemScheduleRoutineCurrentStatus.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Starting.ToString().Trim().ToLower() || SysItemScheduleRoutineCurrentStatus.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Running.ToString().Trim().ToLower())
                    {
                        ItemStart.CssClass = ItemStart.CssClass + " Selected";
                        ItemStart.CssClass = ItemStart.CssClass + " disabled";

                        ItemStop.CssClass = ItemStop.CssClass.Replace("disabled", "");
                        ItemPause.CssClass = ItemPause.CssClass.Replace("disabled", "");
                    }
                    else if (SysItemScheduleRoutineCurrentStatus.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Stopping.ToString().Trim().ToLower())
                    {
                        ItemStop.CssClass = ItemStop.CssClass + " Selected";
                        ItemStop.CssClass = ItemStop.CssClass + " disabled";

                        ItemStart.CssClass = ItemStart.CssClass + " disabled";
                        ItemPause.CssClass = ItemPause.CssClass + " disabled";
                    }
                    else if (SysItemScheduleRoutineCurrentStatus.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Stopped.ToString().Trim().ToLower())
                    {
                        ItemStart.CssClass = ItemStart.CssClass.Replace("disabled", "");
                        ItemStop.CssClass = ItemStop.CssClass.Replace("disabled", "");
                        ItemPause.CssClass = ItemPause.CssClass.Replace("disabled", "");
                        txtItemNumberOfThread.Attributes.Remove("disabled");
                        lnkAddItemNumberOfThread.CssClass = lnkAddItemNumberOfThread.CssClass.Replace("disabled", "");
                    }

                    if (SysItemScheduleRoutineCurrentStatus.ToString().Trim().ToLower() != BusinessClass.ThreadStatus.Stopped.ToString().Trim().ToLower())
                    {
                        txtItemNumberOfThread.Attributes.Add("disabled", "disabled");
                        lnkAddItemNumberOfThread.CssClass = lnkAddItemNumberOfThread.CssClass + " disabled";
                    }
                }


                string SysManuallyItemThreadOperation = "";
                objCurrentSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysManuallyItemThreadOperation".ToLower()).FirstOrDefault();

                if (objCurrentSystemFlag != null && !string.IsNullOrEmpty(objCurrentSystemFlag.Value.ToString().Trim()))
                {
                    SysManuallyItemThreadOperation = objCurrentSystemFlag.Value.ToString().Trim();
                }

                // Called last in this section for the same reason as CategoryDynamicThread.
                ItemDynamicThread();
            }
            #endregion

            #region Seller Start Stop
            #region Remove Status Class
            // The seller section repeats the category section's steps and rules, using the Seller
            // controls and the SysSellerScheduleRoutineCurrentStatus flag.
            SellerStart.CssClass = SellerStart.CssClass.Replace("Selected", "");
            SellerStop.CssClass = SellerStop.CssClass.Replace("Selected", "");
            SellerPause.CssClass = SellerPause.CssClass.Replace("Selected", "");

            SellerStart.CssClass = SellerStart.CssClass.Replace("disabled", "");
            SellerStop.CssClass = SellerStop.CssClass.Replace("disabled", "");
            SellerPause.CssClass = SellerPause.CssClass.Replace("disabled", "");
            #endregion
            SellerPoolStopCurrentStatus.Attributes.CssStyle.Add("display", "inline-block");
            if (SystemFlagList != null && SystemFlagList.Count > 0)
            {
                SystemFlag objCurrentSystemFlag = null;


                string SysSellerScheduleRoutineCurrentStatus = "";
                objCurrentSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysSellerScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                if (objCurrentSystemFlag != null)
                {
                    if (!string.IsNullOrEmpty(objCurrentSystemFlag.Value.ToString().Trim()))
                    {
                        lblSellerThreadCurrentStatus.Text = objCurrentSystemFlag.Value.ToString().Trim();
                        SellerPoolStartingCurrentStatus.Text = objCurrentSystemFlag.Value.ToString().Trim();
                        SysSellerScheduleRoutineCurrentStatus = objCurrentSystemFlag.Value.ToString().Trim();
                    }
                    else
                    {
                        lblSellerThreadCurrentStatus.Text = string.Empty;
                        SellerPoolStartingCurrentStatus.Text = string.Empty;
                    }
                }
                else
                {
                    lblSellerThreadCurrentStatus.Text = string.Empty;
                    SellerPoolStartingCurrentStatus.Text = string.Empty;
                }

                string ColorClass = GetColorClassByStatus(lblSellerThreadCurrentStatus.Text);

                RemoveColorClass(lblSellerThreadCurrentStatus);
                lblSellerThreadCurrentStatus.CssClass = lblSellerThreadCurrentStatus.CssClass + " " + ColorClass;

                RemoveColorClass(SellerPoolStartingCurrentStatus);
                SellerPoolStartingCurrentStatus.CssClass = SellerPoolStartingCurrentStatus.CssClass + " " + ColorClass;

                if (lblSellerThreadCurrentStatus.Text.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Stopped.ToString().Trim().ToLower() || lblSellerThreadCurrentStatus.Text.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Stopping.ToString().Trim().ToLower())
                {
                    SellerPoolStopCurrentStatus.CssClass = SellerPoolStopCurrentStatus.CssClass + " disabled";
                    if (lblSellerThreadCurrentStatus.Text.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Stopped.ToString().Trim().ToLower())
                    {
                        SellerPoolStopCurrentStatus.Attributes.CssStyle.Add("display", "none");
                    }
                }

                if (!string.IsNullOrEmpty(SysSellerScheduleRoutineCurrentStatus.Trim()))
                {
                    if (SysSellerScheduleRoutineCurrentStatus.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Starting.ToString().Trim().ToLower() || SysSellerScheduleRoutineCurrentStatus.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Running.ToString().Trim().ToLower())
                    {
                        SellerStart.CssClass = SellerStart.CssClass + " Selected";
                        SellerStart.CssClass = SellerStart.CssClass + " disabled";

                        SellerStop.CssClass = SellerStop.CssClass.Replace("disabled", "");
                        SellerPause.CssClass = SellerPause.CssClass.Replace("disabled", "");
                    }
                    else if (SysSellerScheduleRoutineCurrentStatus.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Stopping.ToString().Trim().ToLower())
                    {
                        SellerStop.CssClass = SellerStop.CssClass + " Selected";
                        SellerStop.CssClass = SellerStop.CssClass + " disabled";

                        SellerStart.CssClass = SellerStart.CssClass + " disabled";
                        SellerPause.CssClass = SellerPause.CssClass + " disabled";
                    }
                    else if (SysSellerScheduleRoutineCurrentStatus.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Stopped.ToString().Trim().ToLower())
                    {
                        SellerStart.CssClass = SellerStart.CssClass.Replace("disabled", "");
                        SellerStop.CssClass = SellerStop.CssClass.Replace("disabled", "");
                        SellerPause.CssClass = SellerPause.CssClass.Replace("disabled", "");
                        txtSellerNumberOfThread.Attributes.Remove("disabled");
                        lnkAddSellerNumberOfThread.CssClass = lnkAddSellerNumberOfThread.CssClass.Replace("disabled", "");
                    }

                    if (SysSellerScheduleRoutineCurrentStatus.ToString().Trim().ToLower() != BusinessClass.ThreadStatus.Stopped.ToString().Trim().ToLower())
                    {
                        txtSellerNumberOfThread.Attributes.Add("disabled", "disabled");
                        lnkAddSellerNumberOfThread.CssClass = lnkAddSellerNumberOfThread.CssClass + " disabled";
                    }
                }


                string SysManuallySellerThreadOperation = "";
                objCurrentSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysManuallySellerThreadOperation".ToLower()).FirstOrDefault();

                if (objCurrentSystemFlag != null && !string.IsNullOrEmpty(objCurrentSystemFlag.Value.ToString().Trim()))
                {
                    SysManuallySellerThreadOperation = objCurrentSystemFlag.Value.ToString().Trim();
                }


                SellerDynamicThread();
            }
            #endregion
        }
        catch (Exception ex)
        {
            BusinessClass.AddErrorLog("ThreadSetting > GetAllThreadSettings", ex, null);
        }
    }

    /// <summary>
    /// Strips, by substring replacement, every status word that GetColorClassByStatus can return.
    /// Other classes and extra spaces stay in place; for example "Status Running" becomes "Status
    /// ". Any other class that contains one of these words, such as ReadyBox, would lose that part
    /// too.
    /// </summary>
    private void RemoveColorClass(Label lblCurrentObj)
    {
        try
        {
            lblCurrentObj.CssClass = lblCurrentObj.CssClass.Replace("Ready", "");
            lblCurrentObj.CssClass = lblCurrentObj.CssClass.Replace("Starting", "");
            lblCurrentObj.CssClass = lblCurrentObj.CssClass.Replace("Started", "");
            lblCurrentObj.CssClass = lblCurrentObj.CssClass.Replace("Completed", "");
            lblCurrentObj.CssClass = lblCurrentObj.CssClass.Replace("Stopping", "");
            lblCurrentObj.CssClass = lblCurrentObj.CssClass.Replace("Stopped", "");
            lblCurrentObj.CssClass = lblCurrentObj.CssClass.Replace("Pausing", "");
            lblCurrentObj.CssClass = lblCurrentObj.CssClass.Replace("Paused", "");
            lblCurrentObj.CssClass = lblCurrentObj.CssClass.Replace("Running", "");


        }
        catch (Exception ex)
        {

            BusinessClass.AddErrorLog("ThreadSetting > RemoveColorClass", ex, null);
        }
    }

    /// <summary>
    /// Turns a status text into the CSS class of the same name by comparing the trimmed,
    /// lower-cased text with the ThreadStatus enum names; for example " Paused " gives Paused. The
    /// short forms start and stop are also accepted and give Started and Stopped. Empty or unknown
    /// text gives an empty string. Null gives an empty string too, through the catch after ToString
    /// throws. The returned names are exactly the words RemoveColorClass removes, so the two
    /// methods must change together.
    /// </summary>
    private string GetColorClassByStatus(string CurrentStatus)
    {
        try
        {
            if (CurrentStatus.ToString().Trim() != "")
            {
                if (CurrentStatus.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Ready.ToString().Trim().ToLower())
                {
                    return "Ready";
                }
                if (CurrentStatus.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Starting.ToString().Trim().ToLower())
                {
                    return "Starting";
                }
                if (CurrentStatus.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Started.ToString().Trim().ToLower() || CurrentStatus.ToString().Trim().ToLower() == "start")
                {
                    return "Started";
                }
                if (CurrentStatus.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Completed.ToString().Trim().ToLower())
                {
                    return "Completed";
                }
                if (CurrentStatus.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Stopping.ToString().Trim().ToLower())
                {
                    return "Stopping";
                }
                if (CurrentStatus.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Stopped.ToString().Trim().ToLower() || CurrentStatus.ToString().Trim().ToLower() == "stop")
                {
                    return "Stopped";
                }
                if (CurrentStatus.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Pausing.ToString().Trim().ToLower())
                {
                    return "Pausing";
                }
                if (CurrentStatus.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Paused.ToString().Trim().ToLower())
                {
                    return "Paused";
                }
                if (CurrentStatus.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Running.ToString().Trim().ToLower())
                {
                    return "Running";
                }
                return "";
            }
            return "";
        }
        catch (Exception ex)
        {

            BusinessClass.AddErrorLog("ThreadSetting > GetColorClassByStatus", ex, null);
            return "";
        }
    }

    /// <summary>
    /// Fills the category thread-count box and renders the category thread rows from
    /// SystemFlagList, which GetAllThreadSettings sets. If the list is null or empty, this method
    /// does nothing.
    /// </summary>
    private void CategoryDynamicThread()
    {
        try
        {
            if (SystemFlagList != null && SystemFlagList.Count > 0)
            {
                SystemFlag objCurrentSystemFlag = null;

                objCurrentSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfCategoryThread".ToLower()).FirstOrDefault();

                // The box is filled only when the flag has a value. Otherwise it keeps its markup
                // text.
                if (objCurrentSystemFlag != null && !string.IsNullOrEmpty(objCurrentSystemFlag.Value))
                {
                    txtCategoryNumberOfThread.Text = objCurrentSystemFlag.Value.ToString().Trim();
                }
                string SysCategoryScheduleRoutineCurrentStatus = "";
                objCurrentSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysCategoryScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                if (objCurrentSystemFlag != null && !string.IsNullOrEmpty(objCurrentSystemFlag.Value))
                {
                    SysCategoryScheduleRoutineCurrentStatus = objCurrentSystemFlag.Value.ToString().Trim();
                }
                // Each ThreadJSON entry becomes one div whose id is its ThreadName, for example
                // CT1 as created by CreateNumberOfThreadsByThreadType. The div holds the caption,
                // status and current URL side by side.
                objCurrentSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfCategoryThreadJson".ToLower()).FirstOrDefault();
                if (objCurrentSystemFlag != null && !string.IsNullOrEmpty(objCurrentSystemFlag.Value))
                {
                    JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                    List<ThreadJSON> lstThreadJSON = (List<ThreadJSON>)jsSerializer.Deserialize(objCurrentSystemFlag.Value.ToString().Trim(), typeof(List<ThreadJSON>));

                    if (lstThreadJSON != null && lstThreadJSON.Count > 0)
                    {
                        // The div is cleared only when at least one thread exists. An empty or
                        // missing list leaves the div's markup content in place.
                        CategoryThreadsDiv.InnerHtml = "";

                        string strHTML = "";
                        foreach (ThreadJSON item in lstThreadJSON)
                        {
                            // Each value is HTML-encoded because it comes from stored JSON and is
                            // written into InnerHtml as markup. Without encoding, a < in a URL or
                            // caption would become part of the page markup.
                            strHTML += "<div id='" + HttpUtility.HtmlEncode(item.ThreadName) + "'>";
                            strHTML += "<div style='display:inline-block;margin-left:10px;'>";
                            strHTML += "<span>" + HttpUtility.HtmlEncode(item.ThreadCaption) + " : </span>";
                            strHTML += "</div>";
                            strHTML += "<div style='display:inline-block;margin-left:10px;'>";
                            strHTML += "<span class='CurrentStatus'>" + HttpUtility.HtmlEncode(item.CurrentStatus) + " : </span>";
                            strHTML += "</div>";
                            strHTML += "<div style='display:inline-block;margin-left:10px;'>";
                            strHTML += "<span class='CurrentURL'>" + HttpUtility.HtmlEncode(item.CurrentUrl) + "</span>";
                            strHTML += "</div>";
                            strHTML += "</div>";
                        }
                        if (!string.IsNullOrEmpty(strHTML))
                        {
                            CategoryThreadsDiv.InnerHtml = strHTML;
                        }
                    }
                }

            }
        }
        catch (Exception ex)
        {
            BusinessClass.AddErrorLog("ThreadSetting > CategoryDynamicThread", ex, null);
        }
    }

    /// <summary>
    /// Works the same as CategoryDynamicThread for the item group, using SysNumberOfItemThread and
    /// SysNumberOfItemThreadJson and writing into ItemThreadsDiv.
    /// </summary>
    private void ItemDynamicThread()
    {
        try
        {
            if (SystemFlagList != null && SystemFlagList.Count > 0)
            {
                SystemFlag objCurrentSystemFlag = null;

                objCurrentSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfItemThread".ToLower()).FirstOrDefault();

                if (objCurrentSystemFlag != null && !string.IsNullOrEmpty(objCurrentSystemFlag.Value))
                {
                    txtItemNumberOfThread.Text = objCurrentSystemFlag.Value.ToString().Trim();
                }

                string SysItemScheduleRoutineCurrentStatus = "";
                objCurrentSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysItemScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                if (objCurrentSystemFlag != null && !string.IsNullOrEmpty(objCurrentSystemFlag.Value))
                {
                    SysItemScheduleRoutineCurrentStatus = objCurrentSystemFlag.Value.ToString().Trim();
                }
                objCurrentSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfItemThreadJson".ToLower()).FirstOrDefault();

                if (objCurrentSystemFlag != null && !string.IsNullOrEmpty(objCurrentSystemFlag.Value))
                {
                    JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                    List<ThreadJSON> lstThreadJSON = (List<ThreadJSON>)jsSerializer.Deserialize(objCurrentSystemFlag.Value.ToString().Trim(), typeof(List<ThreadJSON>));

                    if (lstThreadJSON != null && lstThreadJSON.Count > 0)
                    {
                        ItemThreadsDiv.InnerHtml = "";

                        string strHTML = "";
                        foreach (ThreadJSON item in lstThreadJSON)
                        {
                            // Values are encoded for the same reason as in the category rows,
                            // since they come from stored JSON and go into InnerHtml.
                            strHTML += "<div id='" + HttpUtility.HtmlEncode(item.ThreadName)+"'>";
                            strHTML+="<div style='display:inline-block;margin-left:10px;'>";
                            strHTML += "<span>" + HttpUtility.HtmlEncode(item.ThreadCaption) + " : </span>";
                            strHTML += "</div>";
                            strHTML += "<div style='display:inline-block;margin-left:10px;'>";
                            strHTML += "<span class='CurrentStatus'>" + HttpUtility.HtmlEncode(item.CurrentStatus) + ": </span>";
                            strHTML += "</div>";
                            strHTML += "<div style='display:inline-block;margin-left:10px;'>";
                            strHTML += "<span class='CurrentURL'>" + HttpUtility.HtmlEncode(item.CurrentUrl) + "</span>";
                            strHTML += "</div>";
                            strHTML += "</div>";
                        }
                        if (!string.IsNullOrEmpty(strHTML))
                        {
                            ItemThreadsDiv.InnerHtml = strHTML;
                        }
                    }
                }

            }
        }
        catch (Exception ex)
        {
            BusinessClass.AddErrorLog("ThreadSetting > ItemDynamicThread", ex, null);
        }
    }

    /// <summary>
    /// Works the same as CategoryDynamicThread for the seller group, using SysNumberOfSellerThread
    /// and SysNumberOfSellerThreadJson and writing into SellerThreadsDiv.
    /// </summary>
    private void SellerDynamicThread()
    {
        try
        {
            if (SystemFlagList != null && SystemFlagList.Count > 0)
            {
                SystemFlag objCurrentSystemFlag = null;

                objCurrentSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfSellerThread".ToLower()).FirstOrDefault();

                if (objCurrentSystemFlag != null && !string.IsNullOrEmpty(objCurrentSystemFlag.Value))
                {
                    txtSellerNumberOfThread.Text = objCurrentSystemFlag.Value.ToString().Trim();
                }

                string SysSellerScheduleRoutineCurrentStatus = "";
                objCurrentSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysSellerScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                if (objCurrentSystemFlag != null && !string.IsNullOrEmpty(objCurrentSystemFlag.Value))
                {
                    SysSellerScheduleRoutineCurrentStatus = objCurrentSystemFlag.Value.ToString().Trim();
                }
                objCurrentSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfSellerThreadJson".ToLower()).FirstOrDefault();
                if (objCurrentSystemFlag != null && !string.IsNullOrEmpty(objCurrentSystemFlag.Value))
                {
                    JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                    List<ThreadJSON> lstThreadJSON = (List<ThreadJSON>)jsSerializer.Deserialize(objCurrentSystemFlag.Value.ToString().Trim(), typeof(List<ThreadJSON>));

                    if (lstThreadJSON != null && lstThreadJSON.Count > 0)
                    {
                        SellerThreadsDiv.InnerHtml = "";

                        string strHTML = "";
                        foreach (ThreadJSON item in lstThreadJSON)
                        {
                            strHTML += "<div id='" + HttpUtility.HtmlEncode(item.ThreadName)+"'>";
                            strHTML += "<div style='display:inline-block;margin-left:10px;'>";
                            strHTML += "<span>" + HttpUtility.HtmlEncode(item.ThreadCaption) + " : </span>";
                            strHTML += "</div>";
                            strHTML += "<div style='display:inline-block;margin-left:10px;'>";
                            strHTML += "<span class='CurrentStatus'>" + HttpUtility.HtmlEncode(item.CurrentStatus) + " : </span>";
                            strHTML += "</div>";
                            strHTML += "<div style='display:inline-block;margin-left:10px;'>";
                            strHTML += "<span class='CurrentURL'>" + HttpUtility.HtmlEncode(item.CurrentUrl) + "</span>";
                            strHTML += "</div>";
                            strHTML += "</div>";
                        }
                        if (!string.IsNullOrEmpty(strHTML))
                        {
                            SellerThreadsDiv.InnerHtml = strHTML;
                        }
                    }
                }

            }
        }
        catch (Exception ex)
        {
            BusinessClass.AddErrorLog("ThreadSetting > SellerDynamicThread", ex, null);
        }
    }
    /// <summary>
    /// Sets the throttle value of one thread and saves that group's JSON. TypeOfThread selects the
    /// JSON flag (category, item or seller, in any case), and ID is matched case-insensitively
    /// against ThreadName. For example, item, IT2 and 15 store NumberOfTime 15 for IT2 only.
    /// Returns "1" once the write call has been made, because the result of UpdateSystemFlag is not
    /// checked here. An unknown type, empty JSON or no flags give an empty string.
    /// </summary>
    [WebMethod]
    public static string ChangeThrottleValue(string TypeOfThread, string ID, string Value)
    {
        string result = "";
        try
        {
            BusinessClass ObjBC = new BusinessClass();
            List<SystemFlag> lstSystemFlag = ObjBC.GetSystemFlags();

            if (lstSystemFlag != null && lstSystemFlag.Count > 0)
            {
                SystemFlag objCurrentSystemFlag = null;

                if (TypeOfThread.ToString().Trim().ToLower() == "category")
                {
                    objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfCategoryThreadJson".ToLower()).FirstOrDefault();

                    if (objCurrentSystemFlag != null && !string.IsNullOrEmpty(objCurrentSystemFlag.Value))
                    {
                        JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                        List<ThreadJSON> lstThreadJSON = (List<ThreadJSON>)jsSerializer.Deserialize(objCurrentSystemFlag.Value.ToString().Trim(), typeof(List<ThreadJSON>));

                        if (lstThreadJSON != null && lstThreadJSON.Count > 0)
                        {
                            // If no thread has this name, FirstOrDefault returns null and the
                            // assignment on the next line throws. The catch then returns an empty
                            // string, and nothing is saved.
                            ThreadJSON objSelectedThreadJSON = lstThreadJSON.Where(x => x.ThreadName.ToString().Trim().ToLower() == ID.ToString().Trim().ToLower()).FirstOrDefault();

                            // Value is stored as given, as text.
                            objSelectedThreadJSON.NumberOfTime = Value;

                            // The whole list is serialized again, so the other threads keep their
                            // values and only this one field changes.
                            string strThreadJson = ObjBC.ConvertListToJson(lstThreadJSON);

                            ObjBC.UpdateSystemFlag(objCurrentSystemFlag.ID, objCurrentSystemFlag.SystemFlagName, objCurrentSystemFlag.Title, objCurrentSystemFlag.FlagGroupID, strThreadJson, objCurrentSystemFlag.DefaultValue, objCurrentSystemFlag.DisplayOrder, objCurrentSystemFlag.IsActive, objCurrentSystemFlag.IsDelete);
                            objCurrentSystemFlag.Value = strThreadJson;
                            result = "1";
                        }
                    }
                }
                else if (TypeOfThread.ToString().Trim().ToLower() == "item")
                {
                    objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfItemThreadJson".ToLower()).FirstOrDefault();

                    if (objCurrentSystemFlag != null && !string.IsNullOrEmpty(objCurrentSystemFlag.Value))
                    {
                        JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                        List<ThreadJSON> lstThreadJSON = (List<ThreadJSON>)jsSerializer.Deserialize(objCurrentSystemFlag.Value.ToString().Trim(), typeof(List<ThreadJSON>));

                        if (lstThreadJSON != null && lstThreadJSON.Count > 0)
                        {
                            ThreadJSON objSelectedThreadJSON = lstThreadJSON.Where(x => x.ThreadName.ToString().Trim().ToLower() == ID.ToString().Trim().ToLower()).FirstOrDefault();

                            objSelectedThreadJSON.NumberOfTime = Value;

                            string strThreadJson = ObjBC.ConvertListToJson(lstThreadJSON);

                            ObjBC.UpdateSystemFlag(objCurrentSystemFlag.ID, objCurrentSystemFlag.SystemFlagName, objCurrentSystemFlag.Title, objCurrentSystemFlag.FlagGroupID, strThreadJson, objCurrentSystemFlag.DefaultValue, objCurrentSystemFlag.DisplayOrder, objCurrentSystemFlag.IsActive, objCurrentSystemFlag.IsDelete);
                            objCurrentSystemFlag.Value = strThreadJson;
                            result = "1";
                        }
                    }
                }
                else if (TypeOfThread.ToString().Trim().ToLower() == "seller")
                {
                    objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfSellerThreadJson".ToLower()).FirstOrDefault();

                    if (objCurrentSystemFlag != null && !string.IsNullOrEmpty(objCurrentSystemFlag.Value))
                    {
                        JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                        List<ThreadJSON> lstThreadJSON = (List<ThreadJSON>)jsSerializer.Deserialize(objCurrentSystemFlag.Value.ToString().Trim(), typeof(List<ThreadJSON>));

                        if (lstThreadJSON != null && lstThreadJSON.Count > 0)
                        {
                            ThreadJSON objSelectedThreadJSON = lstThreadJSON.Where(x => x.ThreadName.ToString().Trim().ToLower() == ID.ToString().Trim().ToLower()).FirstOrDefault();

                            objSelectedThreadJSON.NumberOfTime = Value;

                            string strThreadJson = ObjBC.ConvertListToJson(lstThreadJSON);

                            ObjBC.UpdateSystemFlag(objCurrentSystemFlag.ID, objCurrentSystemFlag.SystemFlagName, objCurrentSystemFlag.Title, objCurrentSystemFlag.FlagGroupID, strThreadJson, objCurrentSystemFlag.DefaultValue, objCurrentSystemFlag.DisplayOrder, objCurrentSystemFlag.IsActive, objCurrentSystemFlag.IsDelete);
                            objCurrentSystemFlag.Value = strThreadJson;
                            result = "1";
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            result = "";
            BusinessClass.AddErrorLog("ThreadSetting > ChangeThrottleValue", ex, null);
        }
        return result;
    }
    /// <summary>
    /// Writes one throttle value into every thread of all three groups, storing an empty value as
    /// 0. Each group's JSON is saved separately. "1" is returned only when all three groups had a
    /// non-empty thread list. For example, with category and item lists but an empty seller flag,
    /// two groups are updated and the result is empty. Writes already made are not undone when a
    /// later step fails.
    /// </summary>
    [WebMethod]
    public static string UpdateThrottingTime(string ThrottingTime)
    {
        string result = "";
        try
        {
            BusinessClass ObjBC = new BusinessClass();
            List<SystemFlag> lstSystemFlag = ObjBC.GetSystemFlags();

            // Each flag is set only when that group's list was written; together they decide the
            // result.
            bool CategoryThrottingTimeUpdated = false;
            bool ItemThrottingTimeUpdated = false;
            bool SellerThrottingTimeUpdated = false;


            // Null or empty becomes the text 0. Any other text is stored unchanged.
            if (string.IsNullOrEmpty(ThrottingTime))
            {
                ThrottingTime = "0";
            }

            if (lstSystemFlag != null && lstSystemFlag.Count > 0)
            {
                SystemFlag objCurrentSystemFlag = null;

                objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfCategoryThreadJson".ToLower()).FirstOrDefault();

                if (objCurrentSystemFlag != null && !string.IsNullOrEmpty(objCurrentSystemFlag.Value))
                {
                    JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                    List<ThreadJSON> lstThreadJSON = (List<ThreadJSON>)jsSerializer.Deserialize(objCurrentSystemFlag.Value.ToString().Trim(), typeof(List<ThreadJSON>));

                    if (lstThreadJSON != null && lstThreadJSON.Count > 0)
                    {
                        // This overwrites any per-thread values set earlier by
                        // ChangeThrottleValue.
                        foreach (ThreadJSON objThreadJSON in lstThreadJSON)
                        {
                            objThreadJSON.NumberOfTime = ThrottingTime;
                        }

                        string strThreadJson = ObjBC.ConvertListToJson(lstThreadJSON);

                        ObjBC.UpdateSystemFlag(objCurrentSystemFlag.ID, objCurrentSystemFlag.SystemFlagName, objCurrentSystemFlag.Title, objCurrentSystemFlag.FlagGroupID, strThreadJson, objCurrentSystemFlag.DefaultValue, objCurrentSystemFlag.DisplayOrder, objCurrentSystemFlag.IsActive, objCurrentSystemFlag.IsDelete);
                        objCurrentSystemFlag.Value = strThreadJson;
                        CategoryThrottingTimeUpdated = true;
                    }
                }

                objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfItemThreadJson".ToLower()).FirstOrDefault();

                if (objCurrentSystemFlag != null && !string.IsNullOrEmpty(objCurrentSystemFlag.Value))
                {
                    JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                    List<ThreadJSON> lstThreadJSON = (List<ThreadJSON>)jsSerializer.Deserialize(objCurrentSystemFlag.Value.ToString().Trim(), typeof(List<ThreadJSON>));

                    if (lstThreadJSON != null && lstThreadJSON.Count > 0)
                    {
                        foreach (ThreadJSON objThreadJSON in lstThreadJSON)
                        {
                            objThreadJSON.NumberOfTime = ThrottingTime;
                        }

                        string strThreadJson = ObjBC.ConvertListToJson(lstThreadJSON);

                        ObjBC.UpdateSystemFlag(objCurrentSystemFlag.ID, objCurrentSystemFlag.SystemFlagName, objCurrentSystemFlag.Title, objCurrentSystemFlag.FlagGroupID, strThreadJson, objCurrentSystemFlag.DefaultValue, objCurrentSystemFlag.DisplayOrder, objCurrentSystemFlag.IsActive, objCurrentSystemFlag.IsDelete);
                        objCurrentSystemFlag.Value = strThreadJson;
                        ItemThrottingTimeUpdated = true;
                    }
                }

                objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfSellerThreadJson".ToLower()).FirstOrDefault();

                if (objCurrentSystemFlag != null && !string.IsNullOrEmpty(objCurrentSystemFlag.Value))
                {
                    JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                    List<ThreadJSON> lstThreadJSON = (List<ThreadJSON>)jsSerializer.Deserialize(objCurrentSystemFlag.Value.ToString().Trim(), typeof(List<ThreadJSON>));

                    if (lstThreadJSON != null && lstThreadJSON.Count > 0)
                    {
                        foreach (ThreadJSON objThreadJSON in lstThreadJSON)
                        {
                            objThreadJSON.NumberOfTime = ThrottingTime;
                        }

                        string strThreadJson = ObjBC.ConvertListToJson(lstThreadJSON);

                        ObjBC.UpdateSystemFlag(objCurrentSystemFlag.ID, objCurrentSystemFlag.SystemFlagName, objCurrentSystemFlag.Title, objCurrentSystemFlag.FlagGroupID, strThreadJson, objCurrentSystemFlag.DefaultValue, objCurrentSystemFlag.DisplayOrder, objCurrentSystemFlag.IsActive, objCurrentSystemFlag.IsDelete);
                        objCurrentSystemFlag.Value = strThreadJson;
                        SellerThrottingTimeUpdated = true;
                    }
                }

                // The nested checks require all three groups to have been written. The results of
                // UpdateSystemFlag are not part of this test.
                if (CategoryThrottingTimeUpdated)
                {
                    if (ItemThrottingTimeUpdated)
                    {
                        if (SellerThrottingTimeUpdated)
                        {
                            result = "1";
                        }
                    }
                }

            }
        }
        catch (Exception ex)
        {
            result = "";
            BusinessClass.AddErrorLog("ThreadSetting > UpdateThrottingTime", ex, null);
        }
        return result;
    }
    /// <summary>
    /// Saves the schedule. When ScheduleActive is true, it first works out the next run time from
    /// ScheduleDuration (daily, weekly or monthly, in any case), ScheduleTime as H:mm, and the week
    /// or month day. It then writes seven flags in a fixed order, each only if every earlier write
    /// succeeded. Returns "1" only when the chain did not stop, and writes made before a failure
    /// stay in place. Invalid time, day or number text throws, and the method returns an empty
    /// string.
    /// </summary>
    [WebMethod]
    public static string UpdateSchedule(string ScheduleDuration, string ScheduleWeekDay, string ScheduleMonthDay, string ScheduleTime, bool ScheduleActive)
    {
        string result = "";
        try
        {
            BusinessClass ObjBC = new BusinessClass();
            List<SystemFlag> lstSystemFlag = ObjBC.GetSystemFlags();


            if (lstSystemFlag != null && lstSystemFlag.Count > 0)
            {
                SystemFlag objCurrentSystemFlag = null;
                // Stays true while each write succeeds, and a false from any UpdateSystemFlag
                // skips all later writes. Only a missing SysScheduleOriginalDate flag also clears
                // it. The other flags, if missing, are just skipped and still allow "1".
                bool DurationCanUpdate = true;

                #region Scheduling

                // Holds the next run time as text. It stays empty when the schedule is inactive or
                // the duration matches none of the three words, and that empty text is then stored
                // in both date flags.
                string ScheduleRoutineLastSyncDateTime = "";
                #region Schedule Routine Start DateTime

                if (ScheduleActive)
                {
                    // ScheduleTime must be hours and minutes separated by a colon, such as 9:30.
                    // Without a colon, splitTime[1] throws, and non-numeric parts make
                    // Convert.ToInt32 throw. Seconds are always set to zero.
                    string[] splitTime = ScheduleTime.Split(':');
                    if (ScheduleDuration.ToString().Trim().ToLower() == "daily")
                    {
                        DateTime currentDT = DateTime.Now;
                        TimeSpan ts = new TimeSpan(Convert.ToInt32(splitTime[0]), Convert.ToInt32(splitTime[1]), 0);
                        // Daily: the run is today at the chosen time unless that time has passed,
                        // in which case it is tomorrow. For example, at 14:00 with 09:30 the
                        // result is tomorrow at 09:30. At exactly 09:30:00.000 the run stays
                        // today, because the test is strictly greater.
                        if (currentDT.TimeOfDay > ts)
                        {
                            currentDT = currentDT.AddDays(1);
                        }
                        // DateTime.ToString() without a format uses the server's current culture.
                        // Anything that reads these date flags must parse them with that same
                        // culture.
                        ScheduleRoutineLastSyncDateTime = new DateTime(currentDT.Year, currentDT.Month, currentDT.Day, Convert.ToInt32(splitTime[0]), Convert.ToInt32(splitTime[1]), 0).ToString();

                    }
                    else if (ScheduleDuration.ToString().Trim().ToLower() == "weekly")
                    {
                        // A day name that GetDayOfWeek cannot map gives null, and this cast then
                        // throws InvalidOperationException, so the call ends in the catch with an
                        // empty result.
                        DayOfWeek ScheduleDayOfWeek = (DayOfWeek)GetDayOfWeek(ScheduleWeekDay);
                        DateTime currentDT = DateTime.Now;
                        TimeSpan ts = new TimeSpan(Convert.ToInt32(splitTime[0]), Convert.ToInt32(splitTime[1]), 0);

                        // Same weekday: the run is today if the time has not passed, otherwise the
                        // same weekday next week.
                        if (currentDT.DayOfWeek == ScheduleDayOfWeek)
                        {
                            if (currentDT.TimeOfDay > ts)
                            {
                                currentDT = currentDT.AddDays(7);
                            }
                            ScheduleRoutineLastSyncDateTime = new DateTime(currentDT.Year, currentDT.Month, currentDT.Day, Convert.ToInt32(splitTime[0]), Convert.ToInt32(splitTime[1]), 0).ToString();

                        }
                        else
                        {
                            if (currentDT.DayOfWeek < ScheduleDayOfWeek)
                            {
                                // Target later in the week (Sunday is 0, Saturday is 6): move
                                // forward by the difference. For example, Tuesday (2) to Friday
                                // (5) is 3 days. The time of day is not checked, since that date
                                // is already in the future.
                                int daydif = ((int)ScheduleDayOfWeek - (int)currentDT.DayOfWeek);
                                DateTime newdt = currentDT.AddDays(daydif);
                                ScheduleRoutineLastSyncDateTime = new DateTime(newdt.Year, newdt.Month, newdt.Day, Convert.ToInt32(splitTime[0]), Convert.ToInt32(splitTime[1]), 0).ToString();

                            }
                            else if (currentDT.DayOfWeek > ScheduleDayOfWeek)
                            {
                                // Target earlier in the week: add the days left to the end of the
                                // week plus the target. For example, Friday (5) to Monday (1) is 7
                                // − 5 + 1 = 3 days ahead.
                                int daydif = ((7 - (int)currentDT.DayOfWeek) + ((int)ScheduleDayOfWeek));
                                DateTime newdt = currentDT.AddDays(daydif);
                                ScheduleRoutineLastSyncDateTime = new DateTime(newdt.Year, newdt.Month, newdt.Day, Convert.ToInt32(splitTime[0]), Convert.ToInt32(splitTime[1]), 0).ToString();

                            }
                        }
                    }
                    else if (ScheduleDuration.ToString().Trim().ToLower() == "monthly")
                    {
                        DateTime currentDT = DateTime.Now;
                        TimeSpan ts = new TimeSpan(Convert.ToInt32(splitTime[0]), Convert.ToInt32(splitTime[1]), 0);
                        // Monthly: the chosen day in the current month, cut to that month's
                        // length. For example, day 31 in 30-day April becomes the 30th. An empty
                        // or non-numeric month day throws here.
                        DateTime newdt = new DateTime(currentDT.Year, currentDT.Month, Math.Min(Convert.ToInt32(ScheduleMonthDay), DateTime.DaysInMonth(currentDT.Year, currentDT.Month)), Convert.ToInt32(splitTime[0]), Convert.ToInt32(splitTime[1]), 0);
                        // currentDT >= newdt means either the target is today and its time has
                        // been reached, or the target day has already passed this month.
                        if (currentDT >= newdt)
                        {
                            if (currentDT.Date == newdt.Date)
                            {
                                // On the same date, the run moves to next month only if the time
                                // has strictly passed. AddMonths keeps the cut day, so in the
                                // April example the 30th moves to the 30th of May, not the 31st.
                                if (currentDT.TimeOfDay > newdt.TimeOfDay)
                                {
                                    newdt = newdt.AddMonths(1);
                                }
                                ScheduleRoutineLastSyncDateTime = newdt.ToString();
                            }
                            else
                            {
                                // The day has already passed, so the run is the same day next
                                // month. For example, on the 20th with day 10 the result is the
                                // 10th of next month.
                                ScheduleRoutineLastSyncDateTime = newdt.AddMonths(1).ToString();
                            }
                        }
                        else
                        {
                            ScheduleRoutineLastSyncDateTime = newdt.ToString();
                        }
                    }
                }
                #region Update Original Schedule

                // This is the first write, and the only one whose missing flag stops the chain.
                // SysScheduleOriginalDate gets the computed next run, or empty text when the
                // schedule is inactive.
                objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysScheduleOriginalDate".ToLower()).FirstOrDefault();
                bool ScheduleDateUpdated;
                if (objCurrentSystemFlag != null)
                {
                    ScheduleDateUpdated = ObjBC.UpdateSystemFlag(objCurrentSystemFlag.ID, objCurrentSystemFlag.SystemFlagName, objCurrentSystemFlag.Title, objCurrentSystemFlag.FlagGroupID, ScheduleRoutineLastSyncDateTime, objCurrentSystemFlag.DefaultValue, objCurrentSystemFlag.DisplayOrder, objCurrentSystemFlag.IsActive, objCurrentSystemFlag.IsDelete);
                    if (!ScheduleDateUpdated)
                    {
                        DurationCanUpdate = false;
                    }
                }
                else
                {
                    DurationCanUpdate = false;
                }


                #endregion
                #endregion

                #region Update Start Time
                if (DurationCanUpdate)
                {
                    objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysScheduleRoutineStartTime".ToLower()).FirstOrDefault();
                    if (objCurrentSystemFlag != null)
                    {
                        // The start time is stored exactly as sent, and GetAllThreadSettings shows
                        // it in the time box.
                        bool StartTimeUpdated = ObjBC.UpdateSystemFlag(objCurrentSystemFlag.ID, objCurrentSystemFlag.SystemFlagName, objCurrentSystemFlag.Title, objCurrentSystemFlag.FlagGroupID, ScheduleTime, objCurrentSystemFlag.DefaultValue, objCurrentSystemFlag.DisplayOrder, objCurrentSystemFlag.IsActive, objCurrentSystemFlag.IsDelete);
                        if (!StartTimeUpdated)
                        {
                            DurationCanUpdate = false;
                        }
                    }
                }
                #endregion

                #region Update Duration
                if (DurationCanUpdate)
                {
                    objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysScheduleRoutineDuration".ToLower()).FirstOrDefault();
                    if (objCurrentSystemFlag != null)
                    {
                        // Duration is stored as sent, not lower-cased. GetAllThreadSettings
                        // selects it in its dropdown, so it must match an item value there.
                        bool DurationUpdated = ObjBC.UpdateSystemFlag(objCurrentSystemFlag.ID, objCurrentSystemFlag.SystemFlagName, objCurrentSystemFlag.Title, objCurrentSystemFlag.FlagGroupID, ScheduleDuration, objCurrentSystemFlag.DefaultValue, objCurrentSystemFlag.DisplayOrder, objCurrentSystemFlag.IsActive, objCurrentSystemFlag.IsDelete);
                        if (!DurationUpdated)
                        {
                            DurationCanUpdate = false;
                        }
                    }
                }

                #endregion

                #region Update Last Sync DateTime
                if (DurationCanUpdate)
                {
                    objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysScheduleLastSyncCompletedDatetime".ToLower()).FirstOrDefault();
                    if (objCurrentSystemFlag != null)
                    {
                        // Gets the same computed value as SysScheduleOriginalDate.
                        bool ScheduleLastDateUpdated = ObjBC.UpdateSystemFlag(objCurrentSystemFlag.ID, objCurrentSystemFlag.SystemFlagName, objCurrentSystemFlag.Title, objCurrentSystemFlag.FlagGroupID, ScheduleRoutineLastSyncDateTime, objCurrentSystemFlag.DefaultValue, objCurrentSystemFlag.DisplayOrder, objCurrentSystemFlag.IsActive, objCurrentSystemFlag.IsDelete);
                        if (!ScheduleLastDateUpdated)
                        {
                            DurationCanUpdate = false;
                        }
                    }
                }
                #endregion

                #region Is Active Schedule

                if (DurationCanUpdate)
                {
                    objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysScheduleIsActive".ToLower()).FirstOrDefault();
                    if (objCurrentSystemFlag != null)
                    {
                        // Stored as True or False, the form that GetAllThreadSettings reads back
                        // with Convert.ToBoolean.
                        bool ScheduleIsActiveUpdated = ObjBC.UpdateSystemFlag(objCurrentSystemFlag.ID, objCurrentSystemFlag.SystemFlagName, objCurrentSystemFlag.Title, objCurrentSystemFlag.FlagGroupID, ScheduleActive.ToString().Trim(), objCurrentSystemFlag.DefaultValue, objCurrentSystemFlag.DisplayOrder, objCurrentSystemFlag.IsActive, objCurrentSystemFlag.IsDelete);
                        if (!ScheduleIsActiveUpdated)
                        {
                            DurationCanUpdate = false;
                        }
                    }
                }
                #endregion

                #region Week Day Update

                if (DurationCanUpdate)
                {
                    objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysScheduleWeekDay".ToLower()).FirstOrDefault();
                    if (objCurrentSystemFlag != null)
                    {
                        // Week day and month day are both saved whatever the duration, so a daily
                        // schedule still keeps the last days sent.
                        bool ScheduleWeekDayUpdated = ObjBC.UpdateSystemFlag(objCurrentSystemFlag.ID, objCurrentSystemFlag.SystemFlagName, objCurrentSystemFlag.Title, objCurrentSystemFlag.FlagGroupID, ScheduleWeekDay, objCurrentSystemFlag.DefaultValue, objCurrentSystemFlag.DisplayOrder, objCurrentSystemFlag.IsActive, objCurrentSystemFlag.IsDelete);
                        if (!ScheduleWeekDayUpdated)
                        {
                            DurationCanUpdate = false;
                        }
                    }
                }
                #endregion

                #region Month Day Update

                if (DurationCanUpdate)
                {
                    objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysScheduleMonthDay".ToLower()).FirstOrDefault();
                    if (objCurrentSystemFlag != null)
                    {
                        bool ScheduleMonthDayUpdated = ObjBC.UpdateSystemFlag(objCurrentSystemFlag.ID, objCurrentSystemFlag.SystemFlagName, objCurrentSystemFlag.Title, objCurrentSystemFlag.FlagGroupID, ScheduleMonthDay, objCurrentSystemFlag.DefaultValue, objCurrentSystemFlag.DisplayOrder, objCurrentSystemFlag.IsActive, objCurrentSystemFlag.IsDelete);
                        if (!ScheduleMonthDayUpdated)
                        {
                            DurationCanUpdate = false;
                        }
                    }
                }
                #endregion

                // Success is reported only when no write in the chain returned false.
                if (DurationCanUpdate)
                {
                    result = "1";

                }
                #endregion

            }
        }
        catch (Exception ex)
        {
            result = "";
            BusinessClass.AddErrorLog("ThreadSetting > UpdateSchedule", ex, null);
        }
        return result;
    }
    /// <summary>
    /// Returns a snapshot as four lists, in this order. The category, item and seller lists each
    /// hold the manual operation, the current status and the thread JSON. The fourth list holds the
    /// all-groups operation, the all-groups status and, when that flag exists,
    /// SysScheduleRoutineCurrentStatus. Missing or empty values become empty strings so positions
    /// stay fixed, except in the last list. Along the way the method may write the all-groups flags
    /// from the group statuses. Returns null when no flags load or on any exception.
    /// </summary>
    [WebMethod]
    public static List<object> GetThreadStatusByThreadType()
    {
        List<object> lstObj = null;
        try
        {
            BusinessClass ObjBC = new BusinessClass();
            List<SystemFlag> lstSystemFlag = ObjBC.GetSystemFlags();
            if (lstSystemFlag != null && lstSystemFlag.Count > 0)
            {
                lstObj = new List<object>();
                SystemFlag objCurrentSystemFlag = null;
                // These flags are set while the three status flags are read. A status that is
                // neither Running nor Stopped, such as Starting or Pausing, sets neither flag for
                // its group.
                bool CategoryThreadStatusIsRunning = false;
                bool CategoryThreadStatusIsStopped = false;

                bool ItemThreadStatusIsRunning = false;
                bool ItemThreadStatusIsStopped = false;

                bool SellerThreadStatusIsRunning = false;
                bool SellerThreadStatusIsStopped = false;

                List<object> lstChildObj = new List<object>();
                // Each group list starts with the manual operation flag, which
                // ChangeThreadOperationByThreadType sets to Starting, Stopping or Pausing.
                objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysManuallyCategoryThreadOperation".ToLower()).FirstOrDefault();
                if (objCurrentSystemFlag != null)
                {
                    if (!string.IsNullOrEmpty(objCurrentSystemFlag.Value))
                    {
                        lstChildObj.Add(objCurrentSystemFlag.Value);
                    }
                    else
                    {
                        lstChildObj.Add("");
                    }
                }
                else
                {
                    lstChildObj.Add("");
                }

                objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysCategoryScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                if (objCurrentSystemFlag != null)
                {
                    if (!string.IsNullOrEmpty(objCurrentSystemFlag.Value))
                    {
                        lstChildObj.Add(objCurrentSystemFlag.Value);
                        if (objCurrentSystemFlag.Value.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Running.ToString().Trim().ToLower())
                        {
                            CategoryThreadStatusIsRunning = true;
                        }
                        if (objCurrentSystemFlag.Value.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Stopped.ToString().Trim().ToLower())
                        {
                            CategoryThreadStatusIsStopped = true;
                        }
                    }
                    else
                    {
                        lstChildObj.Add("");
                    }
                }
                else
                {
                    lstChildObj.Add("");
                }

                objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfCategoryThreadJson".ToLower()).FirstOrDefault();
                if (objCurrentSystemFlag != null)
                {
                    if (!string.IsNullOrEmpty(objCurrentSystemFlag.Value))
                    {
                        // The thread JSON is returned as trimmed raw text, not parsed, so the
                        // caller receives the same string that was stored.
                        lstChildObj.Add(objCurrentSystemFlag.Value.ToString().Trim());
                    }
                    else
                    {
                        lstChildObj.Add("");
                    }
                }
                else
                {
                    lstChildObj.Add("");
                }
                // Added after exactly three entries, so the category list always has three items;
                // the item and seller lists follow the same pattern.
                lstObj.Add(lstChildObj);

                lstChildObj = new List<object>();

                objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysManuallyItemThreadOperation".ToLower()).FirstOrDefault();
                if (objCurrentSystemFlag != null)
                {
                    if (!string.IsNullOrEmpty(objCurrentSystemFlag.Value))
                    {
                        lstChildObj.Add(objCurrentSystemFlag.Value);
                    }
                    else
                    {
                        lstChildObj.Add("");
                    }
                }
                else
                {
                    lstChildObj.Add("");
                }

                objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysItemScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                if (objCurrentSystemFlag != null)
                {
                    if (!string.IsNullOrEmpty(objCurrentSystemFlag.Value))
                    {
                        lstChildObj.Add(objCurrentSystemFlag.Value);
                        if (objCurrentSystemFlag.Value.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Running.ToString().Trim().ToLower())
                        {
                            ItemThreadStatusIsRunning = true;
                        }
                        if (objCurrentSystemFlag.Value.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Stopped.ToString().Trim().ToLower())
                        {
                            ItemThreadStatusIsStopped = true;
                        }
                    }
                    else
                    {
                        lstChildObj.Add("");
                    }
                }
                else
                {
                    lstChildObj.Add("");
                }

                objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfItemThreadJson".ToLower()).FirstOrDefault();
                if (objCurrentSystemFlag != null)
                {
                    if (!string.IsNullOrEmpty(objCurrentSystemFlag.Value))
                    {
                        lstChildObj.Add(objCurrentSystemFlag.Value.ToString().Trim());
                    }
                    else
                    {
                        lstChildObj.Add("");
                    }
                }
                else
                {
                    lstChildObj.Add("");
                }

                lstObj.Add(lstChildObj);

                lstChildObj = new List<object>();

                objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysManuallySellerThreadOperation".ToLower()).FirstOrDefault();
                if (objCurrentSystemFlag != null)
                {
                    if (!string.IsNullOrEmpty(objCurrentSystemFlag.Value))
                    {
                        lstChildObj.Add(objCurrentSystemFlag.Value);
                    }
                    else
                    {
                        lstChildObj.Add("");
                    }
                }
                else
                {
                    lstChildObj.Add("");
                }

                objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysSellerScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                if (objCurrentSystemFlag != null)
                {
                    if (!string.IsNullOrEmpty(objCurrentSystemFlag.Value))
                    {
                        lstChildObj.Add(objCurrentSystemFlag.Value);
                        if (objCurrentSystemFlag.Value.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Running.ToString().Trim().ToLower())
                        {
                            SellerThreadStatusIsRunning = true;
                        }
                        if (objCurrentSystemFlag.Value.ToString().Trim().ToLower() == BusinessClass.ThreadStatus.Stopped.ToString().Trim().ToLower())
                        {
                            SellerThreadStatusIsStopped = true;
                        }
                    }
                    else
                    {
                        lstChildObj.Add("");
                    }
                }
                else
                {
                    lstChildObj.Add("");
                }

                objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysNumberOfSellerThreadJson".ToLower()).FirstOrDefault();
                if (objCurrentSystemFlag != null)
                {
                    if (!string.IsNullOrEmpty(objCurrentSystemFlag.Value))
                    {
                        lstChildObj.Add(objCurrentSystemFlag.Value.ToString().Trim());
                    }
                    else
                    {
                        lstChildObj.Add("");
                    }
                }
                else
                {
                    lstChildObj.Add("");
                }


                lstObj.Add(lstChildObj);

                lstChildObj = new List<object>();

                objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysManuallyAllThreadOperation".ToLower()).FirstOrDefault();
                if (objCurrentSystemFlag != null)
                {
                    if (!string.IsNullOrEmpty(objCurrentSystemFlag.Value))
                    {
                        // The manual all-groups operation is moved to Stopped only when it is not
                        // already Stopped and all three groups report Stopped. The in-memory value
                        // changes only if the write succeeded, so the list returns what was
                        // stored.
                        if (objCurrentSystemFlag.Value.ToString().Trim().ToLower() != BusinessClass.ThreadStatus.Stopped.ToString().Trim().ToLower())
                        {
                            if (CategoryThreadStatusIsStopped)
                            {
                                if (ItemThreadStatusIsStopped)
                                {
                                    if (SellerThreadStatusIsStopped)
                                    {
                                        bool IsUpdated = ObjBC.UpdateSystemFlag(objCurrentSystemFlag.ID, objCurrentSystemFlag.SystemFlagName, objCurrentSystemFlag.Title, objCurrentSystemFlag.FlagGroupID, BusinessClass.ThreadStatus.Stopped.ToString().Trim(), objCurrentSystemFlag.DefaultValue, objCurrentSystemFlag.DisplayOrder, objCurrentSystemFlag.IsActive, objCurrentSystemFlag.IsDelete);
                                        if (IsUpdated)
                                        {
                                            objCurrentSystemFlag.Value = BusinessClass.ThreadStatus.Stopped.ToString().Trim();
                                        }
                                    }
                                }
                            }
                        }
                        lstChildObj.Add(objCurrentSystemFlag.Value);
                    }
                    else
                    {
                        lstChildObj.Add("");
                    }
                }
                else
                {
                    lstChildObj.Add("");
                }

                objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysAllThreadCurrentStatus".ToLower()).FirstOrDefault();
                if (objCurrentSystemFlag != null)
                {
                    if (!string.IsNullOrEmpty(objCurrentSystemFlag.Value))
                    {
                        // An all-groups status that is already Stopped is never changed here.
                        // Otherwise Running wins: if any group is Running, the status becomes
                        // Running. Only when none is running and all three are Stopped does it
                        // become Stopped. A mix such as Stopped, Paused and Stopped leaves it
                        // unchanged.
                        if (objCurrentSystemFlag.Value.ToString().Trim().ToLower() != BusinessClass.ThreadStatus.Stopped.ToString().Trim().ToLower())
                        {
                            if (CategoryThreadStatusIsRunning || ItemThreadStatusIsRunning || SellerThreadStatusIsRunning)
                            {
                                bool IsUpdated = ObjBC.UpdateSystemFlag(objCurrentSystemFlag.ID, objCurrentSystemFlag.SystemFlagName, objCurrentSystemFlag.Title, objCurrentSystemFlag.FlagGroupID, BusinessClass.ThreadStatus.Running.ToString().Trim(), objCurrentSystemFlag.DefaultValue, objCurrentSystemFlag.DisplayOrder, objCurrentSystemFlag.IsActive, objCurrentSystemFlag.IsDelete);
                                if (IsUpdated)
                                {
                                    objCurrentSystemFlag.Value = BusinessClass.ThreadStatus.Running.ToString().Trim();
                                }
                            }
                            else if (CategoryThreadStatusIsStopped)
                            {
                                if (ItemThreadStatusIsStopped)
                                {
                                    if (SellerThreadStatusIsStopped)
                                    {
                                        bool IsUpdated = ObjBC.UpdateSystemFlag(objCurrentSystemFlag.ID, objCurrentSystemFlag.SystemFlagName, objCurrentSystemFlag.Title, objCurrentSystemFlag.FlagGroupID, BusinessClass.ThreadStatus.Stopped.ToString().Trim(), objCurrentSystemFlag.DefaultValue, objCurrentSystemFlag.DisplayOrder, objCurrentSystemFlag.IsActive, objCurrentSystemFlag.IsDelete);
                                        if (IsUpdated)
                                        {
                                            objCurrentSystemFlag.Value = BusinessClass.ThreadStatus.Stopped.ToString().Trim();
                                        }
                                    }
                                }
                            }

                        }
                        lstChildObj.Add(objCurrentSystemFlag.Value);
                    }
                    else
                    {
                        lstChildObj.Add("");
                    }
                }
                else
                {
                    lstChildObj.Add("");
                }

                objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                if (objCurrentSystemFlag != null)
                {
                    // Added as stored, without the empty check used above, and nothing is added
                    // when the flag is missing. This last list therefore holds two or three
                    // entries.
                    lstChildObj.Add(objCurrentSystemFlag.Value);
                }
                lstObj.Add(lstChildObj);

            }
        }
        catch (Exception ex)
        {
            lstObj = null;
            BusinessClass.AddErrorLog("ThreadSetting > GetThreadStatusByThreadType", ex, null);
        }
        return lstObj;
    }
    /// <summary>
    /// Replaces a group's thread list. It stores NumberOfThreads in the group's count flag, then
    /// builds that many ThreadJSON entries named with a CT, IT or ST prefix and a 1-based index.
    /// Each entry gets ThrotleTime plus an empty URL, status and operation, and the JSON of the
    /// list is stored. For example, seller, 3 and 10 give ST1, ST2 and ST3, each with NumberOfTime
    /// 10, and any earlier per-thread values are replaced. Returns the new JSON, or an empty string
    /// for an unknown type, no flags or an error.
    /// </summary>
    [WebMethod]
    public static string CreateNumberOfThreadsByThreadType(string TypeOfThread, string NumberOfThreads, string ThrotleTime)
    {
        string result = "";

        try
        {
            BusinessClass ObjBC = new BusinessClass();
            List<SystemFlag> lstSystemFlag = ObjBC.GetSystemFlags();
            // The group status is not checked here. The page enables the count controls only while
            // the group is Stopped.
            if (lstSystemFlag != null && lstSystemFlag.Count > 0)
            {
                SystemFlag objCurrentSystemFlag = null;

                if (TypeOfThread.ToString().Trim().ToLower() == "category")
                {
                    objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfCategoryThread".ToLower()).FirstOrDefault();
                }
                else if (TypeOfThread.ToString().Trim().ToLower() == "item")
                {
                    objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfItemThread".ToLower()).FirstOrDefault();
                }
                else if (TypeOfThread.ToString().Trim().ToLower() == "seller")
                {
                    objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfSellerThread".ToLower()).FirstOrDefault();
                }
                // The count is written even if the JSON flag later turns out to be missing, and
                // the result of this write is not checked.
                if (objCurrentSystemFlag != null)
                {
                    ObjBC.UpdateSystemFlag(objCurrentSystemFlag.ID, objCurrentSystemFlag.SystemFlagName, objCurrentSystemFlag.Title, objCurrentSystemFlag.FlagGroupID, NumberOfThreads, objCurrentSystemFlag.DefaultValue, objCurrentSystemFlag.DisplayOrder, objCurrentSystemFlag.IsActive, objCurrentSystemFlag.IsDelete);
                    objCurrentSystemFlag.Value = NumberOfThreads;

                }


                List<ThreadJSON> lstThreadJSON = new List<ThreadJSON>();
                // Empty or blank text builds an empty list, and zero or a negative number also
                // gives an empty list. Non-numeric text throws into the catch after the count flag
                // has already been written.
                if (NumberOfThreads.ToString().Trim() != "")
                {
                    int totalCount = Convert.ToInt32(NumberOfThreads.ToString().Trim());
                    for (int i = 0; i < totalCount; i++)
                    {
                        ThreadJSON objThreadJSON = new ThreadJSON();
                        // The caption repeats the name; for example, index 0 becomes CT1. An
                        // unknown type leaves both values null, but such a list is never stored,
                        // because no JSON flag is found below.
                        if (TypeOfThread.ToString().Trim().ToLower() == "category")
                        {
                            objThreadJSON.ThreadName = "CT" + (i + 1);
                            objThreadJSON.ThreadCaption = "CT" + (i + 1);
                        }
                        else if (TypeOfThread.ToString().Trim().ToLower() == "item")
                        {
                            objThreadJSON.ThreadName = "IT" + (i + 1);
                            objThreadJSON.ThreadCaption = "IT" + (i + 1);

                        }
                        else if (TypeOfThread.ToString().Trim().ToLower() == "seller")
                        {
                            objThreadJSON.ThreadName = "ST" + (i + 1);
                            objThreadJSON.ThreadCaption = "ST" + (i + 1);
                        }
                        // Every new thread gets the throttle text as sent, so it is empty if the
                        // argument was empty.
                        objThreadJSON.NumberOfTime = ThrotleTime;
                        objThreadJSON.CurrentUrl = "";
                        objThreadJSON.CurrentStatus = "";
                        objThreadJSON.CurrentThreadOperation = "";
                        lstThreadJSON.Add(objThreadJSON);
                    }
                }
                // The serialized list is also what the method returns, so the caller gets exactly
                // the stored text.
                string strThreadJson = ObjBC.ConvertListToJson(lstThreadJSON);
                objCurrentSystemFlag = null;

                if (TypeOfThread.ToString().Trim().ToLower() == "category")
                {
                    objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfCategoryThreadJson".ToLower()).FirstOrDefault();
                }
                else if (TypeOfThread.ToString().Trim().ToLower() == "item")
                {
                    objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfItemThreadJson".ToLower()).FirstOrDefault();
                }
                else if (TypeOfThread.ToString().Trim().ToLower() == "seller")
                {
                    objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfSellerThreadJson".ToLower()).FirstOrDefault();
                }

                if (objCurrentSystemFlag != null)
                {
                    ObjBC.UpdateSystemFlag(objCurrentSystemFlag.ID, objCurrentSystemFlag.SystemFlagName, objCurrentSystemFlag.Title, objCurrentSystemFlag.FlagGroupID, strThreadJson, objCurrentSystemFlag.DefaultValue, objCurrentSystemFlag.DisplayOrder, objCurrentSystemFlag.IsActive, objCurrentSystemFlag.IsDelete);
                    objCurrentSystemFlag.Value = strThreadJson;
                    result = strThreadJson;
                }
            }
        }
        catch (Exception ex)
        {
            result = "";
            BusinessClass.AddErrorLog("ThreadSetting > CreateNumberOfThreadsByThreadType", ex, null);
        }

        return result;
    }
    /// <summary>
    /// Applies start, stop or pause to one group or to all. The operation becomes the status
    /// Starting, Stopping or Pausing. That status is written to the group's manual-operation and
    /// current-status flags, then into every thread of its JSON through ChangeThreadJsonValues; for
    /// all, the two all-groups flags are written too. The result has one list per affected group,
    /// ordered all, category, item, seller. Each list holds the stored operation, the stored status
    /// and, if the JSON rewrite succeeded, the new JSON. For example, category with stop gives one
    /// list: Stopping, Stopping, JSON.
    /// </summary>
    [WebMethod]
    public static List<object> ChangeThreadOperationByThreadType(string TypeOfThread, string CurrentThreadOperation)
    {
        List<object> lstFinalObject = null;

        List<object> lstAllChildObj = null;
        List<object> lstCategoryChildObj = null;
        List<object> lstItemChildObj = null;
        List<object> lstSellerChildObj = null;

        try
        {
            BusinessClass ObjBC = new BusinessClass();
            List<SystemFlag> lstSystemFlag = ObjBC.GetSystemFlags();
            if (lstSystemFlag != null && lstSystemFlag.Count > 0)
            {
                SystemFlag objCurrentSystemFlag = null;

                string SelectedThreadStatus = "";
                bool updated = false;
                // Matching ignores case and spaces. Any other operation leaves
                // SelectedThreadStatus empty, and that empty text is what gets written to every
                // flag below.
                if (CurrentThreadOperation.ToString().Trim().ToLower() == "start")
                {                  
                    SelectedThreadStatus = BusinessClass.ThreadStatus.Starting.ToString().Trim();
                }
                else if (CurrentThreadOperation.ToString().Trim().ToLower() == "stop")
                {
                    SelectedThreadStatus = BusinessClass.ThreadStatus.Stopping.ToString().Trim();
                }
                else if (CurrentThreadOperation.ToString().Trim().ToLower() == "pause")
                {
                    SelectedThreadStatus = BusinessClass.ThreadStatus.Pausing.ToString().Trim();
                }

                // Created only after the flags load, so an empty flag list makes the method return
                // null.
                lstFinalObject = new List<object>();
               
                // The value all takes every branch below in turn. An unknown type takes none of
                // them and returns an empty list.
                if (TypeOfThread.ToString().Trim().ToLower() == "category" || TypeOfThread.ToString().Trim().ToLower() == "all")
                {
                    lstCategoryChildObj = new List<object>();
                    objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysManuallyCategoryThreadOperation".ToLower()).FirstOrDefault();
                    if (objCurrentSystemFlag != null)
                    {
                        
                        updated = ObjBC.UpdateSystemFlag(objCurrentSystemFlag.ID, objCurrentSystemFlag.SystemFlagName, objCurrentSystemFlag.Title, objCurrentSystemFlag.FlagGroupID, SelectedThreadStatus, objCurrentSystemFlag.DefaultValue, objCurrentSystemFlag.DisplayOrder, objCurrentSystemFlag.IsActive, objCurrentSystemFlag.IsDelete);
                        if (updated)
                        {
                            // The in-memory value changes only when the write succeeded, so the
                            // list reports what was stored: the old value after a failed write, or
                            // empty text for a missing flag.
                            objCurrentSystemFlag.Value = SelectedThreadStatus;
                        }
                        lstCategoryChildObj.Add(objCurrentSystemFlag.Value);
                    }
                    else
                    {
                        lstCategoryChildObj.Add("");
                    }
                    // The group's current status is set to the requested status right away, so
                    // GetAllThreadSettings and GetThreadStatusByThreadType show it, for example
                    // Stopping, until this flag is written again.
                    objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysCategoryScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                    if (objCurrentSystemFlag != null)
                    {
                        updated = ObjBC.UpdateSystemFlag(objCurrentSystemFlag.ID, objCurrentSystemFlag.SystemFlagName, objCurrentSystemFlag.Title, objCurrentSystemFlag.FlagGroupID, SelectedThreadStatus, objCurrentSystemFlag.DefaultValue, objCurrentSystemFlag.DisplayOrder, objCurrentSystemFlag.IsActive, objCurrentSystemFlag.IsDelete);
                        if (updated)
                        {
                            objCurrentSystemFlag.Value = SelectedThreadStatus;
                        }
                        lstCategoryChildObj.Add(objCurrentSystemFlag.Value);
                    }
                    else
                    {
                        lstCategoryChildObj.Add("");
                    }
                }
                if (TypeOfThread.ToString().Trim().ToLower() == "item" || TypeOfThread.ToString().Trim().ToLower() == "all")
                {
                    lstItemChildObj = new List<object>();
                    objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysManuallyItemThreadOperation".ToLower()).FirstOrDefault();
                    if (objCurrentSystemFlag != null)
                    {
                        updated = ObjBC.UpdateSystemFlag(objCurrentSystemFlag.ID, objCurrentSystemFlag.SystemFlagName, objCurrentSystemFlag.Title, objCurrentSystemFlag.FlagGroupID, SelectedThreadStatus, objCurrentSystemFlag.DefaultValue, objCurrentSystemFlag.DisplayOrder, objCurrentSystemFlag.IsActive, objCurrentSystemFlag.IsDelete);
                        if (updated)
                        {
                            objCurrentSystemFlag.Value = SelectedThreadStatus;
                        }
                        lstItemChildObj.Add(objCurrentSystemFlag.Value);
                    }
                    else
                    {
                        lstItemChildObj.Add("");
                    }
                    objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysItemScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                    if (objCurrentSystemFlag != null)
                    {
                        updated = ObjBC.UpdateSystemFlag(objCurrentSystemFlag.ID, objCurrentSystemFlag.SystemFlagName, objCurrentSystemFlag.Title, objCurrentSystemFlag.FlagGroupID, SelectedThreadStatus, objCurrentSystemFlag.DefaultValue, objCurrentSystemFlag.DisplayOrder, objCurrentSystemFlag.IsActive, objCurrentSystemFlag.IsDelete);
                        if (updated)
                        {
                            objCurrentSystemFlag.Value = SelectedThreadStatus;
                        }
                        lstItemChildObj.Add(objCurrentSystemFlag.Value);
                    }
                    else
                    {
                        lstItemChildObj.Add("");
                    }
                }
                if (TypeOfThread.ToString().Trim().ToLower() == "seller" || TypeOfThread.ToString().Trim().ToLower() == "all")
                {
                    lstSellerChildObj = new List<object>();
                    objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysManuallySellerThreadOperation".ToLower()).FirstOrDefault();
                    if (objCurrentSystemFlag != null)
                    {
                        updated = ObjBC.UpdateSystemFlag(objCurrentSystemFlag.ID, objCurrentSystemFlag.SystemFlagName, objCurrentSystemFlag.Title, objCurrentSystemFlag.FlagGroupID, SelectedThreadStatus, objCurrentSystemFlag.DefaultValue, objCurrentSystemFlag.DisplayOrder, objCurrentSystemFlag.IsActive, objCurrentSystemFlag.IsDelete);
                        if (updated)
                        {
                            objCurrentSystemFlag.Value = SelectedThreadStatus;
                        }
                        lstSellerChildObj.Add(objCurrentSystemFlag.Value);
                    }
                    else
                    {
                        lstSellerChildObj.Add("");
                    }
                    objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysSellerScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                    if (objCurrentSystemFlag != null)
                    {
                        updated = ObjBC.UpdateSystemFlag(objCurrentSystemFlag.ID, objCurrentSystemFlag.SystemFlagName, objCurrentSystemFlag.Title, objCurrentSystemFlag.FlagGroupID, SelectedThreadStatus, objCurrentSystemFlag.DefaultValue, objCurrentSystemFlag.DisplayOrder, objCurrentSystemFlag.IsActive, objCurrentSystemFlag.IsDelete);
                        if (updated)
                        {
                            objCurrentSystemFlag.Value = SelectedThreadStatus;
                        }
                        lstSellerChildObj.Add(objCurrentSystemFlag.Value);
                    }
                    else
                    {
                        lstSellerChildObj.Add("");
                    }
                }

                if (TypeOfThread.ToString().Trim().ToLower() == "all")
                {
                    lstAllChildObj = new List<object>();
                    // For all, the all-groups operation and status flags receive the same status,
                    // and GetThreadStatusByThreadType later compares that status with the groups.
                    objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysManuallyAllThreadOperation".ToLower()).FirstOrDefault();
                    if (objCurrentSystemFlag != null)
                    {
                        updated = ObjBC.UpdateSystemFlag(objCurrentSystemFlag.ID, objCurrentSystemFlag.SystemFlagName, objCurrentSystemFlag.Title, objCurrentSystemFlag.FlagGroupID, SelectedThreadStatus, objCurrentSystemFlag.DefaultValue, objCurrentSystemFlag.DisplayOrder, objCurrentSystemFlag.IsActive, objCurrentSystemFlag.IsDelete);
                        if (updated)
                        {
                            objCurrentSystemFlag.Value = SelectedThreadStatus;
                        }
                        lstAllChildObj.Add(objCurrentSystemFlag.Value);
                    }
                    else
                    {
                        lstAllChildObj.Add("");
                    }
                    objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToLower().ToString().Trim() == "SysAllThreadCurrentStatus".ToLower()).FirstOrDefault();
                    if (objCurrentSystemFlag != null)
                    {
                        updated = ObjBC.UpdateSystemFlag(objCurrentSystemFlag.ID, objCurrentSystemFlag.SystemFlagName, objCurrentSystemFlag.Title, objCurrentSystemFlag.FlagGroupID, SelectedThreadStatus, objCurrentSystemFlag.DefaultValue, objCurrentSystemFlag.DisplayOrder, objCurrentSystemFlag.IsActive, objCurrentSystemFlag.IsDelete);
                        if (updated)
                        {
                            objCurrentSystemFlag.Value = SelectedThreadStatus;
                        }
                        lstAllChildObj.Add(objCurrentSystemFlag.Value);
                    }
                    else
                    {
                        lstAllChildObj.Add("");
                    }
                }



                // Thread rows are rewritten after all the status flags. A missing or empty JSON
                // flag gives an empty string, which is not added, so that child list then has two
                // entries instead of three.
                objCurrentSystemFlag = null;
                if (TypeOfThread.ToString().Trim().ToLower() == "category" || TypeOfThread.ToString().Trim().ToLower() == "all")
                { 
                    objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfCategoryThreadJson".ToLower()).FirstOrDefault();
                    string ChangeThreadJSONValueresult = ChangeThreadJsonValues(objCurrentSystemFlag, SelectedThreadStatus);
                    if (ChangeThreadJSONValueresult != "")
                    {
                        lstCategoryChildObj.Add(ChangeThreadJSONValueresult);

                    }
                }
                if (TypeOfThread.ToString().Trim().ToLower() == "item" || TypeOfThread.ToString().Trim().ToLower() == "all")
                {
                    objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfItemThreadJson".ToLower()).FirstOrDefault();
                    string ChangeThreadJSONValueresult = ChangeThreadJsonValues(objCurrentSystemFlag, SelectedThreadStatus);
                    if (ChangeThreadJSONValueresult != "")
                    {
                        lstItemChildObj.Add(ChangeThreadJSONValueresult);
                    }
                }
                if (TypeOfThread.ToString().Trim().ToLower() == "seller" || TypeOfThread.ToString().Trim().ToLower() == "all")
                {
                    objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfSellerThreadJson".ToLower()).FirstOrDefault();
                    string ChangeThreadJSONValueresult = ChangeThreadJsonValues(objCurrentSystemFlag, SelectedThreadStatus);
                    if (ChangeThreadJSONValueresult != "")
                    {
                        lstSellerChildObj.Add(ChangeThreadJSONValueresult);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            lstFinalObject = null;
            BusinessClass.AddErrorLog("ThreadSetting > ChangeThreadOperationByThreadType", ex, null);
        }
        // The result is assembled after the try block so the order stays all, category, item,
        // seller. When the catch has set the list to null, nothing is added and null is returned.
        if (lstFinalObject != null)
        {
            if (TypeOfThread.ToString().Trim().ToLower() == "all")
            {
                lstFinalObject.Add(lstAllChildObj);
            }
            if (TypeOfThread.ToString().Trim().ToLower() == "category" || TypeOfThread.ToString().Trim().ToLower() == "all")
            {
                lstFinalObject.Add(lstCategoryChildObj);
            }
            if (TypeOfThread.ToString().Trim().ToLower() == "item" || TypeOfThread.ToString().Trim().ToLower() == "all")
            {
                lstFinalObject.Add(lstItemChildObj);
            }
            if (TypeOfThread.ToString().Trim().ToLower() == "seller" || TypeOfThread.ToString().Trim().ToLower() == "all")
            {
                lstFinalObject.Add(lstSellerChildObj);
            }
        }
        return lstFinalObject;


    }

    /// <summary>
    /// Sets CurrentThreadOperation and CurrentStatus of every thread in a group's JSON flag to one
    /// value, for example Stopping for both CT1 and CT2, and saves the flag. After a successful
    /// write it also updates the passed flag's Value and returns the new JSON. A null flag, empty
    /// JSON, an empty list, a failed write or an exception each return an empty string.
    /// </summary>
    public static string ChangeThreadJsonValues(SystemFlag objSystemFlag, string SelectedValue)
    {
        string result = "";
        try
        {
            bool IsUpdated = false;
            if (objSystemFlag != null && !string.IsNullOrEmpty(objSystemFlag.Value))
            {

                JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                List<ThreadJSON> lstThreadJSON = (List<ThreadJSON>)jsSerializer.Deserialize(objSystemFlag.Value.ToString().Trim(), typeof(List<ThreadJSON>));
                if (lstThreadJSON != null && lstThreadJSON.Count > 0)
                {
                    foreach (ThreadJSON objThreadJSON in lstThreadJSON)
                    {
                        // Both fields receive the same text.
                        objThreadJSON.CurrentThreadOperation = SelectedValue;
                        objThreadJSON.CurrentStatus = SelectedValue;
                    }
                    BusinessClass ObjBC = new BusinessClass();
                    string strThreadJson = ObjBC.ConvertListToJson(lstThreadJSON);
                    IsUpdated = ObjBC.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, strThreadJson, objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                    if (IsUpdated)
                    {
                        objSystemFlag.Value = strThreadJson;
                        result = objSystemFlag.Value;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            result = "";
            BusinessClass.AddErrorLog("ThreadSetting > ChangeThreadJsonValues", ex, null);
        }
        return result;
    }

    /// <summary>
    /// Returns "1" when any of the three data-extraction error logs in the ErrorLog folder under
    /// SysLogFilePath has at least one line, and an empty string otherwise. The path is joined with
    /// backslashes, so Windows-style paths are expected. A missing folder or file counts as having
    /// no errors.
    /// </summary>
    [WebMethod]
    public static string CheckDataExtractionContainsErrorOrNot()
    {
        string result = "";
        try
        {
            BusinessClass ObjBC = new BusinessClass();
            List<SystemFlag> lstSystemFlag = ObjBC.GetSystemFlags();
            if (lstSystemFlag != null && lstSystemFlag.Count > 0)
            {
                SystemFlag objCurrentSystemFlag = lstSystemFlag.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysLogFilePath".ToLower()).FirstOrDefault();

                if (objCurrentSystemFlag != null)
                {
                    // A null flag value throws here, and the catch leaves the result empty.
                    string FilePath = objCurrentSystemFlag.Value.ToString().Trim();

                    if (!string.IsNullOrEmpty(FilePath))
                    {
                        FilePath = FilePath + "\\ErrorLog";
                        if (Directory.Exists(FilePath))
                        {
                            if (File.Exists(FilePath + "\\CategoryDataExtractionErrorLog.txt"))
                            {
                                // ReadAllLines loads the whole file only to count its lines. A
                                // file with no content gives zero lines, while a single empty line
                                // counts as one.
                                List<string> CurrentLogFileContent = File.ReadAllLines(FilePath + "\\CategoryDataExtractionErrorLog.txt").ToList();
                                if (CurrentLogFileContent != null && CurrentLogFileContent.Count > 0)
                                {
                                    result = "1";
                                }
                            }
                            if (File.Exists(FilePath + "\\ItemDataExtractionErrorLog.txt"))
                            {
                                List<string> CurrentLogFileContent = File.ReadAllLines(FilePath + "\\ItemDataExtractionErrorLog.txt").ToList();
                                if (CurrentLogFileContent != null && CurrentLogFileContent.Count > 0)
                                {
                                    result = "1";
                                }
                            }
                            if (File.Exists(FilePath + "\\SellerDataExtractionErrorLog.txt"))
                            {
                                List<string> CurrentLogFileContent = File.ReadAllLines(FilePath + "\\SellerDataExtractionErrorLog.txt").ToList();
                                if (CurrentLogFileContent != null && CurrentLogFileContent.Count > 0)
                                {
                                    result = "1";
                                }
                            }
                        }
                    }
                }
            }

        }
        catch (Exception ex)
        {
            // The catch does not reset result. If one file was already found with lines before a
            // later read fails, the answer is still "1".
            BusinessClass.AddErrorLog("ThreadSetting > CheckDataExtractionContainsErrorOrNot", ex, null);
        }
        return result;
    }
}
