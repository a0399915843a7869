using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers; //*** For Timers. To use timer, elapsed event and other event related to timer
using System.IO;
using System.Configuration.Install;
using System.Diagnostics;
using System.ServiceProcess;//*** It provides the process infrastructure for implementing custom services. This includes base classes 
//that you inherit from to implement a service application, a class library that a client application can use 
//to start, stop, and control a service application, and a design-time component that provides basic access to the installation functionality of the service application.
using System.Configuration; //***For Use ConfigurationManager or app.config setting file.
using System.ComponentModel;//***For Use BackgroundWorker.
using MercadoLibre.Classes;

namespace MercadoLibre
{
    public partial class MercadoLibreService : ServiceBase
    {
        /// <summary>
        /// Members are used only by name. ToString() gives the text written into status and
        /// operation flags, and incoming flag text is compared with the lowercased name. Renaming a
        /// member therefore changes what is exchanged with the web service, while the numeric
        /// values play no part in this code.
        /// </summary>
        public enum ThreadStatus
        {
            Ready = 1,
            /// <summary>
            /// When read from a manual operation flag it requests a start. When SyncCategoryThread
            /// writes it into the Item and Seller routine statuses, it queues those routines for
            /// the current scheduled cycle.
            /// </summary>
            Starting = 2,
            /// <summary>
            /// Written into a routine status once a start has been approved, before that routine's
            /// worker has launched anything.
            /// </summary>
            Started = 3,
            Completed = 4,
            /// <summary>
            /// When read from a manual operation flag it makes ManageThreadOperation call the
            /// matching Stop method for that routine.
            /// </summary>
            Stopping = 5,
            /// <summary>
            /// The resting status. Completion and Stop handlers write it. SyncCategoryThread
            /// requires it before a scheduled category start. ChangeLastScheduleDateTime requires
            /// it of all three routines before it moves the due time.
            /// </summary>
            Stopped = 6,
            Pausing = 7,
            Paused = 8,
            /// <summary>
            /// Written into a routine status from inside its sync worker. It is also written into
            /// the overall schedule status when a scheduled cycle begins.
            /// </summary>
            Running = 9,
            Waiting = 10
        }

        /// <summary>
        /// The lowercase names are matched against the lowercased SysScheduleRoutineDuration text
        /// in ChangeLastScheduleDateTime. Any other text, including an empty value, leaves the due
        /// time unchanged when a cycle closes.
        /// </summary>
        public enum ScheduleDuration
        {
            daily = 1,
            weekly = 2,
            monthly = 3
        }

        /// <summary>
        /// Holds the last flag list returned by the web service; a failed fetch keeps the previous
        /// list. Every lookup by name and every write-back takes ID, Title, group, default, order
        /// and state from these entries. Several handlers also overwrite an entry's Value locally,
        /// so ChangeLastScheduleDateTime sees a new status before the next refresh arrives.
        /// </summary>
        private List<SystemFlag> SystemFlagList = null;
        /// <summary>
        /// Long-lived client used for CheckNewItemFound and CheckNewSellerFound. Every flag write
        /// instead builds a short-lived local client with the same name, which hides this field
        /// inside those blocks.
        /// </summary>
        private MercadoLibreSevice.MercadoLibre objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
        /// <summary>
        /// Timer period in minutes, read from SysWindowServiceSettingThreadCallTime. It is applied
        /// only once, when the constructor creates the timer, so later changes to the flag reach
        /// this field but not the running timer.
        /// </summary>
        private double? WindowServiceSettingThreadCallTime = null;
        private System.Timers.Timer objUpdatedSystemSetting = null;
        /// <summary>
        /// Refresh worker of the current tick. It is non-null while a refresh and
        /// ManageThreadOperation are in progress, so objUpdatedSystemSetting_Elapsed skips new
        /// ticks until the completion handler clears it.
        /// </summary>
        private BackgroundWorker BWUpdatedSystemSetting = null;
        /// <summary>
        /// All-thread operation text, already trimmed and lowercased. When it reads starting,
        /// Category, Item and Seller are chained one after another through IsCallItemThread and
        /// IsCallSellerThread. When it reads stopped, scheduled Item and Seller starts wait while
        /// an earlier routine is running.
        /// </summary>
        private string SysManuallyAllThreadOperation = "";
        private string SysAllThreadCurrentStatus = "";
        private string SysScheduleOriginalDate = "";
        private string SysScheduleRoutineStartTime = "";
        private string SysScheduleRoutineDuration = "";
        private string SysScheduleLastSyncDatetime = "";
        /// <summary>
        /// Holds the time at which the next scheduled cycle is due. SyncCategoryThread starts a
        /// cycle once the current time reaches it, and ChangeLastScheduleDateTime writes the next
        /// computed time into this flag when a cycle ends.
        /// </summary>
        private string SysScheduleLastSyncCompletedDatetime = "";
        /// <summary>
        /// Overall schedule status. It is set to Running when SyncCategoryThread opens a cycle and
        /// to Stopped when ChangeLastScheduleDateTime closes it.
        /// </summary>
        private string SysScheduleRoutineCurrentStatus = "";
        /// <summary>
        /// Text such as true or false, turned into a bool with Convert.ToBoolean in
        /// ManageThreadOperation. An empty value skips every scheduled start.
        /// </summary>
        private string SysScheduleIsActive = "";
        private string SysScheduleWeekDay = "";
        private string SysScheduleMonthDay = "";
        private string SysCategoryScheduleIsActive = "";
        private string SysCategoryScheduleOriginalDate = "";
        private string SysCategoryScheduleRoutineStartTime = "";
        private string SysCategoryScheduleRoutineDuration = "";
        private string SysCategoryScheduleLastSyncDatetime = "";
        private string SysCategoryScheduleLastSyncCompletedDatetime = "";
        /// <summary>
        /// SyncCategoryThread starts a scheduled category run only while this reads stopped.
        /// </summary>
        private string SysCategoryScheduleRoutineCurrentStatus = "";
        /// <summary>
        /// Manual request for the category sync: starting asks for a run and stopping asks for a
        /// stop. The service writes the flag back to empty when a manual run ends or a stop is
        /// handled, and ManageThreadOperation treats empty the same as stopped.
        /// </summary>
        private string SysManuallyCategoryThreadOperation = "";
        private string SysManuallyCategoryLastSyncDatetime = "";
        private string SysManuallyCategoryLastSyncCompletedDatetime = "";

        /// <summary>
        /// True from the moment a category start is approved until BWCategory_RunWorkerCompleted
        /// finishes. It blocks a second start, and it makes StopCategoryThread kill the running
        /// process instead of only resetting flags.
        /// </summary>
        private bool IsRunningCategoryThread = false;
        /// <summary>
        /// Marks the current category run as started by the manual flag. Only then does the
        /// completion handler clear the manual operation and write the manual completion time. The
        /// seller chain gate also reads it.
        /// </summary>
        private bool IsManuallyCategoryThreadRunning = false;
        /// <summary>
        /// Number of attempts for each web call. For example, fail, fail, succeed makes three calls
        /// and logs nothing. Three failures log once with Count = 3, and the value is not written.
        /// </summary>
        private static int MaxRequestCount = 3;
        private static StackTrace objStackTrace = new StackTrace();

        /// <summary>
        /// Console process of the current category run. It is disposed and set to null when the
        /// process exits or is killed, and a new run starts only while both this field and
        /// BWCategory are null.
        /// </summary>
        private System.Diagnostics.Process ObjCategoryProcess = null;
        private BackgroundWorker BWCategory = null;
        private System.Diagnostics.Process ObjItemProcess = null;
        private BackgroundWorker BWItem = null;
        private string SysItemScheduleIsActive = "";
        private string SysItemScheduleOriginalDate = "";
        private string SysItemScheduleRoutineStartTime = "";
        private string SysItemScheduleRoutineDuration = "";
        private string SysItemScheduleLastSyncDatetime = "";
        private string SysItemScheduleLastSyncCompletedDatetime = "";
        /// <summary>
        /// SyncItemThread starts a scheduled item run only while this reads starting.
        /// SyncCategoryThread writes that value when a scheduled cycle opens.
        /// </summary>
        private string SysItemScheduleRoutineCurrentStatus = "";
        private string SysManuallyItemThreadOperation = "";
        private string SysManuallyItemLastSyncDatetime = "";
        private string SysManuallyItemLastSyncCompletedDatetime = "";
        /// <summary>
        /// Plays the same role for items as IsRunningCategoryThread. ManageThreadOperation also
        /// reads it in the seller gates.
        /// </summary>
        private bool IsRunningItemThread = false;
        private bool IsManuallyItemThreadRunning = false;

        private System.Diagnostics.Process ObjSellerProcess = null;
        private BackgroundWorker BWSeller = null;
        private string SysSellerScheduleIsActive = "";
        private string SysSellerScheduleOriginalDate = "";
        private string SysSellerScheduleRoutineStartTime = "";
        private string SysSellerScheduleRoutineDuration = "";
        private string SysSellerScheduleLastSyncDatetime = "";
        private string SysSellerScheduleLastSyncCompletedDatetime = "";
        /// <summary>
        /// SyncSellerThread starts a scheduled seller run only while this reads starting.
        /// </summary>
        private string SysSellerScheduleRoutineCurrentStatus = "";
        private string SysManuallySellerThreadOperation = "";
        private string SysManuallySellerLastSyncDatetime = "";
        private string SysManuallySellerLastSyncCompletedDatetime = "";
        private bool IsRunningSellerThread = false;
        private bool IsManuallySellerThreadRunning = false;

        /// <summary>
        /// True from a scheduled category start until ChangeLastScheduleDateTime sees all three
        /// routines stopped. Scheduled Item and Seller starts and the due-time update all require
        /// it.
        /// </summary>
        private bool IsScheduleRunning = false;
        /// <summary>
        /// Per-routine markers for the current scheduled cycle. Each is raised when its routine is
        /// picked up, and all are cleared together in ChangeLastScheduleDateTime, so each routine
        /// is picked up once per cycle.
        /// </summary>
        private bool IsCategoryScheduleRunning = false;
        private bool IsItemScheduleRunning = false;
        private bool IsSellerScheduleRunning = false;

        /// <summary>
        /// Raised by BWItem_RunWorkerCompleted when the all-thread operation reads starting, which
        /// lets the seller gate in ManageThreadOperation release a manual seller start. It is
        /// cleared when a seller run starts, ends or is stopped.
        /// </summary>
        private bool IsCallSellerThread = false;
        /// <summary>
        /// Raised by BWCategory_RunWorkerCompleted under the same condition, to release a chained
        /// manual item start. It is cleared when an item run starts, ends or is stopped.
        /// </summary>
        private bool IsCallItemThread = false;

        /// <summary>
        /// All setup happens when the object is built rather than in OnStart, including the first
        /// flag fetch and the start of the polling timer. Any exception is logged and the object is
        /// still created, possibly without a timer.
        /// </summary>
        public MercadoLibreService()
        {
            try
            {
                InitializeComponent();
                // Assigned after InitializeComponent, so it overrides the name the designer sets
                // there.
                this.ServiceName = @"My MercadoLibreService";
                this.EventLog.Log = @"Application";

                // These Flags set whether or not to handle that specific
                //  type of event. Set to true if you need it, false otherwise.
                this.CanHandlePowerEvent = true;
                this.CanHandleSessionChangeEvent = true;
                this.CanPauseAndContinue = true;
                this.CanShutdown = true;
                this.CanStop = true;

                #region Set Error Log File Name
                // Fixed once per service start from the clock, with day, month, year, hour,
                // minute, second and millisecond joined by dashes and not zero-padded. For
                // example, a time of 14:05:09.042 contributes 14, 5, 9 and 42 to the name.
                Library.ErrorLogFileName = "ErrorLog-" + DateTime.Now.Day + "-" + DateTime.Now.Month + "-" + DateTime.Now.Year + "-" + DateTime.Now.Hour + "-" + DateTime.Now.Minute + "-" + DateTime.Now.Second + "-" + DateTime.Now.Millisecond + ".txt";
                #endregion

                if (objMercadoLibreService == null)
                {
                    objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                }

                // Both chain signals start lowered, so a chained manual run cannot continue from
                // state left by an earlier process.
                IsCallSellerThread = false;
                IsCallItemThread = false;

                // Runs synchronously, so construction waits at least the ten seconds that
                // GetSystemFlagList sleeps, plus the web calls. It sets
                // WindowServiceSettingThreadCallTime when that flag is present.
                GetSystemFlagAndSetVariables();

                // Only a missing flag, an empty list or a failed fetch leaves the value null. A
                // flag whose value and default are both empty gives 0, which passes this check.
                // The fallback of 0.16 minutes is 0.16 × 60 × 1000 = 9600 ms, just under ten
                // seconds.
                if (!WindowServiceSettingThreadCallTime.HasValue)
                {
                    WindowServiceSettingThreadCallTime = 0.16;
                }

                // Always true here after the fallback above. System.Timers.Timer rejects an
                // interval of zero or less with an ArgumentException;
                // StartGetUpdatedSystemSettingTimer logs it, and then no ticks occur.
                if (WindowServiceSettingThreadCallTime.HasValue)
                {
                    StartGetUpdatedSystemSettingTimer(Convert.ToDouble(WindowServiceSettingThreadCallTime));
                }

                // Written to the Application log chosen above.
                EventLog.WriteEntry("Start My Service : " + System.DateTime.Now);

            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("MercadoLibreService", ex);
            }
        }

        #region StartGetUpdatedSystemSettingTimer
        /// <summary>
        /// Builds the single polling timer from a period in minutes. For example, 2 gives 2 × 60 ×
        /// 1000 = 120000 ms between ticks.
        /// </summary>
        private void StartGetUpdatedSystemSettingTimer(double Interval)
        {
            try
            {
                objUpdatedSystemSetting = new System.Timers.Timer();
                objUpdatedSystemSetting.Interval = Interval * 60 * 1000; //*** ( 1 second = 1000 milliseconds ) Set the interval in milliseconds which event fire.
                // Repeats every interval until disposed. Each Elapsed runs on a thread-pool
                // thread, and overlap with a slow refresh is handled by the busy check in the
                // handler.
                objUpdatedSystemSetting.AutoReset = true;
                // Setting Enabled already starts the count. Start below sets the same state, and
                // the first Elapsed comes only after a full interval.
                objUpdatedSystemSetting.Enabled = true;
                // The handler is attached before the first interval can pass, so no tick is lost.
                objUpdatedSystemSetting.Elapsed += new System.Timers.ElapsedEventHandler(objUpdatedSystemSetting_Elapsed);
                objUpdatedSystemSetting.Start();
            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("StartGetUpdatedSystemSettingTimer", ex);
            }

        }
        #endregion

        #region objUpdatedSystemSetting_Elapsed
        /// <summary>
        /// Starts at most one refresh at a time; a tick that finds the previous worker still busy
        /// does nothing. With the 9600 ms default and the ten-second sleep in GetSystemFlagList, a
        /// refresh outlasts one interval. The ticks at 9.6 s and 28.8 s start work and the tick at
        /// 19.2 s is skipped, giving about one refresh every 19.2 s.
        /// </summary>
        void objUpdatedSystemSetting_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                if (BWUpdatedSystemSetting == null)
                {
                    // A new worker is built for every refresh with both handlers attached, so no
                    // handler state carries over between ticks.
                    BWUpdatedSystemSetting = new BackgroundWorker();
                    BWUpdatedSystemSetting.WorkerSupportsCancellation = true;
                    BWUpdatedSystemSetting.DoWork += new DoWorkEventHandler(BWUpdatedSystemSetting_DoWork);
                    BWUpdatedSystemSetting.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BWUpdatedSystemSetting_RunWorkerCompleted);
                    BWUpdatedSystemSetting.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("objUpdatedSystemSetting_Elapsed", ex);
            }
        }

        /// <summary>
        /// The refresh comes first so that ManageThreadOperation acts on the flags just read. When
        /// the fetch fails, it acts on the previous snapshot.
        /// </summary>
        void BWUpdatedSystemSetting_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                GetSystemFlagAndSetVariables();

                ManageThreadOperation();

            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("BWUpdatedSystemSetting_DoWork", ex);
            }
        }

        /// <summary>
        /// Console output is visible only when the code runs under a console host.
        /// </summary>
        void BWUpdatedSystemSetting_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (e.Cancelled)
                {
                    Console.WriteLine("GetInfo Thread Cancel");
                }
                else if (e.Error != null)
                {
                    Console.WriteLine("GetInfo Thread Error : " + e.Error.Message);
                }
                else
                {
                    Console.WriteLine("GetInfo Thread run completed.");
                }

                if (BWUpdatedSystemSetting != null)
                {
                    // Disposing and clearing the worker is what lets the next tick start a new
                    // refresh.
                    BWUpdatedSystemSetting.Dispose();
                    BWUpdatedSystemSetting = null;
                }
            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("BWUpdatedSystemSetting_RunWorkerCompleted", ex);
            }
        }
        #endregion
        /// <summary>
        /// Fetches the flag list and copies each known flag into its field. One try block covers
        /// every assignment, so an exception partway through, such as a non-numeric timer value or
        /// a flag with a null name, leaves the remaining fields at their previous values for this
        /// tick.
        /// </summary>
        private void GetSystemFlagAndSetVariables()
        {
            try
            {
                // Blocks for the ten-second sleep in GetSystemFlagList and for up to three web
                // attempts. It returns null when every attempt fails.
                List<SystemFlag> objSystemFlagList = GetSystemFlagList();

                // A null result keeps the earlier list, so the fields below are read again from
                // the previous snapshot rather than cleared.
                if (objSystemFlagList != null)
                {
                    SystemFlagList = objSystemFlagList;
                }

                if (SystemFlagList != null)
                {
                    // An empty list skips every assignment, leaving all fields as they were.
                    if (SystemFlagList.Count > 0)
                    {
                        SystemFlag objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysWindowServiceSettingThreadCallTime".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                WindowServiceSettingThreadCallTime = Convert.ToDouble(objSystemFlag.Value.Trim().ToLower());
                            }
                            else if (!string.IsNullOrEmpty(objSystemFlag.DefaultValue))
                            {
                                WindowServiceSettingThreadCallTime = Convert.ToDouble(objSystemFlag.DefaultValue.Trim().ToLower());
                            }
                            else
                            {
                                WindowServiceSettingThreadCallTime = 0;
                            }
                        }

                        // Every flag below follows one pattern. Names are compared after trimming
                        // and lowercasing both sides, and the first match wins if a name repeats.
                        // The value is stored trimmed and lowercased, an empty value stores an
                        // empty string, and a flag missing from the list leaves its field
                        // unchanged.
                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysScheduleOriginalDate".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysScheduleOriginalDate = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysScheduleOriginalDate = "";
                            }
                        }

                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysScheduleRoutineStartTime".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysScheduleRoutineStartTime = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysScheduleRoutineStartTime = "";
                            }
                        }

                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysScheduleRoutineDuration".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysScheduleRoutineDuration = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysScheduleRoutineDuration = "";
                            }
                        }

                        // SyncCategoryThread, SyncItemThread and SyncSellerThread each overwrite
                        // this with the start time of their scheduled routine.
                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysScheduleLastSyncDatetime".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysScheduleLastSyncDatetime = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysScheduleLastSyncDatetime = "";
                            }
                        }

                        // Stored lowercased like the other fields. SyncCategoryThread parses this
                        // field, while ChangeLastScheduleDateTime reads the raw value from the
                        // cached list instead.
                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysScheduleLastSyncCompletedDatetime".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysScheduleLastSyncCompletedDatetime = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysScheduleLastSyncCompletedDatetime = "";
                            }
                        }

                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysScheduleRoutineCurrentStatus = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysScheduleRoutineCurrentStatus = "";
                            }
                        }

                        // Lowercasing turns True into true; Convert.ToBoolean in
                        // ManageThreadOperation accepts either form.
                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysScheduleIsActive".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysScheduleIsActive = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysScheduleIsActive = "";
                            }
                        }

                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysScheduleWeekDay".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysScheduleWeekDay = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysScheduleWeekDay = "";
                            }
                        }

                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysScheduleMonthDay".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysScheduleMonthDay = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysScheduleMonthDay = "";
                            }
                        }

                        // Chaining control for all three routines. BWSeller_RunWorkerCompleted
                        // writes it back to Stopped when a chained manual run finishes.
                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysManuallyAllThreadOperation".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysManuallyAllThreadOperation = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysManuallyAllThreadOperation = "";
                            }
                        }

                        // Written back to Stopped together with the all-thread operation at the
                        // end of a chained run.
                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysAllThreadCurrentStatus".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysAllThreadCurrentStatus = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysAllThreadCurrentStatus = "";
                            }
                        }

                        // First of the three manual operation fields. Together they decide in
                        // ManageThreadOperation whether any manual request is pending, in which
                        // case scheduled starts must wait.
                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysManuallyCategoryThreadOperation".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysManuallyCategoryThreadOperation = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysManuallyCategoryThreadOperation = "";
                            }
                        }

                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysManuallyCategoryLastSyncDatetime".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysManuallyCategoryLastSyncDatetime = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysManuallyCategoryLastSyncDatetime = "";
                            }
                        }

                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysManuallyCategoryLastSyncCompletedDatetime".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysManuallyCategoryLastSyncCompletedDatetime = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysManuallyCategoryLastSyncCompletedDatetime = "";
                            }
                        }

                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysCategoryScheduleOriginalDate".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysCategoryScheduleOriginalDate = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysCategoryScheduleOriginalDate = "";
                            }
                        }

                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysCategoryScheduleRoutineStartTime".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysCategoryScheduleRoutineStartTime = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysCategoryScheduleRoutineStartTime = "";
                            }
                        }

                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysCategoryScheduleRoutineDuration".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysCategoryScheduleRoutineDuration = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysCategoryScheduleRoutineDuration = "";
                            }
                        }

                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysCategoryScheduleLastSyncDatetime".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysCategoryScheduleLastSyncDatetime = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysCategoryScheduleLastSyncDatetime = "";
                            }
                        }

                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysCategoryScheduleLastSyncCompletedDatetime".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysCategoryScheduleLastSyncCompletedDatetime = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysCategoryScheduleLastSyncCompletedDatetime = "";
                            }
                        }

                        // SyncCategoryThread compares this with stopped. The value comes from the
                        // web side at each refresh, and the handlers here write it to Started,
                        // Running and Stopped in turn.
                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysCategoryScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysCategoryScheduleRoutineCurrentStatus = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysCategoryScheduleRoutineCurrentStatus = "";
                            }
                        }

                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysCategoryScheduleIsActive".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysCategoryScheduleIsActive = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysCategoryScheduleIsActive = "";
                            }
                        }

                        // Manual item request. It has the same meaning as the category one, and it
                        // is also cleared by the item stop and completion paths.
                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysManuallyItemThreadOperation".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysManuallyItemThreadOperation = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysManuallyItemThreadOperation = "";
                            }
                        }

                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysManuallyItemLastSyncDatetime".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysManuallyItemLastSyncDatetime = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysManuallyItemLastSyncDatetime = "";
                            }
                        }

                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysManuallyItemLastSyncCompletedDatetime".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysManuallyItemLastSyncCompletedDatetime = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysManuallyItemLastSyncCompletedDatetime = "";
                            }
                        }

                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysItemScheduleOriginalDate".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysItemScheduleOriginalDate = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysItemScheduleOriginalDate = "";
                            }
                        }

                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysItemScheduleRoutineStartTime".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysItemScheduleRoutineStartTime = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysItemScheduleRoutineStartTime = "";
                            }
                        }

                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysItemScheduleRoutineDuration".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysItemScheduleRoutineDuration = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysItemScheduleRoutineDuration = "";
                            }
                        }

                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysItemScheduleLastSyncDatetime".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysItemScheduleLastSyncDatetime = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysItemScheduleLastSyncDatetime = "";
                            }
                        }

                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysItemScheduleLastSyncCompletedDatetime".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysItemScheduleLastSyncCompletedDatetime = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysItemScheduleLastSyncCompletedDatetime = "";
                            }
                        }

                        // Read by SyncItemThread, which waits for starting before launching a
                        // scheduled item run.
                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysItemScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysItemScheduleRoutineCurrentStatus = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysItemScheduleRoutineCurrentStatus = "";
                            }
                        }

                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysItemScheduleIsActive".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysItemScheduleIsActive = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysItemScheduleIsActive = "";
                            }
                        }

                        // Manual seller request. It is cleared by the seller stop and completion
                        // paths.
                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysManuallySellerThreadOperation".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysManuallySellerThreadOperation = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysManuallySellerThreadOperation = "";
                            }
                        }

                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysManuallySellerLastSyncDatetime".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysManuallySellerLastSyncDatetime = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysManuallySellerLastSyncDatetime = "";
                            }
                        }

                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysManuallySellerLastSyncCompletedDatetime".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysManuallySellerLastSyncCompletedDatetime = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysManuallySellerLastSyncCompletedDatetime = "";
                            }
                        }

                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysSellerScheduleOriginalDate".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysSellerScheduleOriginalDate = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysSellerScheduleOriginalDate = "";
                            }
                        }

                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysSellerScheduleRoutineStartTime".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysSellerScheduleRoutineStartTime = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysSellerScheduleRoutineStartTime = "";
                            }
                        }

                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysSellerScheduleRoutineDuration".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysSellerScheduleRoutineDuration = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysSellerScheduleRoutineDuration = "";
                            }
                        }

                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysSellerScheduleLastSyncDatetime".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysSellerScheduleLastSyncDatetime = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysSellerScheduleLastSyncDatetime = "";
                            }
                        }

                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysSellerScheduleLastSyncCompletedDatetime".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysSellerScheduleLastSyncCompletedDatetime = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysSellerScheduleLastSyncCompletedDatetime = "";
                            }
                        }

                        // Read by SyncSellerThread, which waits for starting before launching a
                        // scheduled seller run.
                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysSellerScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysSellerScheduleRoutineCurrentStatus = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysSellerScheduleRoutineCurrentStatus = "";
                            }
                        }

                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysSellerScheduleIsActive".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            if (!string.IsNullOrEmpty(objSystemFlag.Value))
                            {
                                SysSellerScheduleIsActive = objSystemFlag.Value.Trim().ToLower();
                            }
                            else
                            {
                                SysSellerScheduleIsActive = "";
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("GetSystemFlagAndSetVariables", ex);
            }
        }

        /// <summary>
        /// Runs once per refresh on the refresh worker and decides every start and stop from the
        /// cached fields, in a fixed order. First comes the scheduled category check, then the
        /// manual category request, then for items and for sellers a scheduled check, a chain gate
        /// and the manual request. Later sections see run markers set by earlier ones in the same
        /// call. An exception anywhere skips the remaining sections until the next tick.
        /// </summary>
        private void ManageThreadOperation()
        {
            try
            {
                // Scheduled starts run only while no manual request is pending, which means each
                // manual operation must be empty or stopped. For example, a manual item operation
                // that reads starting blocks the scheduled category start on this tick.
                if ((SysManuallyCategoryThreadOperation.Trim().ToLower() == MercadoLibreService.ThreadStatus.Stopped.ToString().Trim().ToLower()
                    || SysManuallyCategoryThreadOperation.Trim().ToLower() == "")
                    && (SysManuallyItemThreadOperation.Trim().ToLower() == MercadoLibreService.ThreadStatus.Stopped.ToString().Trim().ToLower()
                    || SysManuallyItemThreadOperation.Trim().ToLower() == "")
                    && (SysManuallySellerThreadOperation.Trim().ToLower() == MercadoLibreService.ThreadStatus.Stopped.ToString().Trim().ToLower()
                    || SysManuallySellerThreadOperation.Trim().ToLower() == ""))
                {
                    if (SysScheduleIsActive != "")
                    {
                        // Convert.ToBoolean accepts true or false in any case. Other text throws;
                        // the outer catch logs it, and the manual sections below are then skipped
                        // for that tick as well.
                        if (Convert.ToBoolean(SysScheduleIsActive))
                        {
                            // SyncCategoryThread checks the due time and the running markers
                            // itself, so calling it on every idle tick is what turns the schedule
                            // into a start.
                            SyncCategoryThread();
                        }
                    }
                }

                #region "Start or Stop Category Thread"
                if (!string.IsNullOrEmpty(SysManuallyCategoryThreadOperation))
                {
                    // The cached value is already lowercased, so trimming and lowercasing it again
                    // leaves it unchanged before it is compared with starting.
                    if (SysManuallyCategoryThreadOperation.Trim().ToLower() == MercadoLibreService.ThreadStatus.Starting.ToString().Trim().ToLower())
                    {
                        if (!IsRunningCategoryThread)
                        {
                            // Both the run marker and the absence of a leftover process or worker
                            // must hold. A request that still reads starting on later ticks
                            // therefore does not launch a second run.
                            if (ObjCategoryProcess == null && BWCategory == null)
                            {
                                // Marked before the status writes, so the completion handler later
                                // knows this run was manual. It then clears the request flag,
                                // which ends the repeated starting reads.
                                IsRunningCategoryThread = true;
                                IsManuallyCategoryThreadRunning = true;

                                #region "Update Category Flag"
                                SystemFlag objSystemFlag = null;
                                if (SystemFlagList != null)
                                {
                                    if (SystemFlagList.Count > 0)
                                    {
                                        //CurrentStatus
                                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysCategoryScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                                        if (objSystemFlag != null)
                                        {
                                            // This retry pattern is used for every flag write. i
                                            // counts failed attempts; a success sets it to 0 and
                                            // ends the loop, and each failure aborts and disposes
                                            // that attempt's client. After MaxRequestCount
                                            // failures the error is logged once and the loop ends
                                            // without writing. Each attempt may wait up to 1000 ×
                                            // 60 × 60 = 3600000 ms, one hour, so a hanging call
                                            // can hold this thread for up to an hour per try.
                                            int i = 0;
                                            // This local client hides the long-lived field of the
                                            // same name; only the attempts in this block use it.
                                            MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                            do
                                            {
                                                try
                                                {
                                                    objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                                    objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                                    // Sends every field of the cached entry back
                                                    // unchanged except the value, which is Started here.
                                                    // The cached Value itself is not updated.
                                                    objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, ThreadStatus.Started.ToString(), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                                    objMercadoLibreService.Dispose();
                                                    i = 0;
                                                }
                                                catch (Exception ex)
                                                {
                                                    i++;
                                                    objMercadoLibreService.Abort();
                                                    objMercadoLibreService.Dispose();
                                                    objMercadoLibreService = null;

                                                    if (i >= MaxRequestCount)
                                                    {
                                                        Library.WriteErrorLog("ManageThreadOperation > Category > UpdateSystemFlag Count = " + i, ex);
                                                    }
                                                }
                                            } while (i != 0 && i < MaxRequestCount);
                                        }

                                        //LastSyncDatetime
                                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysManuallyCategoryLastSyncDatetime".ToLower()).FirstOrDefault();
                                        // The manual start time is stamped now; the matching
                                        // completion time is written when the run ends or is
                                        // stopped.
                                        if (objSystemFlag != null)
                                        {
                                            int i = 0;
                                            MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                            do
                                            {
                                                try
                                                {
                                                    objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                                    objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                                    // DateTime.Now.ToString() writes the time in the
                                                    // service's current culture format.
                                                    objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, DateTime.Now.ToString(), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                                    objMercadoLibreService.Dispose();
                                                    i = 0;
                                                }
                                                catch (Exception ex)
                                                {
                                                    i++;
                                                    objMercadoLibreService.Abort();
                                                    objMercadoLibreService.Dispose();
                                                    objMercadoLibreService = null;

                                                    if (i >= MaxRequestCount)
                                                    {
                                                        Library.WriteErrorLog("ManageThreadOperation > Category > UpdateSystemFlag Count = " + i, ex);
                                                    }
                                                }
                                            } while (i != 0 && i < MaxRequestCount);
                                        }
                                    }
                                }
                                #endregion

                                // The worker does the rest, so this call returns at once and the
                                // item and seller sections run in the same pass.
                                StartCategorySyncThread();
                            }
                        }
                    }
                    else if (SysManuallyCategoryThreadOperation.Trim().ToLower() == MercadoLibreService.ThreadStatus.Stopping.ToString().Trim().ToLower())
                    {
                        // StopCategoryThread handles both cases: it kills the process of a running
                        // category, or it resets the category flags of an idle one.
                        StopCategoryThread();
                    }
                }
                #endregion


                #region "ManageThreadOperation > SyncItemThread"
                // Stays true unless a chain gate below holds the manual item start back.
                bool IsSyncItemThread = true;
                // Cleared only when the scheduled item start must wait for a running category
                // under a stopped all-thread operation.
                bool IsAllowedItemScheduleStart = true;

                if ((SysManuallyCategoryThreadOperation.Trim().ToLower() == MercadoLibreService.ThreadStatus.Stopped.ToString().Trim().ToLower()
                    || SysManuallyCategoryThreadOperation.Trim().ToLower() == "")
                    && (SysManuallyItemThreadOperation.Trim().ToLower() == MercadoLibreService.ThreadStatus.Stopped.ToString().Trim().ToLower()
                    || SysManuallyItemThreadOperation.Trim().ToLower() == "")
                    && (SysManuallySellerThreadOperation.Trim().ToLower() == MercadoLibreService.ThreadStatus.Stopped.ToString().Trim().ToLower()
                    || SysManuallySellerThreadOperation.Trim().ToLower() == "")
                    )
                {
                    if (SysScheduleIsActive != "")
                    {
                        if (Convert.ToBoolean(SysScheduleIsActive))
                        {
                            // SysManuallyAllThreadOperation is compared directly because it is
                            // stored trimmed and lowercased. A running category holds back the
                            // scheduled item start only when that operation reads stopped; with
                            // any other value this check does not hold it back.
                            if (IsRunningCategoryThread && SysManuallyAllThreadOperation == MercadoLibreService.ThreadStatus.Stopped.ToString().Trim().ToLower())
                            {
                                IsAllowedItemScheduleStart = false;
                            }

                            if (IsAllowedItemScheduleStart)
                            {
                                // Only SyncCategoryThread raises IsScheduleRunning, so scheduled
                                // items are considered only inside a scheduled cycle.
                                // SyncItemThread raises IsItemScheduleRunning once it has seen the
                                // starting status, and until then it is called on every tick and
                                // queries for new items each time.
                                if (IsScheduleRunning && !IsItemScheduleRunning)
                                {
                                    SyncItemThread();
                                }
                            }

                        }
                    }
                }

                #region "ManageThreadOperation > SyncItemThread > SysManuallyAllThreadOperation"
                // Chain gate for a manual item start. Example: the all-thread operation reads
                // starting and a category run is active; IsCallItemThread is still false, so the
                // manual item start is held. When the category run ends, its handler clears
                // IsRunningCategoryThread and raises IsCallItemThread. On the next tick this block
                // is skipped and the item may start, and that start lowers IsCallItemThread again.
                if (IsRunningCategoryThread && !IsRunningSellerThread)
                {
                    if (SysManuallyAllThreadOperation == MercadoLibreService.ThreadStatus.Starting.ToString().Trim().ToLower())
                    {
                        if (!IsCallItemThread)
                        {
                            IsSyncItemThread = false;
                        }
                        else
                        {
                            IsSyncItemThread = true;
                        }
                    }
                    else
                    {
                        // IsSyncItemThread already defaults to true, so this branch leaves the
                        // outcome as it was.
                        if (IsCallItemThread)
                        {
                            IsSyncItemThread = true;
                        }
                    }
                }
                #endregion

                // Manual item request. When no request is pending, the whole block is skipped.
                if (!string.IsNullOrEmpty(SysManuallyItemThreadOperation))
                {
                    if (SysManuallyItemThreadOperation.Trim().ToLower() == MercadoLibreService.ThreadStatus.Starting.ToString().Trim().ToLower())
                    {
                        if (IsSyncItemThread)
                        {
                            if (!IsRunningItemThread)
                            {
                                if (ObjItemProcess == null && BWItem == null)
                                {
                                    // Asks the web service whether new items exist, using the
                                    // long-lived client with no retry; an exception here skips the
                                    // seller sections for this tick. When none are found,
                                    // StopItemThread takes its idle path: it writes Stopped,
                                    // clears the manual request and records a completion time, so
                                    // a manual item request with nothing to do ends on this tick.
                                    if (objMercadoLibreService.CheckNewItemFound())
                                    {
                                        #region "Update Thread Flag"
                                        SystemFlag objSystemFlag = null;
                                        if (SystemFlagList != null)
                                        {
                                            if (SystemFlagList.Count > 0)
                                            {
                                                //CurrentStatus
                                                objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysItemScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                                                if (objSystemFlag != null)
                                                {
                                                    int i = 0;
                                                    MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                                    do
                                                    {
                                                        try
                                                        {
                                                            objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                                            objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                                            // Set to Started now, and to Running from inside the
                                                            // worker once the process has launched.
                                                            objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, ThreadStatus.Started.ToString(), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                                            objMercadoLibreService.Dispose();
                                                            i = 0;
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            i++;
                                                            objMercadoLibreService.Abort();
                                                            objMercadoLibreService.Dispose();
                                                            objMercadoLibreService = null;

                                                            if (i >= MaxRequestCount)
                                                            {
                                                                Library.WriteErrorLog("ManageThreadOperation > Item > UpdateSystemFlag Count = " + i, ex);
                                                            }
                                                        }
                                                    } while (i != 0 && i < MaxRequestCount);
                                                }

                                                //LastSyncDatetime
                                                objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysManuallyItemLastSyncDatetime".ToLower()).FirstOrDefault();
                                                if (objSystemFlag != null)
                                                {
                                                    int i = 0;
                                                    MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                                    do
                                                    {
                                                        try
                                                        {
                                                            objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                                            objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                                            objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, DateTime.Now.ToString(), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                                            objMercadoLibreService.Dispose();
                                                            i = 0;
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            i++;
                                                            objMercadoLibreService.Abort();
                                                            objMercadoLibreService.Dispose();
                                                            objMercadoLibreService = null;

                                                            if (i >= MaxRequestCount)
                                                            {
                                                                Library.WriteErrorLog("ManageThreadOperation > Item > UpdateSystemFlag Count = " + i, ex);
                                                            }
                                                        }
                                                    } while (i != 0 && i < MaxRequestCount);
                                                }
                                            }
                                        }
                                        #endregion

                                        // IsCallItemThread is lowered here, so the chain signal
                                        // from the category run is consumed by exactly this start.
                                        IsRunningItemThread = true;
                                        IsManuallyItemThreadRunning = true;
                                        IsCallItemThread = false;
                                        StartItemSyncThread();
                                    }
                                    else
                                    {
                                        StopItemThread();
                                    }
                                }
                            }
                        }
                    }
                    else
                        if (SysManuallyItemThreadOperation.Trim().ToLower() == MercadoLibreService.ThreadStatus.Stopping.ToString().Trim().ToLower())
                    {
                        // A stopping request either kills a running item process or resets the
                        // item flags when no item run is active.
                        StopItemThread();
                    }
                }
                #endregion


                #region "ManageThreadOperation > SyncSellerThread"
                // Seller equivalents of the defaults used by the item gate.
                bool IsSyncSellerThread = true;
                bool IsAllowedSellerScheduleStart = true;
                if ((SysManuallyCategoryThreadOperation.Trim().ToLower() == MercadoLibreService.ThreadStatus.Stopped.ToString().Trim().ToLower()
                    || SysManuallyCategoryThreadOperation.Trim().ToLower() == "")
                    && (SysManuallyItemThreadOperation.Trim().ToLower() == MercadoLibreService.ThreadStatus.Stopped.ToString().Trim().ToLower()
                    || SysManuallyItemThreadOperation.Trim().ToLower() == "")
                    && (SysManuallySellerThreadOperation.Trim().ToLower() == MercadoLibreService.ThreadStatus.Stopped.ToString().Trim().ToLower()
                    || SysManuallySellerThreadOperation.Trim().ToLower() == "")
                    )
                {
                    if (SysScheduleIsActive != "")
                    {
                        if (Convert.ToBoolean(SysScheduleIsActive))
                        {
                            // A scheduled seller start waits while either the category or the item
                            // routine is running under a stopped all-thread operation. The else
                            // branch checks items only when the category is not running.
                            if (IsRunningCategoryThread && SysManuallyAllThreadOperation == MercadoLibreService.ThreadStatus.Stopped.ToString().Trim().ToLower())
                            {
                                IsAllowedSellerScheduleStart = false;
                            }
                            else if (IsRunningItemThread && SysManuallyAllThreadOperation == MercadoLibreService.ThreadStatus.Stopped.ToString().Trim().ToLower())
                            {
                                IsAllowedSellerScheduleStart = false;
                            }

                            if (IsAllowedSellerScheduleStart)
                            {
                                // As in the item case, this is attempted on each tick of a
                                // scheduled cycle until SyncSellerThread sees starting and raises
                                // IsSellerScheduleRunning.
                                if (IsScheduleRunning && !IsSellerScheduleRunning)
                                {
                                    SyncSellerThread();
                                }
                            }

                        }
                    }
                }

                #region "ManageThreadOperation > SyncSellerThread > SysManuallyAllThreadOperation"
                // During a chained run, a manual category run holds the seller back for as long as
                // it is active.
                if (IsRunningCategoryThread && SysManuallyAllThreadOperation == MercadoLibreService.ThreadStatus.Starting.ToString().Trim().ToLower())
                {
                    if (IsManuallyCategoryThreadRunning)
                    {
                        IsSyncSellerThread = false;
                    }
                }

                // Example: the all-thread operation reads starting, a manual item run is active
                // and IsCallSellerThread is false, so the seller waits. When the item run ends,
                // its handler raises IsCallSellerThread and clears IsRunningItemThread. On the
                // next tick the else branch below sets the gate to true and the seller may start.
                if (IsRunningItemThread && SysManuallyAllThreadOperation == MercadoLibreService.ThreadStatus.Starting.ToString().Trim().ToLower())
                {
                    if (IsManuallyItemThreadRunning)
                    {
                        if (!IsCallSellerThread)
                        {
                            IsSyncSellerThread = false;
                        }
                        else
                        {
                            IsSyncSellerThread = true;
                        }
                    }
                }
                else
                {
                    // This else also runs when the category check above held the seller back but
                    // no item run is active. In that case a raised IsCallSellerThread releases the
                    // seller.
                    if (IsCallSellerThread)
                    {
                        IsSyncSellerThread = true;
                    }
                }
                #endregion

                if (!string.IsNullOrEmpty(SysManuallySellerThreadOperation))
                {
                    if (SysManuallySellerThreadOperation.Trim().ToLower() == MercadoLibreService.ThreadStatus.Starting.ToString().Trim().ToLower())
                    {
                        if (IsSyncSellerThread)
                        {
                            if (!IsRunningSellerThread)
                            {
                                if (ObjSellerProcess == null && BWSeller == null)
                                {
                                    // Same check as for items: with no new sellers, the idle stop
                                    // path ends the manual request at once.
                                    if (objMercadoLibreService.CheckNewSellerFound())
                                    {
                                        #region "Update Thread Flag"
                                        SystemFlag objSystemFlag = null;
                                        if (SystemFlagList != null)
                                        {
                                            if (SystemFlagList.Count > 0)
                                            {
                                                //CurrentStatus
                                                objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysSellerScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                                                if (objSystemFlag != null)
                                                {
                                                    int i = 0;
                                                    MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                                    do
                                                    {
                                                        try
                                                        {
                                                            objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                                            objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                                            objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, ThreadStatus.Started.ToString(), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                                            objMercadoLibreService.Dispose();
                                                            i = 0;
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            i++;
                                                            objMercadoLibreService.Abort();
                                                            objMercadoLibreService.Dispose();
                                                            objMercadoLibreService = null;

                                                            if (i >= MaxRequestCount)
                                                            {
                                                                Library.WriteErrorLog("ManageThreadOperation > Seller > UpdateSystemFlag Count = " + i, ex);
                                                            }
                                                        }
                                                    } while (i != 0 && i < MaxRequestCount);


                                                }

                                                //LastSyncDatetime
                                                objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysManuallySellerLastSyncDatetime".ToLower()).FirstOrDefault();
                                                if (objSystemFlag != null)
                                                {
                                                    int i = 0;
                                                    MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                                    do
                                                    {
                                                        try
                                                        {
                                                            objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                                            objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                                            objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, DateTime.Now.ToString(), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                                            objMercadoLibreService.Dispose();
                                                            i = 0;
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            i++;
                                                            objMercadoLibreService.Abort();
                                                            objMercadoLibreService.Dispose();
                                                            objMercadoLibreService = null;

                                                            if (i >= MaxRequestCount)
                                                            {
                                                                Library.WriteErrorLog("ManageThreadOperation > Seller > UpdateSystemFlag Count = " + i, ex);
                                                            }
                                                        }
                                                    } while (i != 0 && i < MaxRequestCount);


                                                }
                                            }
                                        }
                                        #endregion

                                        // The chain signal is consumed, and the run markers are
                                        // set before the worker starts so the next tick does not
                                        // start a second seller run.
                                        IsCallSellerThread = false;
                                        IsRunningSellerThread = true;
                                        IsManuallySellerThreadRunning = true;
                                        StartSellerSyncThread();
                                    }
                                    else
                                    {
                                        StopSellerThread();
                                    }
                                }
                            }
                        }
                    }
                    else
                        if (SysManuallySellerThreadOperation.Trim().ToLower() == MercadoLibreService.ThreadStatus.Stopping.ToString().Trim().ToLower())
                    {
                        StopSellerThread();
                    }
                }




                #endregion


            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("ManageThreadOperation", ex);
            }
        }

        /// <summary>
        /// Creates the category worker only when no process and no worker remain from an earlier
        /// run; otherwise the call does nothing. Callers check the same two fields before setting
        /// their run markers.
        /// </summary>
        private void StartCategorySyncThread()
        {
            try
            {
                if (ObjCategoryProcess == null)
                {
                    if (BWCategory == null)
                    {
                        //Create new instance of BackgroundWorker object.
                        BWCategory = new BackgroundWorker();

                        //Allow it to support cancelation of background thread
                        BWCategory.WorkerSupportsCancellation = true;

                        #region "Execute Background Thread"
                        BWCategory.DoWork += new DoWorkEventHandler(BWCategory_DoWork); //Handle Work Event
                        BWCategory.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BWCategory_RunWorkerCompleted);//When Completed task deal with this event.
                        BWCategory.RunWorkerAsync();//Start Background Thread.
                        #endregion

                    }
                }

            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("StartCategorySyncThread", ex);
            }
        }

        /// <summary>
        /// Runs on the worker thread. It writes Running, starts the console executable with the
        /// Category argument and blocks until the executable exits. Exceptions are logged here, and
        /// the completion handler marks the run stopped whether or not the executable ran.
        /// </summary>
        private void BWCategory_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Thread.Sleep(1000);

                #region "Update Flag Value"
                SystemFlag objSystemFlag = null;
                if (SystemFlagList != null)
                {
                    if (SystemFlagList.Count > 0)
                    {
                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysCategoryScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                    }
                }

                if (objSystemFlag != null)
                {
                    int i = 0;
                    MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                    do
                    {
                        try
                        {
                            objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                            objMercadoLibreService.Timeout = 1000 * 60 * 60;
                            // Running is written before the process is launched, unlike the item
                            // and seller workers, which write it after Start.
                            objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, ThreadStatus.Running.ToString(), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                            objMercadoLibreService.Dispose();
                            i = 0;
                        }
                        catch (Exception ex)
                        {
                            i++;
                            objMercadoLibreService.Abort();
                            objMercadoLibreService.Dispose();
                            objMercadoLibreService = null;

                            if (i >= MaxRequestCount)
                            {
                                Library.WriteErrorLog("BWCategory_DoWork > UpdateSystemFlag Count = " + i, ex);
                            }
                        }
                    } while (i != 0 && i < MaxRequestCount);
                }
                #endregion

                // One executable serves all three syncs, chosen by the argument below. If the
                // ConsoleApplicationExePath key is missing, ToString throws; the catch logs it,
                // and the completion handler still resets the category flags.
                string strConsoleApplicationEXEPath = System.IO.Path.GetFullPath(System.Configuration.ConfigurationManager.AppSettings["ConsoleApplicationExePath"].ToString());

                //Create new instance of Category EXE process...
                ObjCategoryProcess = new System.Diagnostics.Process();

                //Pass name of application along with Process constructor.
                ObjCategoryProcess.StartInfo = new System.Diagnostics.ProcessStartInfo(strConsoleApplicationEXEPath);
                // Mode argument that tells the console tool to run the category sync.
                ObjCategoryProcess.StartInfo.Arguments = "Category";
                ObjCategoryProcess.StartInfo.CreateNoWindow = false;
                ObjCategoryProcess.StartInfo.ErrorDialog = false;
                ObjCategoryProcess.StartInfo.RedirectStandardError = true;
                ObjCategoryProcess.StartInfo.RedirectStandardInput = true;
                ObjCategoryProcess.StartInfo.RedirectStandardOutput = true;
                // Must be false for the standard streams above to be redirected. It means the
                // process is started directly, not through the shell.
                ObjCategoryProcess.StartInfo.UseShellExecute = false;
                ObjCategoryProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                #region "Execute ConcoleApplication EXE"
                ObjCategoryProcess.Exited += new EventHandler(CategoryProcess_Exited);

                //Start application.
                ObjCategoryProcess.Start();
                // The redirected output is read and dropped, so a full pipe never blocks the tool.
                ObjCategoryProcess.BeginOutputReadLine();
                ObjCategoryProcess.BeginErrorReadLine();
                // Blocks this worker until the executable exits. StopCategoryThread can end the
                // wait early by killing the process.
                ObjCategoryProcess.WaitForExit();
                if (ObjCategoryProcess.HasExited)
                {
                    // Releasing the handle and clearing the field lets StartCategorySyncThread
                    // accept a later run.
                    ObjCategoryProcess.Dispose();
                    ObjCategoryProcess = null;
                }
                #endregion
            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("BWCategory_DoWork", ex);
                // A process that failed to start must not block every later run.
                ObjCategoryProcess = null;
            }
        }

        /// <summary>
        /// Runs after every category worker, whether the run ended normally, failed or was stopped.
        /// The order matters. The status is written as Stopped and mirrored into the cache, child
        /// entries are reset, and manual flags are cleared if the run was manual.
        /// ChangeLastScheduleDateTime then gets a chance to close the cycle, and only after that
        /// are the markers and the worker cleared.
        /// </summary>
        private void BWCategory_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                #region "Update Flag Value"
                SystemFlag objSystemFlag = null;
                if (SystemFlagList != null)
                {
                    if (SystemFlagList.Count > 0)
                    {
                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysCategoryScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                    }
                }

                if (objSystemFlag != null)
                {
                    int i = 0;
                    MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                    do
                    {
                        try
                        {
                            objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                            objMercadoLibreService.Timeout = 1000 * 60 * 60;
                            objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, ThreadStatus.Stopped.ToString(), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                            // Mirrors the write into the cached entry. ChangeLastScheduleDateTime
                            // reads statuses from the cache and would otherwise see the old value
                            // until the next refresh.
                            objSystemFlag.Value = ThreadStatus.Stopped.ToString();
                            objMercadoLibreService.Dispose();
                            i = 0;
                        }
                        catch (Exception ex)
                        {
                            i++;
                            objMercadoLibreService.Abort();
                            objMercadoLibreService.Dispose();
                            objMercadoLibreService = null;

                            if (i >= MaxRequestCount)
                            {
                                Library.WriteErrorLog("BWCategory_RunWorkerCompleted > UpdateSystemFlag Count = " + i, ex);
                            }
                        }
                    } while (i != 0 && i < MaxRequestCount);
                }
                #endregion

                // Puts every category child entry back to Stopped, with no operation or URL.
                InitialStateOfCategoryAllChildThreads();

                if (SystemFlagList != null)
                {
                    if (SystemFlagList.Count > 0)
                    {
                        // Manual cleanup only; a scheduled run leaves the manual operation and its
                        // completion time untouched.
                        if (IsManuallyCategoryThreadRunning)
                        {
                            SystemFlag objSystemFlagCategory = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysManuallyCategoryThreadOperation".ToLower()).FirstOrDefault();
                            if (objSystemFlagCategory != null)
                            {
                                int i = 0;
                                MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                do
                                {
                                    try
                                    {
                                        objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                        objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                        // An empty operation reads as idle in
                                        // ManageThreadOperation, so the manual start is not
                                        // repeated on the next tick.
                                        objMercadoLibreService.UpdateSystemFlag(objSystemFlagCategory.ID, objSystemFlagCategory.SystemFlagName, objSystemFlagCategory.Title, objSystemFlagCategory.FlagGroupID, "", objSystemFlagCategory.DefaultValue, objSystemFlagCategory.DisplayOrder, objSystemFlagCategory.IsActive, objSystemFlagCategory.IsDelete);
                                        objMercadoLibreService.Dispose();
                                        i = 0;
                                    }
                                    catch (Exception ex)
                                    {
                                        i++;
                                        objMercadoLibreService.Abort();
                                        objMercadoLibreService.Dispose();
                                        objMercadoLibreService = null;

                                        if (i >= MaxRequestCount)
                                        {
                                            Library.WriteErrorLog("BWCategory_RunWorkerCompleted > UpdateSystemFlag Count = " + i, ex);
                                        }
                                    }
                                } while (i != 0 && i < MaxRequestCount);
                            }

                            SystemFlag objSystemFlagCategoryLastSyncCompletedDatetime = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysManuallyCategoryLastSyncCompletedDatetime".ToLower()).FirstOrDefault();
                            if (objSystemFlagCategoryLastSyncCompletedDatetime != null)
                            {
                                int i = 0;
                                MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                do
                                {
                                    try
                                    {
                                        objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                        objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                        // Completion time of the manual run, written in the
                                        // current culture format.
                                        objMercadoLibreService.UpdateSystemFlag(objSystemFlagCategoryLastSyncCompletedDatetime.ID, objSystemFlagCategoryLastSyncCompletedDatetime.SystemFlagName, objSystemFlagCategoryLastSyncCompletedDatetime.Title, objSystemFlagCategoryLastSyncCompletedDatetime.FlagGroupID, DateTime.Now.ToString(), objSystemFlagCategoryLastSyncCompletedDatetime.DefaultValue, objSystemFlagCategoryLastSyncCompletedDatetime.DisplayOrder, objSystemFlagCategoryLastSyncCompletedDatetime.IsActive, objSystemFlagCategoryLastSyncCompletedDatetime.IsDelete);
                                        objMercadoLibreService.Dispose();
                                        i = 0;
                                    }
                                    catch (Exception ex)
                                    {
                                        i++;
                                        objMercadoLibreService.Abort();
                                        objMercadoLibreService.Dispose();
                                        objMercadoLibreService = null;

                                        if (i >= MaxRequestCount)
                                        {
                                            Library.WriteErrorLog("BWCategory_RunWorkerCompleted > UpdateSystemFlag Count = " + i, ex);
                                        }
                                    }
                                } while (i != 0 && i < MaxRequestCount);
                            }
                        }
                    }
                }

                // In a scheduled cycle the item and seller statuses normally still read starting
                // at this point, so the cycle stays open. It is closed by whichever handler runs
                // last with all three routines stopped.
                ChangeLastScheduleDateTime();

                // Cleared after the flag writes, so the manual and chain sections keep treating
                // the category as running until its cleanup is done.
                IsRunningCategoryThread = false;
                IsManuallyCategoryThreadRunning = false;
                // During a chained run this releases the item gate in ManageThreadOperation on the
                // next tick.
                if (SysManuallyAllThreadOperation == MercadoLibreService.ThreadStatus.Starting.ToString().Trim().ToLower())
                {
                    IsCallItemThread = true;
                }

                // Clearing the worker is the last step, and it is what lets a new category run
                // start.
                if (BWCategory != null)
                {
                    BWCategory.Dispose();
                    BWCategory = null;
                }
            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("BWCategory_RunWorkerCompleted", ex);
            }
        }

        private void CategoryProcess_Exited(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Resets the per-thread JSON kept in SysNumberOfCategoryThreadJson. Every entry becomes
        /// Stopped with an empty operation and URL, and the list is written back. A missing flag, a
        /// null or unparsable value, or an empty list writes nothing.
        /// </summary>
        private void InitialStateOfCategoryAllChildThreads()
        {
            try
            {
                if (SystemFlagList != null)
                {
                    if (SystemFlagList.Count > 0)
                    {
                        SystemFlag objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfCategoryThreadJson".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            // On unparsable text JsonToObject logs and returns null, and the check
                            // below then skips the write.
                            List<ThreadJSON> CategoryThreadDetail = (List<ThreadJSON>)JsonToObject<List<ThreadJSON>>(objSystemFlag.Value.Trim());
                            if (CategoryThreadDetail != null && CategoryThreadDetail.Count > 0)
                            {
                                foreach (ThreadJSON objThreadJSON in CategoryThreadDetail)
                                {
                                    // Only the status, operation and URL are changed; every other
                                    // field of each entry is written back as it was read.
                                    objThreadJSON.CurrentStatus = ThreadStatus.Stopped.ToString();
                                    objThreadJSON.CurrentThreadOperation = "";
                                    objThreadJSON.CurrentUrl = "";
                                }

                                #region "Update Category Obj Flag"
                                int i = 0;
                                MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                do
                                {
                                    try
                                    {
                                        objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                        objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                        // Serialized again on each attempt. On failure
                                        // ConvertListToJson returns an empty string, and that is
                                        // what gets written.
                                        objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, ConvertListToJson(CategoryThreadDetail), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                        objMercadoLibreService.Dispose();
                                        i = 0;
                                    }
                                    catch (Exception ex)
                                    {
                                        i++;
                                        objMercadoLibreService.Abort();
                                        objMercadoLibreService.Dispose();
                                        objMercadoLibreService = null;

                                        if (i >= MaxRequestCount)
                                        {
                                            Library.WriteErrorLog("InitialStateOfCategoryAllChildThreads > UpdateSystemFlag Count = " + i, ex);
                                        }
                                    }
                                } while (i != 0 && i < MaxRequestCount);
                                #endregion
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("InitialStateOfCategoryAllChildThreads", ex);
            }
        }

        /// <summary>
        /// Has two paths. With a run active, it requests cancellation and kills the process,
        /// leaving the flag writes to the worker's completion handler. With no run active, it does
        /// that cleanup itself: statuses to Stopped, manual operation cleared, completion time
        /// stamped, child entries reset and the cycle check run. A stopping request for an idle
        /// routine, OnStop and OnShutdown all use this path.
        /// </summary>
        private void StopCategoryThread()
        {
            try
            {
                if (IsRunningCategoryThread)
                {
                    #region "Abort Bakcgroundworker"
                    if (BWCategory != null)
                    {
                        // CancelAsync only raises CancellationPending; the kill below is what
                        // makes WaitForExit in BWCategory_DoWork return.
                        BWCategory.CancelAsync();
                    }

                    if (ObjCategoryProcess != null)
                    {
                        // Kill is called only on a process that has not exited yet.
                        if (!ObjCategoryProcess.HasExited)
                        {
                            ObjCategoryProcess.Kill();
                        }

                        ObjCategoryProcess.Dispose();
                        ObjCategoryProcess = null;
                    }
                    #endregion
                }
                else
                {
                    #region "Update Category Flag"
                    if (SystemFlagList != null)
                    {
                        if (SystemFlagList.Count > 0)
                        {
                            //CurrentStatus
                            SystemFlag objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysCategoryScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                            if (objSystemFlag != null)
                            {
                                int i = 0;
                                MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                do
                                {
                                    try
                                    {
                                        objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                        objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                        objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, ThreadStatus.Stopped.ToString(), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                        // Mirrored into the cache for ChangeLastScheduleDateTime,
                                        // as in the completion handler.
                                        objSystemFlag.Value = ThreadStatus.Stopped.ToString();
                                        objMercadoLibreService.Dispose();
                                        i = 0;
                                    }
                                    catch (Exception ex)
                                    {
                                        i++;
                                        objMercadoLibreService.Abort();
                                        objMercadoLibreService.Dispose();
                                        objMercadoLibreService = null;

                                        if (i >= MaxRequestCount)
                                        {
                                            Library.WriteErrorLog("StopCategoryThread > UpdateSystemFlag Count = " + i, ex);
                                        }
                                    }
                                } while (i != 0 && i < MaxRequestCount);
                            }

                            SystemFlag objSystemFlagCategory = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysManuallyCategoryThreadOperation".ToLower()).FirstOrDefault();
                            if (objSystemFlagCategory != null)
                            {
                                int i = 0;
                                MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                do
                                {
                                    try
                                    {
                                        objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                        objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                        // Clears the request even when the stop comes from OnStop
                                        // or OnShutdown, so a pending manual start is dropped as
                                        // well.
                                        objMercadoLibreService.UpdateSystemFlag(objSystemFlagCategory.ID, objSystemFlagCategory.SystemFlagName, objSystemFlagCategory.Title, objSystemFlagCategory.FlagGroupID, "", objSystemFlagCategory.DefaultValue, objSystemFlagCategory.DisplayOrder, objSystemFlagCategory.IsActive, objSystemFlagCategory.IsDelete);
                                        objMercadoLibreService.Dispose();
                                        i = 0;
                                    }
                                    catch (Exception ex)
                                    {
                                        i++;
                                        objMercadoLibreService.Abort();
                                        objMercadoLibreService.Dispose();
                                        objMercadoLibreService = null;

                                        if (i >= MaxRequestCount)
                                        {
                                            Library.WriteErrorLog("StopCategoryThread > UpdateSystemFlag Count = " + i, ex);
                                        }
                                    }
                                } while (i != 0 && i < MaxRequestCount);
                            }



                            SystemFlag objSystemFlagCategoryLastSyncCompletedDatetime = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysManuallyCategoryLastSyncCompletedDatetime".ToLower()).FirstOrDefault();
                            if (objSystemFlagCategoryLastSyncCompletedDatetime != null)
                            {
                                int i = 0;
                                MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                do
                                {
                                    try
                                    {
                                        objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                        objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                        objMercadoLibreService.UpdateSystemFlag(objSystemFlagCategoryLastSyncCompletedDatetime.ID, objSystemFlagCategoryLastSyncCompletedDatetime.SystemFlagName, objSystemFlagCategoryLastSyncCompletedDatetime.Title, objSystemFlagCategoryLastSyncCompletedDatetime.FlagGroupID, DateTime.Now.ToString(), objSystemFlagCategoryLastSyncCompletedDatetime.DefaultValue, objSystemFlagCategoryLastSyncCompletedDatetime.DisplayOrder, objSystemFlagCategoryLastSyncCompletedDatetime.IsActive, objSystemFlagCategoryLastSyncCompletedDatetime.IsDelete);
                                        objMercadoLibreService.Dispose();
                                        i = 0;
                                    }
                                    catch (Exception ex)
                                    {
                                        i++;
                                        objMercadoLibreService.Abort();
                                        objMercadoLibreService.Dispose();
                                        objMercadoLibreService = null;

                                        if (i >= MaxRequestCount)
                                        {
                                            Library.WriteErrorLog("StopCategoryThread > UpdateSystemFlag Count = " + i, ex);
                                        }
                                    }
                                } while (i != 0 && i < MaxRequestCount);
                            }


                        }
                    }
                    #endregion

                    InitialStateOfCategoryAllChildThreads();

                    // Runs after the category status reads Stopped in the cache, so this path can
                    // close a scheduled cycle whose other two routines are already stopped.
                    ChangeLastScheduleDateTime();
                }
            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("StopCategoryThread", ex);
            }
        }

        /// <summary>
        /// Same guard as StartCategorySyncThread, applied to the item worker.
        /// </summary>
        private void StartItemSyncThread()
        {
            try
            {
                if (ObjItemProcess == null)
                {
                    if (BWItem == null)
                    {
                        //Create new instance of BackgroundWorker object.
                        BWItem = new BackgroundWorker();

                        //Allow it to support cancelation of background thread
                        BWItem.WorkerSupportsCancellation = true;

                        #region "Execute Background Thread"
                        BWItem.DoWork += new DoWorkEventHandler(BWItem_DoWork); //Handle Work Event
                        BWItem.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BWItem_RunWorkerCompleted);//When Completed task deal with this event.
                        BWItem.RunWorkerAsync();//Start Background Thread.
                        #endregion
                    }
                }

            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("StartItemSyncThread", ex);
            }

        }

        /// <summary>
        /// Item counterpart of BWCategory_DoWork, using the argument Item. Here the status entry is
        /// looked up first and Running is written only after the process has started. A failure to
        /// launch therefore leaves the status at Started until the completion handler writes
        /// Stopped.
        /// </summary>
        private void BWItem_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Thread.Sleep(1000);

                #region "Update Flag Value"
                SystemFlag objSystemFlag = null;
                if (SystemFlagList != null)
                {
                    if (SystemFlagList.Count > 0)
                    {
                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysItemScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                    }
                }
                #endregion

                string strConsoleApplicationEXEPath = System.IO.Path.GetFullPath(System.Configuration.ConfigurationManager.AppSettings["ConsoleApplicationExePath"].ToString());

                //Create new instance of Item EXE process...
                ObjItemProcess = new System.Diagnostics.Process();

                //Pass name of application along with Process constructor.
                ObjItemProcess.StartInfo = new ProcessStartInfo(strConsoleApplicationEXEPath);
                // Mode argument for the item sync of the same executable.
                ObjItemProcess.StartInfo.Arguments = "Item";
                ObjItemProcess.StartInfo.CreateNoWindow = false;
                ObjItemProcess.StartInfo.ErrorDialog = false;
                ObjItemProcess.StartInfo.RedirectStandardError = true;
                ObjItemProcess.StartInfo.RedirectStandardInput = true;
                ObjItemProcess.StartInfo.RedirectStandardOutput = true;
                ObjItemProcess.StartInfo.UseShellExecute = false;
                ObjItemProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                #region "Execute ConcoleApplication EXE"
                ObjItemProcess.Exited += new EventHandler(ItemProcess_Exited);
                //Start application.
                ObjItemProcess.Start();
                // The redirected output is read and dropped, so a full pipe never blocks the tool.
                ObjItemProcess.BeginOutputReadLine();
                ObjItemProcess.BeginErrorReadLine();

                // Written while the executable runs; the worker stays blocked in WaitForExit below
                // until it ends.
                if (objSystemFlag != null)
                {
                    int i = 0;
                    MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                    do
                    {
                        try
                        {
                            objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                            objMercadoLibreService.Timeout = 1000 * 60 * 60;
                            objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, ThreadStatus.Running.ToString(), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                            objMercadoLibreService.Dispose();
                            i = 0;
                        }
                        catch (Exception ex)
                        {
                            i++;
                            objMercadoLibreService.Abort();
                            objMercadoLibreService.Dispose();
                            objMercadoLibreService = null;

                            if (i >= MaxRequestCount)
                            {
                                Library.WriteErrorLog("BWItem_DoWork > UpdateSystemFlag Count = " + i, ex);
                            }
                        }
                    } while (i != 0 && i < MaxRequestCount);
                }


                // Blocks until the item tool exits or StopItemThread kills it.
                ObjItemProcess.WaitForExit();
                if (ObjItemProcess.HasExited)
                {
                    ObjItemProcess.Dispose();
                    ObjItemProcess = null;
                }
                #endregion
            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("BWItem_DoWork", ex);
                // A process that failed to start must not block every later run.
                ObjItemProcess = null;
            }
        }

        /// <summary>
        /// Item counterpart of BWCategory_RunWorkerCompleted. It also lowers IsCallItemThread and,
        /// during a chained run, raises IsCallSellerThread.
        /// </summary>
        private void BWItem_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                #region "Update Flag Value"
                SystemFlag objSystemFlag = null;
                if (SystemFlagList != null)
                {
                    if (SystemFlagList.Count > 0)
                    {
                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysItemScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                    }
                }

                if (objSystemFlag != null)
                {
                    int i = 0;
                    MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                    do
                    {
                        try
                        {
                            objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                            objMercadoLibreService.Timeout = 1000 * 60 * 60;
                            objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, ThreadStatus.Stopped.ToString(), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                            // The cached copy is updated so that ChangeLastScheduleDateTime sees
                            // Stopped for items.
                            objSystemFlag.Value = ThreadStatus.Stopped.ToString();
                            objMercadoLibreService.Dispose();
                            i = 0;
                        }
                        catch (Exception ex)
                        {
                            i++;
                            objMercadoLibreService.Abort();
                            objMercadoLibreService.Dispose();
                            objMercadoLibreService = null;

                            if (i >= MaxRequestCount)
                            {
                                Library.WriteErrorLog("BWItem_RunWorkerCompleted > UpdateSystemFlag Count = " + i, ex);
                            }
                        }
                    } while (i != 0 && i < MaxRequestCount);
                }
                #endregion

                // A finished item run consumes any pending chain signal for items.
                IsCallItemThread = false;
                InitialStateOfItemAllChildThreads();

                if (SystemFlagList != null)
                {
                    if (SystemFlagList.Count > 0)
                    {
                        if (IsManuallyItemThreadRunning)
                        {
                            SystemFlag objSystemFlagItem = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysManuallyItemThreadOperation".ToLower()).FirstOrDefault();
                            if (objSystemFlagItem != null)
                            {
                                int i = 0;
                                MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                do
                                {
                                    try
                                    {
                                        objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                        objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                        objMercadoLibreService.UpdateSystemFlag(objSystemFlagItem.ID, objSystemFlagItem.SystemFlagName, objSystemFlagItem.Title, objSystemFlagItem.FlagGroupID, "", objSystemFlagItem.DefaultValue, objSystemFlagItem.DisplayOrder, objSystemFlagItem.IsActive, objSystemFlagItem.IsDelete);
                                        objMercadoLibreService.Dispose();
                                        i = 0;
                                    }
                                    catch (Exception ex)
                                    {
                                        i++;
                                        objMercadoLibreService.Abort();
                                        objMercadoLibreService.Dispose();
                                        objMercadoLibreService = null;

                                        if (i >= MaxRequestCount)
                                        {
                                            Library.WriteErrorLog("BWItem_RunWorkerCompleted > UpdateSystemFlag Count = " + i, ex);
                                        }
                                    }
                                } while (i != 0 && i < MaxRequestCount);
                            }

                            SystemFlag objSystemFlagItemLastSyncCompletedDatetime = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysManuallyItemLastSyncCompletedDatetime".ToLower()).FirstOrDefault();
                            if (objSystemFlagItemLastSyncCompletedDatetime != null)
                            {
                                int i = 0;
                                MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                do
                                {
                                    try
                                    {
                                        objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                        objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                        objMercadoLibreService.UpdateSystemFlag(objSystemFlagItemLastSyncCompletedDatetime.ID, objSystemFlagItemLastSyncCompletedDatetime.SystemFlagName, objSystemFlagItemLastSyncCompletedDatetime.Title, objSystemFlagItemLastSyncCompletedDatetime.FlagGroupID, DateTime.Now.ToString(), objSystemFlagItemLastSyncCompletedDatetime.DefaultValue, objSystemFlagItemLastSyncCompletedDatetime.DisplayOrder, objSystemFlagItemLastSyncCompletedDatetime.IsActive, objSystemFlagItemLastSyncCompletedDatetime.IsDelete);
                                        objMercadoLibreService.Dispose();
                                        i = 0;
                                    }
                                    catch (Exception ex)
                                    {
                                        i++;
                                        objMercadoLibreService.Abort();
                                        objMercadoLibreService.Dispose();
                                        objMercadoLibreService = null;

                                        if (i >= MaxRequestCount)
                                        {
                                            Library.WriteErrorLog("BWItem_RunWorkerCompleted > UpdateSystemFlag Count = " + i, ex);
                                        }
                                    }
                                } while (i != 0 && i < MaxRequestCount);
                            }
                        }
                    }
                }

                // Console messages only; nothing after them depends on which branch ran.
                if (e.Cancelled)
                {
                    Console.WriteLine("GetInfo Thread Cancel");
                }
                else if (e.Error != null)
                {
                    Console.WriteLine("GetInfo Thread Error : " + e.Error.Message);
                }
                else
                {
                    Console.WriteLine("GetInfo Thread run completed.");
                }

                // With category and item stopped, the cycle closes here only if the seller status
                // already reads stopped. That happens, for example, when the seller check found
                // nothing and its idle stop path has already written Stopped.
                ChangeLastScheduleDateTime();

                IsRunningItemThread = false;
                IsManuallyItemThreadRunning = false;
                // Raises the seller chain signal; ManageThreadOperation releases the manual seller
                // start on its next pass.
                if (SysManuallyAllThreadOperation == MercadoLibreService.ThreadStatus.Starting.ToString().Trim().ToLower())
                {
                    IsCallSellerThread = true;
                }

                if (BWItem != null)
                {
                    BWItem.Dispose();
                    BWItem = null;
                }
            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("BWItem_RunWorkerCompleted", ex);
            }

        }

        private void ItemProcess_Exited(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Item version of InitialStateOfCategoryAllChildThreads. It works on
        /// SysNumberOfItemThreadJson, with the same empty and failure cases.
        /// </summary>
        private void InitialStateOfItemAllChildThreads()
        {
            try
            {

                if (SystemFlagList != null)
                {
                    if (SystemFlagList.Count > 0)
                    {
                        SystemFlag objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfItemThreadJson".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            List<ThreadJSON> ItemThreadDetail = (List<ThreadJSON>)JsonToObject<List<ThreadJSON>>(objSystemFlag.Value.Trim());
                            if (ItemThreadDetail != null && ItemThreadDetail.Count > 0)
                            {
                                foreach (ThreadJSON objThreadJSON in ItemThreadDetail)
                                {
                                    objThreadJSON.CurrentStatus = ThreadStatus.Stopped.ToString();
                                    objThreadJSON.CurrentThreadOperation = "";
                                    objThreadJSON.CurrentUrl = "";
                                }

                                #region "Update Item Obj Flag"
                                int i = 0;
                                MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                do
                                {
                                    try
                                    {
                                        objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                        objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                        objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, ConvertListToJson(ItemThreadDetail), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                        objMercadoLibreService.Dispose();
                                        i = 0;
                                    }
                                    catch (Exception ex)
                                    {
                                        i++;
                                        objMercadoLibreService.Abort();
                                        objMercadoLibreService.Dispose();
                                        objMercadoLibreService = null;

                                        if (i >= MaxRequestCount)
                                        {
                                            Library.WriteErrorLog("InitialStateOfItemAllChildThreads > UpdateSystemFlag Count = " + i, ex);
                                        }
                                    }
                                } while (i != 0 && i < MaxRequestCount);
                                #endregion
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("InitialStateOfItemAllChildThreads", ex);
            }
        }

        /// <summary>
        /// Item version of StopCategoryThread. It lowers IsCallItemThread first, so a pending chain
        /// signal cannot start an item run after a stop.
        /// </summary>
        private void StopItemThread()
        {
            try
            {
                IsCallItemThread = false;

                if (IsRunningItemThread)
                {
                    #region "Abort Bakcgroundworker"
                    if (BWItem != null)
                    {
                        // As with categories, cancellation is only a request; the kill below ends
                        // the wait in BWItem_DoWork.
                        BWItem.CancelAsync();
                    }

                    if (ObjItemProcess != null)
                    {
                        if (!ObjItemProcess.HasExited)
                        {
                            ObjItemProcess.Kill();
                        }
                        ObjItemProcess.Dispose();
                        ObjItemProcess = null;
                    }
                    #endregion
                }
                else
                {
                    #region "Update Item Flag"
                    if (SystemFlagList != null)
                    {
                        if (SystemFlagList.Count > 0)
                        {
                            SystemFlag objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysItemScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                            if (objSystemFlag != null)
                            {
                                int i = 0;
                                MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                do
                                {
                                    try
                                    {
                                        objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                        objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                        objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, ThreadStatus.Stopped.ToString(), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                        // Mirrored into the cache so the cycle check below sees
                                        // items as stopped.
                                        objSystemFlag.Value = ThreadStatus.Stopped.ToString();
                                        objMercadoLibreService.Dispose();
                                        i = 0;
                                    }
                                    catch (Exception ex)
                                    {
                                        i++;
                                        objMercadoLibreService.Abort();
                                        objMercadoLibreService.Dispose();
                                        objMercadoLibreService = null;

                                        if (i >= MaxRequestCount)
                                        {
                                            Library.WriteErrorLog("StopItemThread > UpdateSystemFlag Count = " + i, ex);
                                        }
                                    }
                                } while (i != 0 && i < MaxRequestCount);
                            }

                            SystemFlag objSystemFlagItem = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysManuallyItemThreadOperation".ToLower()).FirstOrDefault();
                            if (objSystemFlagItem != null)
                            {
                                int i = 0;
                                MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                do
                                {
                                    try
                                    {
                                        objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                        objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                        // Clears the manual item request, so a stop while idle
                                        // leaves no pending start behind.
                                        objMercadoLibreService.UpdateSystemFlag(objSystemFlagItem.ID, objSystemFlagItem.SystemFlagName, objSystemFlagItem.Title, objSystemFlagItem.FlagGroupID, "", objSystemFlagItem.DefaultValue, objSystemFlagItem.DisplayOrder, objSystemFlagItem.IsActive, objSystemFlagItem.IsDelete);
                                        objMercadoLibreService.Dispose();
                                        i = 0;
                                    }
                                    catch (Exception ex)
                                    {
                                        i++;
                                        objMercadoLibreService.Abort();
                                        objMercadoLibreService.Dispose();
                                        objMercadoLibreService = null;

                                        if (i >= MaxRequestCount)
                                        {
                                            Library.WriteErrorLog("StopItemThread > UpdateSystemFlag Count = " + i, ex);
                                        }
                                    }
                                } while (i != 0 && i < MaxRequestCount);
                            }


                            SystemFlag objSystemFlagItemLastSyncCompletedDatetime = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysManuallyItemLastSyncCompletedDatetime".ToLower()).FirstOrDefault();
                            if (objSystemFlagItemLastSyncCompletedDatetime != null)
                            {
                                int i = 0;
                                MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                do
                                {
                                    try
                                    {
                                        objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                        objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                        objMercadoLibreService.UpdateSystemFlag(objSystemFlagItemLastSyncCompletedDatetime.ID, objSystemFlagItemLastSyncCompletedDatetime.SystemFlagName, objSystemFlagItemLastSyncCompletedDatetime.Title, objSystemFlagItemLastSyncCompletedDatetime.FlagGroupID, DateTime.Now.ToString(), objSystemFlagItemLastSyncCompletedDatetime.DefaultValue, objSystemFlagItemLastSyncCompletedDatetime.DisplayOrder, objSystemFlagItemLastSyncCompletedDatetime.IsActive, objSystemFlagItemLastSyncCompletedDatetime.IsDelete);
                                        objMercadoLibreService.Dispose();
                                        i = 0;
                                    }
                                    catch (Exception ex)
                                    {
                                        i++;
                                        objMercadoLibreService.Abort();
                                        objMercadoLibreService.Dispose();
                                        objMercadoLibreService = null;

                                        if (i >= MaxRequestCount)
                                        {
                                            Library.WriteErrorLog("StopItemThread > UpdateSystemFlag Count = " + i, ex);
                                        }
                                    }
                                } while (i != 0 && i < MaxRequestCount);
                            }



                        }
                    }
                    #endregion

                    InitialStateOfItemAllChildThreads();

                    // Closes a scheduled cycle when category and seller are already stopped. This
                    // is the usual path when the item check found nothing new.
                    ChangeLastScheduleDateTime();
                }
            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("StopItemThread", ex);
            }
        }

        /// <summary>
        /// Seller version of StartCategorySyncThread.
        /// </summary>
        private void StartSellerSyncThread()
        {
            try
            {
                if (ObjSellerProcess == null)
                {
                    if (BWSeller == null)
                    {
                        //Create new instance of BackgroundWorker object.
                        BWSeller = new BackgroundWorker();

                        //Allow it to support cancelation of background thread
                        BWSeller.WorkerSupportsCancellation = true;

                        #region "Execute Background Thread"
                        BWSeller.DoWork += new DoWorkEventHandler(BWSeller_DoWork); //Handle Work Event
                        BWSeller.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BWSeller_RunWorkerCompleted);//When Completed task deal with this event.
                        BWSeller.RunWorkerAsync();//Start Background Thread.
                        #endregion
                    }
                }

            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("StartSellerSyncThread", ex);
            }

        }

        /// <summary>
        /// Seller counterpart of BWItem_DoWork, using the argument Seller and the same order: the
        /// process is started, Running is written, then the worker waits.
        /// </summary>
        private void BWSeller_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Thread.Sleep(1000);

                #region "Update Flag Value"
                SystemFlag objSystemFlag = null;
                if (SystemFlagList != null)
                {
                    if (SystemFlagList.Count > 0)
                    {
                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysSellerScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                    }
                }
                #endregion

                string strConsoleApplicationEXEPath = System.IO.Path.GetFullPath(System.Configuration.ConfigurationManager.AppSettings["ConsoleApplicationExePath"].ToString());

                //Create new instance of Seller EXE process...
                ObjSellerProcess = new System.Diagnostics.Process();

                //Pass name of application along with Process constructor.
                ObjSellerProcess.StartInfo = new ProcessStartInfo(strConsoleApplicationEXEPath);
                // Mode argument for the seller sync of the same executable.
                ObjSellerProcess.StartInfo.Arguments = "Seller";
                ObjSellerProcess.StartInfo.CreateNoWindow = false;
                ObjSellerProcess.StartInfo.ErrorDialog = false;
                ObjSellerProcess.StartInfo.RedirectStandardError = true;
                ObjSellerProcess.StartInfo.RedirectStandardInput = true;
                ObjSellerProcess.StartInfo.RedirectStandardOutput = true;
                ObjSellerProcess.StartInfo.UseShellExecute = false;
                ObjSellerProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                #region "Execute ConcoleApplication EXE"
                ObjSellerProcess.Exited += new EventHandler(SellerProcess_Exited);
                //Start application.
                ObjSellerProcess.Start();
                // The redirected output is read and dropped, so a full pipe never blocks the tool.
                ObjSellerProcess.BeginOutputReadLine();
                ObjSellerProcess.BeginErrorReadLine();

                if (objSystemFlag != null)
                {
                    int i = 0;
                    MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                    do
                    {
                        try
                        {
                            objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                            objMercadoLibreService.Timeout = 1000 * 60 * 60;
                            objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, ThreadStatus.Running.ToString(), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                            objMercadoLibreService.Dispose();
                            i = 0;
                        }
                        catch (Exception ex)
                        {
                            i++;
                            objMercadoLibreService.Abort();
                            objMercadoLibreService.Dispose();
                            objMercadoLibreService = null;

                            if (i >= MaxRequestCount)
                            {
                                Library.WriteErrorLog("BWSeller_DoWork > UpdateSystemFlag Count = " + i, ex);
                            }
                        }
                    } while (i != 0 && i < MaxRequestCount);
                }


                // Blocks until the seller tool exits or StopSellerThread kills it.
                ObjSellerProcess.WaitForExit();
                if (ObjSellerProcess.HasExited)
                {
                    ObjSellerProcess.Dispose();
                    ObjSellerProcess = null;
                }
                #endregion
            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("BWSeller_DoWork", ex);
                // A process that failed to start must not block every later run.
                ObjSellerProcess = null;
            }
        }

        /// <summary>
        /// Seller counterpart of the item completion handler. Seller is the last routine of a
        /// chain. For a manual run under a starting all-thread operation, it also writes that
        /// operation and the all-thread status back to Stopped, which ends the chained run.
        /// </summary>
        private void BWSeller_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                #region "Update Flag Value"
                SystemFlag objSystemFlag = null;
                if (SystemFlagList != null)
                {
                    if (SystemFlagList.Count > 0)
                    {
                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysSellerScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                    }
                }

                if (objSystemFlag != null)
                {
                    int i = 0;
                    MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                    do
                    {
                        try
                        {
                            objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                            objMercadoLibreService.Timeout = 1000 * 60 * 60;
                            objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, ThreadStatus.Stopped.ToString(), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                            // The cached status is updated for ChangeLastScheduleDateTime.
                            objSystemFlag.Value = ThreadStatus.Stopped.ToString();
                            objMercadoLibreService.Dispose();
                            i = 0;
                        }
                        catch (Exception ex)
                        {
                            i++;
                            objMercadoLibreService.Abort();
                            objMercadoLibreService.Dispose();
                            objMercadoLibreService = null;

                            if (i >= MaxRequestCount)
                            {
                                Library.WriteErrorLog("BWSeller_RunWorkerCompleted > UpdateSystemFlag Count = " + i, ex);
                            }
                        }
                    } while (i != 0 && i < MaxRequestCount);
                }
                #endregion

                // Lowers the seller chain signal so a finished chain cannot start the seller
                // again.
                IsCallSellerThread = false;
                InitialStateOfSellerAllChildThreads();

                if (SystemFlagList != null)
                {
                    if (SystemFlagList.Count > 0)
                    {
                        if (IsManuallySellerThreadRunning)
                        {
                            SystemFlag objSystemFlagSeller = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysManuallySellerThreadOperation".ToLower()).FirstOrDefault();
                            if (objSystemFlagSeller != null)
                            {
                                int i = 0;
                                MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                do
                                {
                                    try
                                    {
                                        objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                        objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                        objMercadoLibreService.UpdateSystemFlag(objSystemFlagSeller.ID, objSystemFlagSeller.SystemFlagName, objSystemFlagSeller.Title, objSystemFlagSeller.FlagGroupID, "", objSystemFlagSeller.DefaultValue, objSystemFlagSeller.DisplayOrder, objSystemFlagSeller.IsActive, objSystemFlagSeller.IsDelete);
                                        objMercadoLibreService.Dispose();
                                        i = 0;
                                    }
                                    catch (Exception ex)
                                    {
                                        i++;
                                        objMercadoLibreService.Abort();
                                        objMercadoLibreService.Dispose();
                                        objMercadoLibreService = null;

                                        if (i >= MaxRequestCount)
                                        {
                                            Library.WriteErrorLog("BWSeller_RunWorkerCompleted > UpdateSystemFlag Count = " + i, ex);
                                        }
                                    }
                                } while (i != 0 && i < MaxRequestCount);
                            }

                            SystemFlag objSystemFlagSellerLastSyncCompletedDatetime = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysManuallySellerLastSyncCompletedDatetime".ToLower()).FirstOrDefault();
                            if (objSystemFlagSellerLastSyncCompletedDatetime != null)
                            {
                                int i = 0;
                                MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                do
                                {
                                    try
                                    {
                                        objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                        objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                        objMercadoLibreService.UpdateSystemFlag(objSystemFlagSellerLastSyncCompletedDatetime.ID, objSystemFlagSellerLastSyncCompletedDatetime.SystemFlagName, objSystemFlagSellerLastSyncCompletedDatetime.Title, objSystemFlagSellerLastSyncCompletedDatetime.FlagGroupID, DateTime.Now.ToString(), objSystemFlagSellerLastSyncCompletedDatetime.DefaultValue, objSystemFlagSellerLastSyncCompletedDatetime.DisplayOrder, objSystemFlagSellerLastSyncCompletedDatetime.IsActive, objSystemFlagSellerLastSyncCompletedDatetime.IsDelete);
                                        objMercadoLibreService.Dispose();
                                        i = 0;
                                    }
                                    catch (Exception ex)
                                    {
                                        i++;
                                        objMercadoLibreService.Abort();
                                        objMercadoLibreService.Dispose();
                                        objMercadoLibreService = null;

                                        if (i >= MaxRequestCount)
                                        {
                                            Library.WriteErrorLog("BWSeller_RunWorkerCompleted > UpdateSystemFlag Count = " + i, ex);
                                        }
                                    }
                                } while (i != 0 && i < MaxRequestCount);
                            }



                            // Only a manual seller run under a starting all-thread operation ends
                            // the chain here. The local field keeps its value until the next
                            // refresh reads the new one.
                            if (SysManuallyAllThreadOperation == MercadoLibreService.ThreadStatus.Starting.ToString().Trim().ToLower())
                            {
                                SystemFlag objSystemFlagAllThreadOperation = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysManuallyAllThreadOperation".ToLower()).FirstOrDefault();
                                if (objSystemFlagAllThreadOperation != null)
                                {
                                    int i = 0;
                                    MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                    do
                                    {
                                        try
                                        {
                                            objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                            objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                            // Stopped is written with its capitalised name. The
                                            // refresh lowercases it to stopped, which is the value
                                            // the scheduled item and seller gates compare against.
                                            objMercadoLibreService.UpdateSystemFlag(objSystemFlagAllThreadOperation.ID, objSystemFlagAllThreadOperation.SystemFlagName, objSystemFlagAllThreadOperation.Title, objSystemFlagAllThreadOperation.FlagGroupID, ThreadStatus.Stopped.ToString().Trim(), objSystemFlagAllThreadOperation.DefaultValue, objSystemFlagAllThreadOperation.DisplayOrder, objSystemFlagAllThreadOperation.IsActive, objSystemFlagAllThreadOperation.IsDelete);

                                            objMercadoLibreService.Dispose();
                                            i = 0;
                                        }
                                        catch (Exception ex)
                                        {
                                            i++;
                                            objMercadoLibreService.Abort();
                                            objMercadoLibreService.Dispose();
                                            objMercadoLibreService = null;

                                            if (i >= MaxRequestCount)
                                            {
                                                Library.WriteErrorLog("BWSeller_RunWorkerCompleted > UpdateSystemFlag Count = " + i, ex);
                                            }
                                        }
                                    } while (i != 0 && i < MaxRequestCount);
                                }

                                SystemFlag objSystemFlagAllThreadCurrentStatus = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysAllThreadCurrentStatus".ToLower()).FirstOrDefault();
                                if (objSystemFlagAllThreadCurrentStatus != null)
                                {
                                    int i = 0;
                                    MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                    do
                                    {
                                        try
                                        {
                                            objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                            objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                            // The overall status of the chained run is written to
                                            // Stopped as well.
                                            objMercadoLibreService.UpdateSystemFlag(objSystemFlagAllThreadCurrentStatus.ID, objSystemFlagAllThreadCurrentStatus.SystemFlagName, objSystemFlagAllThreadCurrentStatus.Title, objSystemFlagAllThreadCurrentStatus.FlagGroupID, ThreadStatus.Stopped.ToString().Trim(), objSystemFlagAllThreadCurrentStatus.DefaultValue, objSystemFlagAllThreadCurrentStatus.DisplayOrder, objSystemFlagAllThreadCurrentStatus.IsActive, objSystemFlagAllThreadCurrentStatus.IsDelete);

                                            objMercadoLibreService.Dispose();
                                            i = 0;
                                        }
                                        catch (Exception ex)
                                        {
                                            i++;
                                            objMercadoLibreService.Abort();
                                            objMercadoLibreService.Dispose();
                                            objMercadoLibreService = null;

                                            if (i >= MaxRequestCount)
                                            {
                                                Library.WriteErrorLog("BWSeller_RunWorkerCompleted > UpdateSystemFlag Count = " + i, ex);
                                            }
                                        }
                                    } while (i != 0 && i < MaxRequestCount);
                                }
                            }
                        }
                    }
                }

                if (e.Cancelled)
                {
                    Console.WriteLine("GetInfo Thread Cancel");
                }
                else if (e.Error != null)
                {
                    Console.WriteLine("GetInfo Thread Error : " + e.Error.Message);
                }
                else
                {
                    Console.WriteLine("GetInfo Thread run completed.");
                }

                // Closes a scheduled cycle when this was the last routine still open.
                ChangeLastScheduleDateTime();

                // The markers are cleared last, and then the worker is released for a later run.
                IsRunningSellerThread = false;
                IsManuallySellerThreadRunning = false;

                if (BWSeller != null)
                {
                    BWSeller.Dispose();
                    BWSeller = null;
                }
            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("BWSeller_RunWorkerCompleted", ex);
            }
        }

        private void SellerProcess_Exited(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Seller version of the child-entry reset, working on SysNumberOfSellerThreadJson.
        /// </summary>
        private void InitialStateOfSellerAllChildThreads()
        {
            try
            {

                if (SystemFlagList != null)
                {
                    if (SystemFlagList.Count > 0)
                    {
                        SystemFlag objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfSellerThreadJson".ToLower()).FirstOrDefault();
                        if (objSystemFlag != null)
                        {
                            List<ThreadJSON> SellerThreadDetail = (List<ThreadJSON>)JsonToObject<List<ThreadJSON>>(objSystemFlag.Value.Trim());
                            if (SellerThreadDetail != null && SellerThreadDetail.Count > 0)
                            {
                                foreach (ThreadJSON objThreadJSON in SellerThreadDetail)
                                {
                                    objThreadJSON.CurrentStatus = ThreadStatus.Stopped.ToString();
                                    objThreadJSON.CurrentThreadOperation = "";
                                    objThreadJSON.CurrentUrl = "";
                                }

                                #region "Update Seller Obj Flag"
                                int i = 0;
                                MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                do
                                {
                                    try
                                    {
                                        objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                        objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                        objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, ConvertListToJson(SellerThreadDetail), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                        objMercadoLibreService.Dispose();
                                        i = 0;
                                    }
                                    catch (Exception ex)
                                    {
                                        i++;
                                        objMercadoLibreService.Abort();
                                        objMercadoLibreService.Dispose();
                                        objMercadoLibreService = null;

                                        if (i >= MaxRequestCount)
                                        {
                                            Library.WriteErrorLog("InitialStateOfSellerAllChildThreads > UpdateSystemFlag Count = " + i, ex);
                                        }
                                    }
                                } while (i != 0 && i < MaxRequestCount);
                                #endregion
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("InitialStateOfSellerAllChildThreads", ex);
            }
        }

        /// <summary>
        /// Seller version of StopItemThread. It lowers IsCallSellerThread first, so a pending chain
        /// signal cannot restart the seller after a stop.
        /// </summary>
        private void StopSellerThread()
        {
            try
            {
                IsCallSellerThread = false;

                if (IsRunningSellerThread)
                {
                    #region "Abort Bakcgroundworker"
                    if (BWSeller != null)
                    {
                        // Only a request; the kill below ends the wait in BWSeller_DoWork.
                        BWSeller.CancelAsync();
                    }

                    if (ObjSellerProcess != null)
                    {
                        if (!ObjSellerProcess.HasExited)
                        {
                            ObjSellerProcess.Kill();
                        }

                        ObjSellerProcess.Dispose();
                        ObjSellerProcess = null;
                    }
                    #endregion

                }
                else
                {
                    #region "Update Seller Flag"
                    if (SystemFlagList != null)
                    {
                        if (SystemFlagList.Count > 0)
                        {
                            SystemFlag objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysSellerScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                            if (objSystemFlag != null)
                            {
                                int i = 0;
                                MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                do
                                {
                                    try
                                    {
                                        objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                        objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                        objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, ThreadStatus.Stopped.ToString(), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                        objSystemFlag.Value = ThreadStatus.Stopped.ToString();
                                        objMercadoLibreService.Dispose();
                                        i = 0;
                                    }
                                    catch (Exception ex)
                                    {
                                        i++;
                                        objMercadoLibreService.Abort();
                                        objMercadoLibreService.Dispose();
                                        objMercadoLibreService = null;

                                        if (i >= MaxRequestCount)
                                        {
                                            Library.WriteErrorLog("StopSellerThread > UpdateSystemFlag Count = " + i, ex);
                                        }
                                    }
                                } while (i != 0 && i < MaxRequestCount);
                            }

                            SystemFlag objSystemFlagSeller = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysManuallySellerThreadOperation".ToLower()).FirstOrDefault();
                            if (objSystemFlagSeller != null)
                            {
                                int i = 0;
                                MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                do
                                {
                                    try
                                    {
                                        objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                        objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                        // Clears the manual seller request, so nothing is left
                                        // pending after the stop.
                                        objMercadoLibreService.UpdateSystemFlag(objSystemFlagSeller.ID, objSystemFlagSeller.SystemFlagName, objSystemFlagSeller.Title, objSystemFlagSeller.FlagGroupID, "", objSystemFlagSeller.DefaultValue, objSystemFlagSeller.DisplayOrder, objSystemFlagSeller.IsActive, objSystemFlagSeller.IsDelete);
                                        objMercadoLibreService.Dispose();
                                        i = 0;
                                    }
                                    catch (Exception ex)
                                    {
                                        i++;
                                        objMercadoLibreService.Abort();
                                        objMercadoLibreService.Dispose();
                                        objMercadoLibreService = null;

                                        if (i >= MaxRequestCount)
                                        {
                                            Library.WriteErrorLog("StopSellerThread > UpdateSystemFlag Count = " + i, ex);
                                        }
                                    }
                                } while (i != 0 && i < MaxRequestCount);
                            }


                            SystemFlag objSystemFlagSellerLastSyncCompletedDatetime = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysManuallySellerLastSyncCompletedDatetime".ToLower()).FirstOrDefault();
                            if (objSystemFlagSellerLastSyncCompletedDatetime != null)
                            {
                                int i = 0;
                                MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                do
                                {
                                    try
                                    {
                                        objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                        objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                        objMercadoLibreService.UpdateSystemFlag(objSystemFlagSellerLastSyncCompletedDatetime.ID, objSystemFlagSellerLastSyncCompletedDatetime.SystemFlagName, objSystemFlagSellerLastSyncCompletedDatetime.Title, objSystemFlagSellerLastSyncCompletedDatetime.FlagGroupID, DateTime.Now.ToString(), objSystemFlagSellerLastSyncCompletedDatetime.DefaultValue, objSystemFlagSellerLastSyncCompletedDatetime.DisplayOrder, objSystemFlagSellerLastSyncCompletedDatetime.IsActive, objSystemFlagSellerLastSyncCompletedDatetime.IsDelete);
                                        objMercadoLibreService.Dispose();
                                        i = 0;
                                    }
                                    catch (Exception ex)
                                    {
                                        i++;
                                        objMercadoLibreService.Abort();
                                        objMercadoLibreService.Dispose();
                                        objMercadoLibreService = null;

                                        if (i >= MaxRequestCount)
                                        {
                                            Library.WriteErrorLog("StopSellerThread > UpdateSystemFlag Count = " + i, ex);
                                        }
                                    }
                                } while (i != 0 && i < MaxRequestCount);
                            }



                        }
                    }
                    #endregion

                    InitialStateOfSellerAllChildThreads();

                    // Can close a scheduled cycle; this is the usual path when the seller check
                    // found nothing new.
                    ChangeLastScheduleDateTime();
                }
            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("StopSellerThread", ex);
            }
        }

        //Create object from Json data.
        public object JsonToObject<T>(string JSONString)
        {
            // Deserializes with JavaScriptSerializer into T but returns object, so callers cast
            // the result. On any exception it logs and returns null, and every caller checks for
            // null before using the result.
            try
            {
                System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                return serializer.Deserialize<T>(JSONString);
            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("JsonToObject", ex);
                return null;
            }

        }

        //Create Json data from object.
        public static string ConvertListToJson(object obj)
        {
            // Serializes with JavaScriptSerializer. On failure it logs and returns an empty string
            // instead of throwing.
            try
            {
                System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                return serializer.Serialize(obj);
            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("ConvertListToJson", ex);
                return "";
            }

        }

        /// <summary>
        /// Starts a scheduled category run once the due time has passed. It raises
        /// IsScheduleRunning and IsCategoryScheduleRunning, and marks the category Started, the
        /// overall schedule Running and the item and seller statuses Starting. It then stamps the
        /// start time and sets all category child entries to Starting before launching the worker.
        /// Item and seller are not launched here; SyncItemThread and SyncSellerThread wait for the
        /// Starting statuses on later ticks.
        /// </summary>
        private void SyncCategoryThread()
        {
            try
            {
                #region "Update Thread Flag"
                SystemFlag objSystemFlag = null;
                if (SystemFlagList != null)
                {
                    if (SystemFlagList.Count > 0)
                    {
                        // Looked up once here and used for the first write below; each later write
                        // looks up its own flag.
                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysCategoryScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                    }
                }
                #endregion

                if (!IsRunningCategoryThread)
                {
                    bool IsScheduledTime = false;
                    DateTime currentTime = DateTime.Now;
                    // Convert.ToDateTime returns a DateTime, so LastScheduledTime always has a
                    // value. An empty or unparsable due time throws instead; the outer catch logs
                    // it and no run starts.
                    DateTime? LastScheduledTime = Convert.ToDateTime(SysScheduleLastSyncCompletedDatetime);

                    // The due check: with a due time of 02:00, a tick at 02:00:09 finds the run
                    // due, and a tick at 01:59 does not.
                    if (LastScheduledTime != null && currentTime >= LastScheduledTime)
                    {
                        IsScheduledTime = true;
                    }
                    else
                    {
                        IsScheduledTime = false;
                    }

                    // Only one scheduled cycle can be open at a time; an open cycle blocks
                    // another.
                    if (IsScheduledTime && !IsCategoryScheduleRunning && !IsScheduleRunning)
                    {
                        // The category must already be reported as stopped, through the value read
                        // at the last refresh.
                        if (SysCategoryScheduleRoutineCurrentStatus.Trim().ToLower() == MercadoLibreService.ThreadStatus.Stopped.ToString().Trim().ToLower())
                        {
                            // Guards against a leftover category process or worker, for example
                            // from a manual run that is still ending.
                            if (ObjCategoryProcess == null && BWCategory == null)
                            {
                                // Both markers are raised only once the run starts, so while they
                                // stay set no later tick enters here. Only ChangeLastScheduleDateTime
                                // lowers them.
                                IsCategoryScheduleRunning = true;
                                IsScheduleRunning = true;
                                #region "Update Category Flag"
                                if (objSystemFlag != null)
                                {
                                    int i = 0;
                                    MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                    do
                                    {
                                        try
                                        {
                                            objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                            objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                            objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, ThreadStatus.Started.ToString(), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                            objMercadoLibreService.Dispose();
                                            i = 0;
                                        }
                                        catch (Exception ex)
                                        {
                                            i++;
                                            objMercadoLibreService.Abort();
                                            objMercadoLibreService.Dispose();
                                            objMercadoLibreService = null;

                                            if (i >= MaxRequestCount)
                                            {
                                                Library.WriteErrorLog("SyncCategoryThread > UpdateSystemFlag Count = " + i, ex);
                                            }
                                        }
                                    } while (i != 0 && i < MaxRequestCount);
                                }
                                #endregion

                                #region "Update Routine Flag"
                                //CurrentStatus
                                objSystemFlag = null;
                                if (SystemFlagList != null)
                                {
                                    if (SystemFlagList.Count > 0)
                                    {
                                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                                    }
                                }
                                if (objSystemFlag != null)
                                {
                                    int i = 0;
                                    MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                    do
                                    {
                                        try
                                        {
                                            objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                            objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                            // The overall schedule status is set to Running for
                                            // the whole cycle; ChangeLastScheduleDateTime sets it
                                            // back to Stopped.
                                            objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, ThreadStatus.Running.ToString(), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                            objMercadoLibreService.Dispose();
                                            i = 0;
                                        }
                                        catch (Exception ex)
                                        {
                                            i++;
                                            objMercadoLibreService.Abort();
                                            objMercadoLibreService.Dispose();
                                            objMercadoLibreService = null;

                                            if (i >= MaxRequestCount)
                                            {
                                                Library.WriteErrorLog("SyncCategoryThread > UpdateSystemFlag Count = " + i, ex);
                                            }
                                        }
                                    } while (i != 0 && i < MaxRequestCount);
                                }

                                objSystemFlag = null;
                                if (SystemFlagList != null)
                                {
                                    if (SystemFlagList.Count > 0)
                                    {
                                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysItemScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                                    }
                                }
                                if (objSystemFlag != null)
                                {
                                    int i = 0;
                                    MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                    do
                                    {
                                        try
                                        {
                                            objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                            objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                            // Queues the item routine. SyncItemThread waits for
                                            // this Starting value, which reaches it through the
                                            // next refresh.
                                            objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, ThreadStatus.Starting.ToString(), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                            // Mirrors the write into the cached entry, so ChangeLastScheduleDateTime
                                            // keeps the cycle open for the queued routine until the next refresh.
                                            objSystemFlag.Value = ThreadStatus.Starting.ToString();
                                            objMercadoLibreService.Dispose();
                                            i = 0;
                                        }
                                        catch (Exception ex)
                                        {
                                            i++;
                                            objMercadoLibreService.Abort();
                                            objMercadoLibreService.Dispose();
                                            objMercadoLibreService = null;

                                            if (i >= MaxRequestCount)
                                            {
                                                Library.WriteErrorLog("SyncCategoryThread > UpdateSystemFlag Count = " + i, ex);
                                            }
                                        }
                                    } while (i != 0 && i < MaxRequestCount);
                                }

                                objSystemFlag = null;
                                if (SystemFlagList != null)
                                {
                                    if (SystemFlagList.Count > 0)
                                    {
                                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysSellerScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                                    }
                                }
                                if (objSystemFlag != null)
                                {
                                    int i = 0;
                                    MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                    do
                                    {
                                        try
                                        {
                                            objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                            objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                            // Queues the seller routine in the same way.
                                            objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, ThreadStatus.Starting.ToString(), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                            objSystemFlag.Value = ThreadStatus.Starting.ToString();
                                            objMercadoLibreService.Dispose();
                                            i = 0;
                                        }
                                        catch (Exception ex)
                                        {
                                            i++;
                                            objMercadoLibreService.Abort();
                                            objMercadoLibreService.Dispose();
                                            objMercadoLibreService = null;

                                            if (i >= MaxRequestCount)
                                            {
                                                Library.WriteErrorLog("SyncCategoryThread > UpdateSystemFlag Count = " + i, ex);
                                            }
                                        }
                                    } while (i != 0 && i < MaxRequestCount);
                                }

                                //LastSyncDatetime
                                objSystemFlag = null;
                                if (SystemFlagList != null)
                                {
                                    if (SystemFlagList.Count > 0)
                                    {
                                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysScheduleLastSyncDatetime".ToLower()).FirstOrDefault();
                                    }
                                }
                                if (objSystemFlag != null)
                                {
                                    int i = 0;
                                    MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                    do
                                    {
                                        try
                                        {
                                            objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                            objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                            // Start time of the scheduled cycle. SyncItemThread
                                            // and SyncSellerThread overwrite it when their
                                            // routines begin.
                                            objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, DateTime.Now.ToString(), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                            objMercadoLibreService.Dispose();
                                            i = 0;
                                        }
                                        catch (Exception ex)
                                        {
                                            i++;
                                            objMercadoLibreService.Abort();
                                            objMercadoLibreService.Dispose();
                                            objMercadoLibreService = null;

                                            if (i >= MaxRequestCount)
                                            {
                                                Library.WriteErrorLog("SyncCategoryThread > UpdateSystemFlag Count = " + i, ex);
                                            }
                                        }
                                    } while (i != 0 && i < MaxRequestCount);
                                }

                                // SysNumberOfCategoryThreadJson set starting.
                                objSystemFlag = null;
                                if (SystemFlagList != null)
                                {
                                    if (SystemFlagList.Count > 0)
                                    {
                                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfCategoryThreadJson".ToLower()).FirstOrDefault();
                                    }
                                }
                                // The category child entries are set to Starting with an empty
                                // URL, the mirror of the reset done when the run ends.
                                if (objSystemFlag != null)
                                {
                                    List<ThreadJSON> CategoryThreadDetail = (List<ThreadJSON>)JsonToObject<List<ThreadJSON>>(objSystemFlag.Value.Trim());
                                    if (CategoryThreadDetail != null && CategoryThreadDetail.Count > 0)
                                    {
                                        foreach (ThreadJSON objThreadJSON in CategoryThreadDetail)
                                        {
                                            objThreadJSON.CurrentStatus = ThreadStatus.Starting.ToString();
                                            objThreadJSON.CurrentThreadOperation = ThreadStatus.Starting.ToString();
                                            objThreadJSON.CurrentUrl = "";
                                        }

                                        #region "Update Category Obj Flag"
                                        int i = 0;
                                        MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                        do
                                        {
                                            try
                                            {
                                                objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                                objMercadoLibreService.Timeout = 1000 * 60 * 60;

                                                objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, ConvertListToJson(CategoryThreadDetail), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                                objMercadoLibreService.Dispose();
                                                i = 0;
                                            }
                                            catch (Exception ex)
                                            {
                                                i++;
                                                objMercadoLibreService.Abort();
                                                objMercadoLibreService.Dispose();
                                                objMercadoLibreService = null;

                                                if (i >= MaxRequestCount)
                                                {
                                                    Library.WriteErrorLog("SyncCategoryThread > UpdateSystemFlag Count = " + i, ex);
                                                }
                                            }
                                        } while (i != 0 && i < MaxRequestCount);
                                        #endregion
                                    }
                                }
                                #endregion

                                // Marked as a scheduled run, so the completion handler leaves the
                                // manual request flags alone.
                                IsRunningCategoryThread = true;
                                IsManuallyCategoryThreadRunning = false;
                                StartCategorySyncThread();
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("SyncCategoryThread", ex);
            }
        }

        /// <summary>
        /// Starts the scheduled item run once SyncCategoryThread has queued it. It first asks the
        /// web service for new items. With none, the idle stop path writes item Stopped so the
        /// cycle can still close. With new items and a status of starting, it raises
        /// IsItemScheduleRunning, marks items Started, stamps the start time, sets child entries to
        /// Starting and launches the worker.
        /// </summary>
        private void SyncItemThread()
        {
            try
            {
                if (!IsRunningItemThread)
                {
                    // Checked before the status, so a negative answer runs StopItemThread and
                    // writes item Stopped even while the cached status still reads something other
                    // than starting.
                    if (objMercadoLibreService.CheckNewItemFound())
                    {
                        #region "Check SysItemScheduleRoutineCurrentStatus"
                        SystemFlag objSystemFlag = null;
                        if (SystemFlagList != null)
                        {
                            if (SystemFlagList.Count > 0)
                            {
                                objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysItemScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                            }
                        }
                        #endregion

                        // Compared with the field from the last refresh, so the item start comes
                        // at least one refresh after SyncCategoryThread has queued it.
                        if (SysItemScheduleRoutineCurrentStatus.Trim().ToLower() == MercadoLibreService.ThreadStatus.Starting.ToString().Trim().ToLower())
                        {
                            // Raised before the guard below, so this routine is not picked up
                            // again in the same cycle even if a leftover worker prevents the
                            // start.
                            IsItemScheduleRunning = true;
                            if (ObjItemProcess == null && BWItem == null)
                            {
                                #region "Update Item Routine Flag"
                                if (objSystemFlag != null)
                                {
                                    int i = 0;
                                    MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                    do
                                    {
                                        try
                                        {
                                            objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                            objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                            objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, ThreadStatus.Started.ToString(), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                            objMercadoLibreService.Dispose();
                                            i = 0;
                                        }
                                        catch (Exception ex)
                                        {
                                            i++;
                                            objMercadoLibreService.Abort();
                                            objMercadoLibreService.Dispose();
                                            objMercadoLibreService = null;

                                            if (i >= MaxRequestCount)
                                            {
                                                Library.WriteErrorLog("SyncItemThread > UpdateSystemFlag Count = " + i, ex);
                                            }
                                        }
                                    } while (i != 0 && i < MaxRequestCount);
                                }


                                objSystemFlag = null;
                                if (SystemFlagList != null)
                                {
                                    if (SystemFlagList.Count > 0)
                                    {
                                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysScheduleLastSyncDatetime".ToLower()).FirstOrDefault();
                                    }
                                }
                                if (objSystemFlag != null)
                                {
                                    int i = 0;
                                    MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                    do
                                    {
                                        try
                                        {
                                            objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                            objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                            objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, DateTime.Now.ToString(), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                            objMercadoLibreService.Dispose();
                                            i = 0;
                                        }
                                        catch (Exception ex)
                                        {
                                            i++;
                                            objMercadoLibreService.Abort();
                                            objMercadoLibreService.Dispose();
                                            objMercadoLibreService = null;

                                            if (i >= MaxRequestCount)
                                            {
                                                Library.WriteErrorLog("SyncItemThread > UpdateSystemFlag Count = " + i, ex);
                                            }
                                        }
                                    } while (i != 0 && i < MaxRequestCount);
                                }

                                objSystemFlag = null;
                                if (SystemFlagList != null)
                                {
                                    if (SystemFlagList.Count > 0)
                                    {
                                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfItemThreadJson".ToLower()).FirstOrDefault();
                                    }
                                }
                                if (objSystemFlag != null)
                                {
                                    // The item child entries are set to Starting with empty URLs
                                    // before the worker launches.
                                    List<ThreadJSON> ItemThreadDetail = (List<ThreadJSON>)JsonToObject<List<ThreadJSON>>(objSystemFlag.Value.Trim());
                                    if (ItemThreadDetail != null && ItemThreadDetail.Count > 0)
                                    {
                                        foreach (ThreadJSON objThreadJSON in ItemThreadDetail)
                                        {
                                            objThreadJSON.CurrentStatus = ThreadStatus.Starting.ToString();
                                            objThreadJSON.CurrentThreadOperation = ThreadStatus.Starting.ToString();
                                            objThreadJSON.CurrentUrl = "";
                                        }

                                        #region "Update Item Obj Flag"
                                        int i = 0;
                                        MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                        do
                                        {
                                            try
                                            {
                                                objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                                objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                                objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, ConvertListToJson(ItemThreadDetail), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                                objMercadoLibreService.Dispose();
                                                i = 0;
                                            }
                                            catch (Exception ex)
                                            {
                                                i++;
                                                objMercadoLibreService.Abort();
                                                objMercadoLibreService.Dispose();
                                                objMercadoLibreService = null;

                                                if (i >= MaxRequestCount)
                                                {
                                                    Library.WriteErrorLog("SyncItemThread > UpdateSystemFlag Count = " + i, ex);
                                                }
                                            }
                                        } while (i != 0 && i < MaxRequestCount);
                                        #endregion
                                    }
                                }
                                #endregion

                                IsRunningItemThread = true;
                                // A scheduled run, so completion leaves the manual item flags
                                // untouched.
                                IsManuallyItemThreadRunning = false;
                                StartItemSyncThread();
                            }
                        }
                    }
                    else
                    {
                        // No new items: the idle stop path writes Stopped and performs the other
                        // resets, which may close the cycle.
                        StopItemThread();
                    }
                }
            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("SyncItemThread", ex);
            }
        }

        /// <summary>
        /// Seller version of SyncItemThread, driven by CheckNewSellerFound and the seller routine
        /// status.
        /// </summary>
        private void SyncSellerThread()
        {
            try
            {
                if (!IsRunningSellerThread)
                {
                    if (objMercadoLibreService.CheckNewSellerFound())
                    {
                        #region "Check SysSellerScheduleRoutineCurrentStatus"
                        SystemFlag objSystemFlag = null;
                        if (SystemFlagList != null)
                        {
                            if (SystemFlagList.Count > 0)
                            {
                                objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysSellerScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                            }
                        }
                        #endregion

                        // Requires starting, which SyncCategoryThread writes and the next refresh
                        // delivers.
                        if (SysSellerScheduleRoutineCurrentStatus.Trim().ToLower() == MercadoLibreService.ThreadStatus.Starting.ToString().Trim().ToLower())
                        {
                            IsSellerScheduleRunning = true;
                            if (ObjSellerProcess == null && BWSeller == null)
                            {
                                #region "Update Seller Routine Flag"
                                if (objSystemFlag != null)
                                {
                                    int i = 0;
                                    MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                    do
                                    {
                                        try
                                        {
                                            objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                            objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                            objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, ThreadStatus.Started.ToString(), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                            objMercadoLibreService.Dispose();
                                            i = 0;
                                        }
                                        catch (Exception ex)
                                        {
                                            i++;
                                            objMercadoLibreService.Abort();
                                            objMercadoLibreService.Dispose();
                                            objMercadoLibreService = null;

                                            if (i >= MaxRequestCount)
                                            {
                                                Library.WriteErrorLog("SyncSellerThread > UpdateSystemFlag Count = " + i, ex);
                                            }
                                        }
                                    } while (i != 0 && i < MaxRequestCount);
                                }


                                objSystemFlag = null;
                                if (SystemFlagList != null)
                                {
                                    if (SystemFlagList.Count > 0)
                                    {
                                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysScheduleLastSyncDatetime".ToLower()).FirstOrDefault();
                                    }
                                }
                                if (objSystemFlag != null)
                                {
                                    int i = 0;
                                    MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                    do
                                    {
                                        try
                                        {
                                            objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                            objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                            objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, DateTime.Now.ToString(), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                            objMercadoLibreService.Dispose();
                                            i = 0;
                                        }
                                        catch (Exception ex)
                                        {
                                            i++;
                                            objMercadoLibreService.Abort();
                                            objMercadoLibreService.Dispose();
                                            objMercadoLibreService = null;

                                            if (i >= MaxRequestCount)
                                            {
                                                Library.WriteErrorLog("SyncSellerThread > UpdateSystemFlag Count = " + i, ex);
                                            }
                                        }
                                    } while (i != 0 && i < MaxRequestCount);
                                }

                                objSystemFlag = null;
                                if (SystemFlagList != null)
                                {
                                    if (SystemFlagList.Count > 0)
                                    {
                                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysNumberOfSellerThreadJson".ToLower()).FirstOrDefault();
                                    }
                                }
                                if (objSystemFlag != null)
                                {
                                    List<ThreadJSON> SellerThreadDetail = (List<ThreadJSON>)JsonToObject<List<ThreadJSON>>(objSystemFlag.Value.Trim());
                                    if (SellerThreadDetail != null && SellerThreadDetail.Count > 0)
                                    {
                                        foreach (ThreadJSON objThreadJSON in SellerThreadDetail)
                                        {
                                            objThreadJSON.CurrentStatus = ThreadStatus.Starting.ToString();
                                            objThreadJSON.CurrentThreadOperation = ThreadStatus.Starting.ToString();
                                            objThreadJSON.CurrentUrl = "";
                                        }

                                        #region "Update Seller Obj Flag"
                                        int i = 0;
                                        MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                        do
                                        {
                                            try
                                            {
                                                objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                                objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                                objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, ConvertListToJson(SellerThreadDetail), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                                objMercadoLibreService.Dispose();
                                                i = 0;
                                            }
                                            catch (Exception ex)
                                            {
                                                i++;
                                                objMercadoLibreService.Abort();
                                                objMercadoLibreService.Dispose();
                                                objMercadoLibreService = null;

                                                if (i >= MaxRequestCount)
                                                {
                                                    Library.WriteErrorLog("SyncSellerThread > UpdateSystemFlag Count = " + i, ex);
                                                }
                                            }
                                        } while (i != 0 && i < MaxRequestCount);
                                        #endregion
                                    }
                                }
                                #endregion

                                IsRunningSellerThread = true;
                                IsManuallySellerThreadRunning = false;
                                StartSellerSyncThread();
                            }
                        }
                    }
                    else
                    {
                        // No new sellers: the idle stop path writes Stopped so the cycle can
                        // close.
                        StopSellerThread();
                    }
                }
            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("SyncSellerThread", ex);
            }
        }

        /// <summary>
        /// Closes a scheduled cycle and moves the due time forward. It acts only while
        /// IsScheduleRunning, and only when the cached statuses of category, item and seller all
        /// read Stopped. It then computes the next due time from the stored one and the duration,
        /// writes it, sets the overall status to Stopped and lowers all four schedule markers.
        /// Every completion handler and idle stop path calls it, so whichever finishes last closes
        /// the cycle.
        /// </summary>
        private void ChangeLastScheduleDateTime()
        {
            try
            {
                // Outside a scheduled cycle, for example after a purely manual run, nothing
                // changes.
                if (IsScheduleRunning)
                {
                    String CategoryRoutineStatus = "";
                    String ItemRoutineStatus = "";
                    String SellerRoutineStatus = "";
                    SystemFlag objSystemFlag = null;
                    if (SystemFlagList != null)
                    {
                        if (SystemFlagList.Count > 0)
                        {
                            objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysCategoryScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                            if (objSystemFlag != null)
                            {
                                // Cached values are used. The handlers update them locally after
                                // their writes, so the latest statuses are visible here before the
                                // next refresh.
                                CategoryRoutineStatus = objSystemFlag.Value;
                            }

                            objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysItemScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                            if (objSystemFlag != null)
                            {
                                ItemRoutineStatus = objSystemFlag.Value;
                            }

                            objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysSellerScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                            if (objSystemFlag != null)
                            {
                                SellerRoutineStatus = objSystemFlag.Value;
                            }
                        }
                    }

                    // A flag missing from the list leaves its status empty, which is not Stopped,
                    // so the cycle stays open.
                    if (CategoryRoutineStatus.Trim().ToLower() == ThreadStatus.Stopped.ToString().Trim().ToLower()
                        && ItemRoutineStatus.Trim().ToLower() == ThreadStatus.Stopped.ToString().Trim().ToLower()
                        && SellerRoutineStatus.Trim().ToLower() == ThreadStatus.Stopped.ToString().Trim().ToLower()
                        )
                    {
                        DateTime? LastScheduledTime = null;

                        if (SystemFlagList != null)
                        {
                            if (SystemFlagList.Count > 0)
                            {
                                objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysScheduleLastSyncCompletedDatetime".ToLower()).FirstOrDefault();
                                if (objSystemFlag != null)
                                {
                                    // The raw cached value is parsed in the current culture. An
                                    // unparsable value throws; the outer catch logs it and the
                                    // cycle stays open.
                                    LastScheduledTime = Convert.ToDateTime(objSystemFlag.Value.Trim());
                                }
                            }
                        }

                        if (LastScheduledTime != null)
                        {
                            DateTime currentTime = DateTime.Now;
                            DateTime? NewScheduleTime = LastScheduledTime;

                            // Daily: if less than a day has passed since the due time, the next
                            // due time is exactly one day later. For a due time of 02:00 and a
                            // current time of 09:00 the same day, the next is 02:00 the following
                            // day.
                            if (SysScheduleRoutineDuration.ToLower() == ScheduleDuration.daily.ToString().ToLower())//Daily
                            {
                                if (currentTime >= Convert.ToDateTime(LastScheduledTime).AddDays(1))
                                {
                                    // More than a day late, with the current time of day past the
                                    // stored one: the result is now plus one day, keeping the
                                    // current clock time. For 02:00 due and now 09:00 three days
                                    // later, the next is 09:00 tomorrow.
                                    if (currentTime.TimeOfDay > Convert.ToDateTime(LastScheduledTime).TimeOfDay)
                                    {
                                        NewScheduleTime = currentTime.AddDays(1);
                                    }
                                    else
                                    {
                                        // More than a day late, with the current time of day
                                        // before the stored one: the result is today at the stored
                                        // hour and minute, with seconds at zero. For 02:00 due and
                                        // now 01:00 three days later, the next is 02:00 today.
                                        NewScheduleTime = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, Convert.ToDateTime(LastScheduledTime).Hour, Convert.ToDateTime(LastScheduledTime).Minute, 0);
                                    }
                                }
                                else
                                {
                                    NewScheduleTime = Convert.ToDateTime(LastScheduledTime).AddDays(1);
                                }
                            }
                            else
                            {
                                if (SysScheduleRoutineDuration.ToLower() == ScheduleDuration.weekly.ToString().ToLower())//Weekly
                                {
                                    // Weekly: when at least a week late, seven days are added
                                    // until the result is not before now. A due time on day 0 at
                                    // 10:00 with now on day 20 steps to days 7, 14 and 21, giving
                                    // day 21 at 10:00. Otherwise the next is simply one week after
                                    // the due time.
                                    if (currentTime >= Convert.ToDateTime(LastScheduledTime).AddDays(7))
                                    {
                                        do
                                        {
                                            NewScheduleTime = Convert.ToDateTime(NewScheduleTime).AddDays(7);
                                        } while (currentTime > NewScheduleTime);
                                    }
                                    else
                                    {
                                        NewScheduleTime = Convert.ToDateTime(LastScheduledTime).AddDays(7);
                                    }
                                }
                                else if (SysScheduleRoutineDuration.ToLower() == ScheduleDuration.monthly.ToString().ToLower())//Monthly
                                {
                                    // Monthly works the same way with AddMonths, which clamps to
                                    // the last day of the month. A due time on the 31st that moves
                                    // into a 30-day month lands on the 30th, and later steps keep
                                    // the 30th.
                                    if (currentTime >= Convert.ToDateTime(LastScheduledTime).AddMonths(1))
                                    {
                                        do
                                        {
                                            NewScheduleTime = Convert.ToDateTime(NewScheduleTime).AddMonths(1);
                                        } while (currentTime > NewScheduleTime);
                                    }
                                    else
                                    {
                                        NewScheduleTime = Convert.ToDateTime(LastScheduledTime).AddMonths(1);
                                    }
                                }
                            }

                            // Still the SysScheduleLastSyncCompletedDatetime entry found above, so
                            // the new due time replaces the old one.
                            if (objSystemFlag != null)
                            {
                                int i = 0;
                                MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                do
                                {
                                    try
                                    {
                                        objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                        objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                        // Formatted in the current culture and later parsed back
                                        // by Convert.ToDateTime in SyncCategoryThread, so both
                                        // sides depend on the service running under the same
                                        // culture. The cached entry is not updated, so the new
                                        // time is seen only after the next refresh.
                                        objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, NewScheduleTime.ToString(), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                        objMercadoLibreService.Dispose();
                                        i = 0;
                                    }
                                    catch (Exception ex)
                                    {
                                        i++;
                                        objMercadoLibreService.Abort();
                                        objMercadoLibreService.Dispose();
                                        objMercadoLibreService = null;

                                        if (i >= MaxRequestCount)
                                        {
                                            Library.WriteErrorLog("ChangeLastScheduleDateTime > UpdateSystemFlag Count = " + i, ex);
                                        }
                                    }
                                } while (i != 0 && i < MaxRequestCount);
                            }

                            // Reached only after the list was found to be non-null above.
                            objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.ToString().Trim().ToLower() == "SysScheduleRoutineCurrentStatus".ToLower()).FirstOrDefault();
                            if (objSystemFlag != null)
                            {
                                int i = 0;
                                MercadoLibreSevice.MercadoLibre objMercadoLibreService = null;
                                do
                                {
                                    try
                                    {
                                        objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                                        objMercadoLibreService.Timeout = 1000 * 60 * 60;
                                        objMercadoLibreService.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, ThreadStatus.Stopped.ToString(), objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                        objMercadoLibreService.Dispose();
                                        i = 0;
                                    }
                                    catch (Exception ex)
                                    {
                                        i++;
                                        objMercadoLibreService.Abort();
                                        objMercadoLibreService.Dispose();
                                        objMercadoLibreService = null;

                                        if (i >= MaxRequestCount)
                                        {
                                            Library.WriteErrorLog("ChangeLastScheduleDateTime > UpdateSystemFlag Count = " + i, ex);
                                        }
                                    }
                                } while (i != 0 && i < MaxRequestCount);
                            }

                            // All four markers are lowered together, which lets SyncCategoryThread
                            // open the next cycle once the new due time arrives.
                            IsScheduleRunning = false;
                            IsCategoryScheduleRunning = false;
                            IsItemScheduleRunning = false;
                            IsSellerScheduleRunning = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("ChangeLastScheduleDateTime", ex);
            }
        }

        /// <summary>
        /// Fetches the flag list as JSON from the web service and deserializes it. Every call first
        /// sleeps ten seconds and then makes up to MaxRequestCount attempts, each with a fresh
        /// client. It returns null when every attempt fails.
        /// </summary>
        private List<SystemFlag> GetSystemFlagList()
        {
            // The ten-second pause applies on every refresh and in the constructor, so each
            // refresh takes at least this long.
            System.Threading.Thread.Sleep(10000);

            List<SystemFlag> objSystemFlagList = null;
            try
            {
                // Recreates the long-lived client used for the new-item and new-seller checks if
                // it is missing; the fetch below does not use it.
                if (objMercadoLibreService == null)
                {
                    objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                    objMercadoLibreService.Timeout = 1000 * 60 * 60;
                }

                int i = 0;
                MercadoLibreSevice.MercadoLibre objService = null;
                do
                {
                    try
                    {
                        // No timeout is set on this client, so the proxy's default timeout applies
                        // to the fetch.
                        objService = new MercadoLibreSevice.MercadoLibre();
                        String strJSON = objService.GetSystemFlags();
                        objService.Dispose();

                        // An empty response counts as a failed attempt but is not logged, so three
                        // empty responses return null silently.
                        if (!string.IsNullOrEmpty(strJSON))
                        {
                            System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                            // The JSON must be an array of SystemFlag objects; any parse error
                            // lands in the catch and counts as a failed attempt.
                            objSystemFlagList = serializer.Deserialize<List<SystemFlag>>(strJSON);

                            i = 0;
                        }
                        else
                        {
                            i++;
                        }
                    }
                    catch (Exception ex)
                    {
                        i++;
                        objService.Abort();
                        objService.Dispose();
                        objService = null;
                        if (objMercadoLibreService == null)
                        {
                            objMercadoLibreService = new MercadoLibreSevice.MercadoLibre();
                        }

                        // Logged only on the last failed attempt.
                        if (i >= MaxRequestCount)
                        {
                            Library.WriteErrorLog("GetSystemFlagList Count = " + i, ex);
                        }
                    }
                } while (i != 0 && i < MaxRequestCount);
            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("GetSystemFlagList", ex);

                objSystemFlagList = null;
            }

            return objSystemFlagList;
        }

        /// <summary>
        /// Only calls the base; the constructor has already started polling.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            try
            {
                base.OnStart(args);
            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("OnStart", ex);
            }
        }

        /// <summary>
        /// Runs the three stop methods in order, with 100 ms pauses between them. For an idle
        /// routine, each writes Stopped, clears the manual request and stamps a completion time, so
        /// stopping the service also drops any pending manual request. For a running routine, it
        /// kills the process.
        /// </summary>
        protected override void OnStop()
        {
            try
            {
                StopCategoryThread();
                System.Threading.Thread.Sleep(100);
                StopItemThread();
                System.Threading.Thread.Sleep(100);
                StopSellerThread();
                System.Threading.Thread.Sleep(100);

                base.OnStop();
            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("OnStop", ex);
            }
        }

        /// <summary>
        /// Only calls the base; the timer and any running sync process are left as they are.
        /// </summary>
        protected override void OnPause()
        {
            try
            {
                base.OnPause();
            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("OnPause", ex);
            }
        }

        protected override void OnContinue()
        {
            try
            {
                base.OnContinue();
            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("OnContinue", ex);
            }
        }

        /// <summary>
        /// Same stop sequence as OnStop, followed by an event log entry.
        /// </summary>
        protected override void OnShutdown()
        {
            try
            {
                StopCategoryThread();
                System.Threading.Thread.Sleep(100);
                StopItemThread();
                System.Threading.Thread.Sleep(100);
                StopSellerThread();
                System.Threading.Thread.Sleep(100);
                EventLog.WriteEntry("My service shutdown : " + System.DateTime.Now);

                base.OnShutdown();
            }
            catch (Exception ex)
            {
                Library.WriteErrorLog("OnShutdown", ex);
            }
        }

        /// <summary>
        /// Passes custom commands to the base unchanged.
        /// </summary>
        protected override void OnCustomCommand(int command)
        {
            base.OnCustomCommand(command);
        }

        /// <summary>
        /// Power events arrive here because CanHandlePowerEvent is set in the constructor; they are
        /// passed to the base and its result is returned.
        /// </summary>
        protected override bool OnPowerEvent(System.ServiceProcess.PowerBroadcastStatus powerStatus)
        {
            return base.OnPowerEvent(powerStatus);
        }

        /// <summary>
        /// Session changes arrive because CanHandleSessionChangeEvent is set, and they are passed
        /// to the base.
        /// </summary>
        protected override void OnSessionChange(
                  System.ServiceProcess.SessionChangeDescription changeDescription)
        {
            base.OnSessionChange(changeDescription);
        }

    }
}
