/*
 * Runs one of three long-lived sync workers, chosen by the first command-line argument: category,
 * item or seller. Each mode loads system flags through a service client and starts a main timer
 * that fires after 1 ms, then every 10 s. It fills a work queue from the service and gives each
 * configured worker (ThreadJSON) its own timer. A worker timer stops itself, starts one background
 * thread per dequeued job, and is restarted when that thread ends. Worker status is saved back to
 * a JSON system flag after each change, and the process exits on Stopping or once the queue is
 * empty.
 */
namespace ConsoleApplication1
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Linq;
    using System.Collections.Generic;
    using MercadoLibre.Classes;
    using MercadoLibre;
    using MercadoLibre.MercadoLibreSevice;
    using System.Web.Script.Serialization;
    using System.Timers;
    using System.Diagnostics;
    using ThreadStatus = MercadoLibre.MercadoLibreService.ThreadStatus;

    /// <summary>
    /// All state is static and shared by the main timer callback, the per-worker timer callbacks
    /// and the job threads. Each mode has its own set of queue, worker-list and flag fields, beside
    /// the shared SystemFlagList and category paging fields.
    /// </summary>
    class Program
    {
        #region [ Common ]

        #region [ Global Vaiables ]

        private static MercadoLibre objmercadolibreservice = null;
        /// <summary>
        /// One ThreadClass per worker created by GenerateThreads, found by ThreadName (trimmed,
        /// case-insensitive). Its ThreadTimer drives the worker; a non-null Thread means a job is
        /// running or has not yet been cleared by the worker's next tick.
        /// </summary>
        private static List<ThreadClass> objCategoryThreadClassList = new List<ThreadClass>();
        /// <summary>
        /// Every category received so far. After the first fetch, GetCategoryList only appends
        /// categories whose ID is not already here.
        /// </summary>
        private static List<Category> ObjCategoryList = null;
        /// <summary>
        /// Categories still to process; each job dequeues one. AddProductDetailsByCategoryCode also
        /// locks this object around its database write, so product batches are sent one at a time.
        /// </summary>
        private static Queue<Category> ObjCategoryQueue;
        /// <summary>
        /// Main category timer; its Elapsed handler re-reads flags and starts or stops the workers.
        /// </summary>
        private static System.Timers.Timer objMainCategoryTimer = null;

        /// <summary>
        /// Worker definitions parsed once from the SysNumberOfCategoryThreadJson flag. Their status
        /// fields are edited in place and the whole list is serialized back to that flag after each
        /// change.
        /// </summary>
        private static List<ThreadJSON> objThreadJSONList = null;
        /// <summary>
        /// Set before the first parse, so later main-timer ticks keep the in-memory list rather
        /// than reparsing the flag.
        /// </summary>
        private static bool ThreadsGenerated = false;
        /// <summary>
        /// Set just before GenerateThreads runs, so the category workers are created only once per
        /// process.
        /// </summary>
        private static bool IsCategoryThreadRunning = false;
        /// <summary>
        /// Set on the first Stopping tick, so the stop sequence runs only once.
        /// </summary>
        private static bool IsCategoryThreadStopRunning = false;


        /// <summary>
        /// Item-mode counterpart of objCategoryThreadClassList: one ThreadClass per item worker,
        /// with its timer and current job thread.
        /// </summary>
        private static List<ThreadClass> objItemThreadClassList = new List<ThreadClass>();
        private static List<Item> ObjItemList = null;
        /// <summary>
        /// Product codes waiting for an item job. GetItemList appends pages to it, CreateItemThread
        /// dequeues one per job, and SyncItemThread locks it around its database write.
        /// </summary>
        private static Queue<ProductCodeClass> ObjItemQueue;
        private static System.Timers.Timer objMainItemTimer = null;

        /// <summary>
        /// Item worker definitions parsed from SysNumberOfItemThreadJson and saved back to it as
        /// status changes.
        /// </summary>
        private static List<ThreadJSON> objItemThreadJSONList = null;
        /// <summary>
        /// Item counterparts of the three category guard flags: parse once, create workers once,
        /// stop once.
        /// </summary>
        private static bool ItemThreadsGenerated = false;
        private static bool IsItemThreadRunning = false;
        private static bool IsItemThreadStopRunning = false; 
        
        /// <summary>
        /// Paging for product codes. ProductEndIndex comes from the SysGetItemLimitFromOurDatabese
        /// flag and works as the page size. Each non-empty page moves ProductStartIndex forward by
        /// that size, so size 100 gives starts 0, 100, 200.
        /// </summary>
        private static int? ProductStartIndex = null;
        private static int? ProductEndIndex = null;
        /// <summary>
        /// The most recent page of product codes received by GetItemList.
        /// </summary>
        private static List<ProductCodeClass> ProductCodeList = null;
        /// <summary>
        /// Set when a page came back with fewer codes than the page size, or with none; the main
        /// timer then stops asking for further pages.
        /// </summary>
        private static bool IsFetchItemDetailsCompleted = false;
        /// <summary>
        /// True while the main timer's GetItemList call is running, so a later tick does not start
        /// another fetch. GetItemList clears it when it finishes or fails.
        /// </summary>
        private static bool IsFetchItemData = false;

        /// <summary>
        /// Seller-mode counterpart of the worker class list.
        /// </summary>
        private static List<ThreadClass> objSellerThreadClassList = new List<ThreadClass>();
        private static List<Item> ObjSellerList = null;
        /// <summary>
        /// Seller codes waiting for a seller job. GetSellerList appends pages to it,
        /// CreateSellerThread dequeues from it, and it is also the lock object around seller
        /// database writes and thread creation.
        /// </summary>
        private static Queue<SellerCodeClass> ObjSellerQueue;
        private static System.Timers.Timer objMainSellerTimer = null;

        /// <summary>
        /// Seller worker definitions parsed from SysNumberOfSellerThreadJson and saved back to it.
        /// </summary>
        private static List<ThreadJSON> objSellerThreadJSONList = null;
        /// <summary>
        /// Seller counterparts of the guard flags: parse once, create workers once, stop once.
        /// </summary>
        private static bool SellerThreadsGenerated = false;
        private static bool IsSellerThreadRunning = false;
        private static bool IsSellerThreadStopRunning = false;

        /// <summary>
        /// Seller paging, with the same rules as the product paging: SellerEndIndex is the page
        /// size from SysGetSellerLimitFromOurDatabese, and SellerStartIndex advances by it.
        /// </summary>
        private static int? SellerStartIndex = null;
        private static int? SellerEndIndex = null;
        private static List<SellerCodeClass> SellerCodeList = null;
        /// <summary>
        /// Seller counterparts of the paging-completed flag and the fetch-in-progress flag.
        /// </summary>
        private static bool IsFetchSellerDetailsCompleted = false;
        private static bool IsFetchSellerData = false;

        /// <summary>
        /// Latest system flags, replaced by LoadSystemFlagList at start-up and on every main-timer
        /// tick; every flag lookup in this class reads this list.
        /// </summary>
        private static List<SystemFlag> SystemFlagList;
        private static StackTrace objStackTrace = new StackTrace();

        /// <summary>
        /// Category paging settings written by SyncCategoryThread before each category. Limit comes
        /// from SysCategoryProductLimit, offset starts at 0 (or null without a limit), and Index
        /// starts at 1 for categories with XTimes.
        /// </summary>
        private static int? Limit = null;
        private static int? offset = null;
        private static bool IsFirstTime = false;
        private static int? Index = null;
        #endregion

        #region [ Main Method ]
        /// <summary>
        /// Only the first argument is used, trimmed and lower-cased, so " Item " selects the item
        /// mode. With no arguments nothing starts and the process ends at once.
        /// </summary>
        private static void Main(string[] args)
        {
            try
            {
                if (args != null)
                {
                    if (args.Length > 0)
                    {
                        StartMainTimers(args[0].Trim().ToLower());
                    }
                }
            }
            catch (Exception ex)
            {
                AddException("Main",ex,"");
            }
        }

        /// <summary>
        /// Sets the log path from the SysLogFilePath flag. For the chosen mode it deletes the
        /// previous extraction error log, names a new per-run log file from the current time, reads
        /// the page size for item or seller mode, and starts that mode's main timer.
        /// Console.ReadLine then blocks the main thread: timer callbacks run on thread-pool
        /// threads, which do not keep the process alive on their own. An unknown mode starts no
        /// timer but still blocks.
        /// </summary>
        private static void StartMainTimers(string TypeOfThread)
        {
            try
            {
                // Flags must be loaded first; the log path and the item and seller page sizes
                // below are read from them.
                LoadSystemFlagList();
                SystemFlag _objSystemFlag = null;
                if (SystemFlagList != null)
                {
                    if (SystemFlagList.Count > 0)
                    {
                        _objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.Trim().ToLower() == "SysLogFilePath".ToLower()).FirstOrDefault();
                        if (_objSystemFlag != null)
                        {
                            // An empty or whitespace value keeps whatever ErrorLog.LogFilePath
                            // already held.
                            if (!String.IsNullOrEmpty(_objSystemFlag.Value.ToString().Trim()))
                            {
                                ErrorLog.LogFilePath = _objSystemFlag.Value.ToString().Trim();
                            }
                        }
                    }
                }

                if (TypeOfThread.Trim().ToLower() == "category")
                {
                    #region [ Remove old category file ]
                    // Only the file in the ErrorLog subfolder of the log path is removed, and only
                    // when both the folder and the file exist.
                    if (!String.IsNullOrEmpty(ErrorLog.LogFilePath))
                    {
                        string extractionLogPath = ErrorLog.LogFilePath + "\\ErrorLog";
                        if (Directory.Exists(extractionLogPath))
                        {
                            if (File.Exists(extractionLogPath + "\\CategoryDataExtractionErrorLog.txt"))
                            {
                                File.Delete(extractionLogPath + "\\CategoryDataExtractionErrorLog.txt");
                            }
                        }
                    }
                    #endregion

                    // The name joins day, month, year, hour, minute, second and millisecond
                    // without zero padding, so runs started in different milliseconds write to
                    // different files.
                    ErrorLog.CategoryErrorLogFileName = "Category-" + DateTime.Now.Day + "-" + DateTime.Now.Month + "-" + DateTime.Now.Year + "-" + DateTime.Now.Hour + "-" + DateTime.Now.Minute + "-" + DateTime.Now.Second + "-" + DateTime.Now.Millisecond + ".txt";

                    objMainCategoryTimer = new System.Timers.Timer();
                    // Interval 1 makes the first tick almost immediate; the handler then sets
                    // 10000 ms, so later ticks come every 10 s. AutoReset keeps the timer
                    // repeating.
                    objMainCategoryTimer.Interval = 1;
                    objMainCategoryTimer.AutoReset = true;
                    objMainCategoryTimer.Enabled = true;
                    objMainCategoryTimer.Elapsed += new ElapsedEventHandler((sender, e) => objMainCategoryTimer_Elapsed(sender, e));
                    objMainCategoryTimer.Start();
                }
                else if (TypeOfThread.Trim().ToLower() == "item")
                {
                    #region [ Remove old item file ]
                    if (!String.IsNullOrEmpty(ErrorLog.LogFilePath))
                    {
                        string extractionLogPath = ErrorLog.LogFilePath + "\\ErrorLog";
                        if (Directory.Exists(extractionLogPath))
                        {
                            if (File.Exists(extractionLogPath + "\\ItemDataExtractionErrorLog.txt"))
                            {
                                File.Delete(extractionLogPath + "\\ItemDataExtractionErrorLog.txt");
                            }
                        }
                    }
                    #endregion

                    ErrorLog.ItemErrorLogFileName = "Item-" + DateTime.Now.Day + "-" + DateTime.Now.Month + "-" + DateTime.Now.Year + "-" + DateTime.Now.Hour + "-" + DateTime.Now.Minute + "-" + DateTime.Now.Second + "-" + DateTime.Now.Millisecond + ".txt";

                    // Value wins over DefaultValue. If both are empty or the flag is missing,
                    // ProductEndIndex stays null and later Convert.ToInt32 calls turn it into 0. A
                    // non-numeric value throws into the catch below before the item timer is
                    // created.
                    _objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.Trim().ToLower() == "SysGetItemLimitFromOurDatabese".ToLower()).FirstOrDefault();
                    if (_objSystemFlag != null)
                    {
                        if (!String.IsNullOrEmpty(_objSystemFlag.Value.ToString().Trim()))
                        {
                            ProductEndIndex = Convert.ToInt32(_objSystemFlag.Value.ToString().Trim());
                            ProductStartIndex = 0;
                        }
                        else if (!String.IsNullOrEmpty(_objSystemFlag.DefaultValue.ToString().Trim()))
                        {
                            ProductEndIndex = Convert.ToInt32(_objSystemFlag.DefaultValue.ToString().Trim());
                            ProductStartIndex = 0;
                        }
                    }

                    objMainItemTimer = new System.Timers.Timer();
                    objMainItemTimer.Interval = 1;
                    objMainItemTimer.AutoReset = true;
                    objMainItemTimer.Enabled = true;
                    objMainItemTimer.Elapsed += new ElapsedEventHandler((sender, e) => objMainItemTimer_Elapsed(sender, e));
                    objMainItemTimer.Start();
                }
                else if (TypeOfThread.Trim().ToLower() == "seller")
                {
                    #region [ Remove old seller file ]
                    if (!String.IsNullOrEmpty(ErrorLog.LogFilePath))
                    {
                        string extractionLogPath = ErrorLog.LogFilePath + "\\ErrorLog";
                        if (Directory.Exists(extractionLogPath))
                        {
                            if (File.Exists(extractionLogPath + "\\SellerDataExtractionErrorLog.txt"))
                            {
                                File.Delete(extractionLogPath + "\\SellerDataExtractionErrorLog.txt");
                            }
                        }
                    }
                    #endregion

                    ErrorLog.SellerErrorLogFileName = "Seller-" + DateTime.Now.Day + "-" + DateTime.Now.Month + "-" + DateTime.Now.Year + "-" + DateTime.Now.Hour + "-" + DateTime.Now.Minute + "-" + DateTime.Now.Second + "-" + DateTime.Now.Millisecond + ".txt";

                    // Same rule for the seller page size: Value first, then DefaultValue; a
                    // non-numeric value ends start-up in the catch before the seller timer exists.
                    _objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.Trim().ToLower() == "SysGetSellerLimitFromOurDatabese".ToLower()).FirstOrDefault();
                    if (_objSystemFlag != null)
                    {
                        if (!String.IsNullOrEmpty(_objSystemFlag.Value.ToString().Trim()))
                        {
                            SellerEndIndex = Convert.ToInt32(_objSystemFlag.Value.ToString().Trim());
                            SellerStartIndex = 0;
                        }
                        else if (!String.IsNullOrEmpty(_objSystemFlag.DefaultValue.ToString().Trim()))
                        {
                            SellerEndIndex = Convert.ToInt32(_objSystemFlag.DefaultValue.ToString().Trim());
                            SellerStartIndex = 0;
                        }
                    }

                    // Same start-up pattern as the other modes: first tick after 1 ms, then every
                    // 10 s once the handler resets the interval.
                    objMainSellerTimer = new System.Timers.Timer();
                    objMainSellerTimer.Interval = 1;
                    objMainSellerTimer.AutoReset = true;
                    objMainSellerTimer.Enabled = true;
                    objMainSellerTimer.Elapsed += new ElapsedEventHandler((sender, e) => objMainSellerTimer_Elapsed(sender, e));
                    objMainSellerTimer.Start();                    
                }

                // Keeps the process running until a line is read from the console or a worker path
                // calls Environment.Exit.
                Console.ReadLine();
            }
            catch (Exception ex)
            {
                // Failures during start-up are logged with the requested mode as the log type.
                AddException("StartMainTimers",ex,TypeOfThread);
            }
        }

        #endregion

        #region [ Load SystemFlag List ]

        /// <summary>
        /// Fetches all system flags as JSON through a fresh service client and replaces
        /// SystemFlagList with the parsed list, trying up to MaxRequestCount times. A failed
        /// attempt aborts and disposes the client, so the next attempt builds a new one. If every
        /// attempt fails, the previous list is kept; on the first call that is an empty list.
        /// Failures here are not logged.
        /// </summary>
        private static void LoadSystemFlagList()
        {
            if (SystemFlagList == null)
            {
                SystemFlagList = new List<SystemFlag>();
            }
            // i counts failed attempts and a success resets it to 0, which ends the loop. Fail,
            // fail, succeed makes three attempts; five failures stop with i = 5.
            int? i = 0;
            lock (SystemFlagList)
            {
                MercadoLibre objMercadoLibre = null;
                do
                {
                    try
                    {
                        if (objMercadoLibre == null)
                        {
                            objMercadoLibre = new MercadoLibre();
                            objMercadoLibre.Timeout = 3600000;
                        }

                        Common ObjCommon = new Common();
                        // The JSON is parsed by Common.JsonToObject and cast back to
                        // List<SystemFlag>. A parse error counts as a failed attempt like a
                        // network error.
                        SystemFlagList = (List<SystemFlag>)ObjCommon.JsonToObject<List<SystemFlag>>(objMercadoLibre.GetSystemFlags());
                        objMercadoLibre.Dispose();
                        objMercadoLibre = null;
                        ObjCommon = null;
                        i = 0;
                    }
                    catch (Exception)
                    {
                        if (objMercadoLibre != null)
                        {
                            objMercadoLibre.Abort();
                            objMercadoLibre.Dispose();
                            objMercadoLibre = null;
                        }
                        i = i + 1;
                    }
                } while (i != 0 && i < MaxRequestCount);
                // The counter is cleared once the loop has finished, whatever the outcome.
                i = null;
            }
        }

        #endregion

        #region [ JSON ]

        /// <summary>
        /// Lock object that makes ConvertListToJson calls run one at a time.
        /// </summary>
        private readonly static object IsLockConvertToJson = new object();

        /// <summary>
        /// Serializes a List&lt;ThreadJSON&gt;, passed as object, into a JSON array. Calls run one
        /// at a time under IsLockConvertToJson, each holding the lock for at least 200 ms before
        /// serializing. Any failure, including an argument that is not a List&lt;ThreadJSON&gt;,
        /// returns "". Several callers check for "" before saving.
        /// </summary>
        public static string ConvertListToJson(object obj)
        {
            string Json = "";
            try
            {
                lock (IsLockConvertToJson)
                {
                    // Fixed 200 ms pause inside the lock, so back-to-back calls are at least 200
                    // ms apart.
                    Thread.Sleep(200);

                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    Json = serializer.Serialize(((List<ThreadJSON>)(obj)).ToArray());
                    serializer = null;

                    return Json;
                }
            }
            catch (Exception)
            {
            }
            // Reached only after an exception; the return inside the lock covers the normal path.
            return "";
        }


        public readonly static object IsLockConvertToJsonItem1 = new object();

        public readonly static object IsLockConvertToJsonItem2 = new object();

        public readonly static object IsLockConvertToJsonItem3 = new object();

        /// <summary>
        /// Lock object for SellerConvertListToJson, separate from the category lock so seller and
        /// category serialization do not wait on each other.
        /// </summary>
        private readonly static object SellerIsLockConvertToJson = new object();

        /// <summary>
        /// Same as ConvertListToJson, under its own lock. The identity Select copies the elements
        /// into a new sequence before ToArray, so the JSON is the same as serializing the list
        /// directly. The seller worker-creation, new-thread and job-start paths use it.
        /// </summary>
        public static string SellerConvertListToJson(object obj)
        {
            string Json = "";
            try
            {
                lock (SellerIsLockConvertToJson)
                {
                    Thread.Sleep(200);

                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    Json = serializer.Serialize(((List<ThreadJSON>)(obj)).Select(x => x).ToArray());
                    serializer = null;

                    return Json;
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        /// <summary>
        /// Lock object for SellerConvertListToJson1 only.
        /// </summary>
        private readonly static object SellerIsLockConvertToJson1 = new object();

        /// <summary>
        /// Same serialization with the 200 ms pause, under SellerIsLockConvertToJson1; returns ""
        /// on failure.
        /// </summary>
        public static string SellerConvertListToJson1(object obj)
        {
            string Json = "";
            try
            {
                lock (SellerIsLockConvertToJson1)
                {
                    Thread.Sleep(200);
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    Json = serializer.Serialize(((List<ThreadJSON>)(obj)).Select(x => x).ToArray());
                    return Json;
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        /// <summary>
        /// Lock object shared by SellerConvertListToJson2 and SellerConvertListToJson3.
        /// </summary>
        private readonly static object SellerIsLockConvertToJson2 = new object();

        /// <summary>
        /// Used when a seller job's thread has finished; same behaviour as the other seller
        /// serializers, under SellerIsLockConvertToJson2.
        /// </summary>
        public static string SellerConvertListToJson2(object obj)
        {
            string Json = "";
            try
            {
                lock (SellerIsLockConvertToJson2)
                {
                    Thread.Sleep(200);

                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    Json = serializer.Serialize(((List<ThreadJSON>)(obj)).Select(x => x).ToArray());
                    serializer = null;

                    return Json;
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        /// <summary>
        /// Locks SellerIsLockConvertToJson2, the same object as SellerConvertListToJson2, so calls
        /// to the two never overlap. SyncSellerThread uses it for its final status save.
        /// </summary>
        public static string SellerConvertListToJson3(object obj)
        {
            string Json = "";
            try
            {
                lock (SellerIsLockConvertToJson2)
                {
                    Thread.Sleep(200);

                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    Json = serializer.Serialize(((List<ThreadJSON>)(obj)).Select(x => x).ToArray());
                    serializer = null;

                    return Json;
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        /// <summary>
        /// Function used to convert Json string into generic objects
        /// </summary>
        /// <param name="JSONString"></param>
        /// <returns></returns>

        public static object JsonToObject<T>(string JSONString)
        {
            // Deserializes with a new JavaScriptSerializer and returns the result boxed as object;
            // callers cast it back to T. Nothing is caught here, so malformed JSON surfaces in the
            // caller's catch block.
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            object result = serializer.Deserialize<T>(JSONString);
            serializer = null;
            return result;
        }
        #endregion

        #region [ Common Method ]

        /// <summary>
        /// Attempt limit shared by every retry loop in this class and passed to the API helpers.
        /// With 5, a loop makes at most five calls and logs only after the fifth failure.
        /// </summary>
        private static int MaxRequestCount = 5;

        /// <summary>
        /// Finds a flag by name after trimming and lower-casing both sides, so
        /// "SysIsFirstTime".ToLower() still matches a flag stored as "SysIsFirstTime". Returns the
        /// first match. Returns null when nothing matches or when SystemFlagList is null; that
        /// exception is swallowed.
        /// </summary>
        public static SystemFlag GetSystemFlagByName(string SystemFlagName)
        {
            try
            {
                return SystemFlagList.Where(x => x.SystemFlagName.Trim().ToLower() == SystemFlagName.Trim().ToLower()).FirstOrDefault();
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Saves the whole objThreadJSONList as the new Value of the given flag, copying every
        /// other field from the flag; the flag's own Value is not used. Does nothing for a null
        /// flag. Retries up to MaxRequestCount times and drops the update without logging if every
        /// attempt fails.
        /// </summary>
        public static void UpdateSystemFlagCategory(SystemFlag _objSystemFlag)
        {
            if (_objSystemFlag != null)
            {
                int i = 0;
                MercadoLibre objMercadoLibre = null;
                do
                {
                    try
                    {
                        if (objMercadoLibre == null)
                        {
                            objMercadoLibre = new MercadoLibre();
                            objMercadoLibre.Timeout = 3600000;
                        }

                        // Local alias; the flag object itself is not changed by this method.
                        SystemFlag ObjSystemFlag = _objSystemFlag;

                        System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                        // Serialized directly, without the ConvertListToJson lock or its 200 ms
                        // pause.
                        String Json = serializer.Serialize(objThreadJSONList);
                        serializer = null;

                        // The nine arguments are the flag's fields in order, with Value replaced
                        // by the serialized worker list.
                        objMercadoLibre.UpdateSystemFlag(ObjSystemFlag.ID, ObjSystemFlag.SystemFlagName, ObjSystemFlag.Title, ObjSystemFlag.FlagGroupID, Json, ObjSystemFlag.DefaultValue, ObjSystemFlag.DisplayOrder, ObjSystemFlag.IsActive, ObjSystemFlag.IsDelete);

                        objMercadoLibre.Dispose();
                        objMercadoLibre = null;

                        i = 0;
                        ObjSystemFlag = null;
                        serializer = null;
                        Json = null;
                    }
                    catch (Exception)
                    {
                        if (objMercadoLibre != null)
                        {
                            objMercadoLibre.Abort();
                            objMercadoLibre.Dispose();
                            objMercadoLibre = null;
                        }
                        i = i + 1;
                    }
                } while (i != 0 && i < MaxRequestCount);
            }
        }


        /// <summary>
        /// Item counterpart of UpdateSystemFlagCategory: saves the serialized objItemThreadJSONList
        /// as the flag's Value, with the same retry rules and no logging of failures.
        /// </summary>
        public static void UpdateSystemFlagItem(SystemFlag _objSystemFlag)
        {
            if (_objSystemFlag != null)
            {
                int i = 0;
                MercadoLibre objMercadoLibre = null;
                do
                {
                    try
                    {
                        if (objMercadoLibre == null)
                        {
                            objMercadoLibre = new MercadoLibre();
                            objMercadoLibre.Timeout = 3600000;
                        }

                        SystemFlag ObjSystemFlag = _objSystemFlag;

                        System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                        // Serializes the item worker list as it stands at this moment, without any
                        // lock.
                        String Json = serializer.Serialize(objItemThreadJSONList);
                        serializer = null;

                        objMercadoLibre.UpdateSystemFlag(ObjSystemFlag.ID, ObjSystemFlag.SystemFlagName, ObjSystemFlag.Title, ObjSystemFlag.FlagGroupID, Json, ObjSystemFlag.DefaultValue, ObjSystemFlag.DisplayOrder, ObjSystemFlag.IsActive, ObjSystemFlag.IsDelete);

                        objMercadoLibre.Dispose();
                        objMercadoLibre = null;

                        i = 0;
                        ObjSystemFlag = null;
                        serializer = null;
                        Json = null;
                    }
                    catch (Exception)
                    {
                        if (objMercadoLibre != null)
                        {
                            objMercadoLibre.Abort();
                            objMercadoLibre.Dispose();
                            objMercadoLibre = null;
                        }
                        i = i + 1;
                    }
                } while (i != 0 && i < MaxRequestCount);
            }
        }

        /// <summary>
        /// Seller counterpart: saves the serialized objSellerThreadJSONList as the flag's Value,
        /// retrying up to MaxRequestCount times.
        /// </summary>
        public static void UpdateSystemFlagSeller(SystemFlag _objSystemFlag)
        {
            if (_objSystemFlag != null)
            {
                int i = 0;
                MercadoLibre objMercadoLibre = null;
                do
                {
                    try
                    {
                        if (objMercadoLibre == null)
                        {
                            objMercadoLibre = new MercadoLibre();
                            objMercadoLibre.Timeout = 3600000;
                        }

                        SystemFlag ObjSystemFlag = _objSystemFlag;

                        System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                        // Serializes the seller worker list directly, without the seller
                        // serialization locks.
                        String Json = serializer.Serialize(objSellerThreadJSONList);
                        serializer = null;

                        objMercadoLibre.UpdateSystemFlag(ObjSystemFlag.ID, ObjSystemFlag.SystemFlagName, ObjSystemFlag.Title, ObjSystemFlag.FlagGroupID, Json, ObjSystemFlag.DefaultValue, ObjSystemFlag.DisplayOrder, ObjSystemFlag.IsActive, ObjSystemFlag.IsDelete);

                        objMercadoLibre.Dispose();
                        objMercadoLibre = null;

                        i = 0;
                        ObjSystemFlag = null;
                        serializer = null;
                        Json = null;
                    }
                    catch (Exception)
                    {
                        if (objMercadoLibre != null)
                        {
                            objMercadoLibre.Abort();
                            objMercadoLibre.Dispose();
                            objMercadoLibre = null;
                        }
                        i = i + 1;
                    }
                } while (i != 0 && i < MaxRequestCount);
            }
        }

        /// <summary>
        /// Lock object that lets only one UpdateSystemFlagValue save run at a time.
        /// </summary>
        private static object IsLockUpdateSystemFlag = new object();

        /// <summary>
        /// Saves objSystemFlag exactly as given, Value included, with up to MaxRequestCount
        /// attempts. Concurrent callers wait on IsLockUpdateSystemFlag. A final failure is logged
        /// with the log type "Item", and any other exception is logged the same way.
        /// </summary>
        public static void UpdateSystemFlagValue(SystemFlag objSystemFlag)
        {
            int i;
            MercadoLibre objMercadoLibre;
            try
            {
                // The whole retry loop runs inside the lock, so a slow save holds up every other
                // caller.
                lock (IsLockUpdateSystemFlag)
                {

                    i = 0;
                    objMercadoLibre = null;
                    do
                    {
                        try
                        {
                            if (objMercadoLibre == null)
                            {
                                objMercadoLibre = new MercadoLibre();
                                objMercadoLibre.Timeout = 3600000;
                            }

                            // Unlike the UpdateSystemFlagCategory family, the caller must already
                            // have put the new JSON into objSystemFlag.Value.
                            objMercadoLibre.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, objSystemFlag.Value, objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);

                            objMercadoLibre.Dispose();
                            objMercadoLibre = null;

                            i = 0;
                        }
                        catch (Exception ex)
                        {
                            i = i + 1;
                            if (objMercadoLibre != null)
                            {
                                objMercadoLibre.Abort();
                                objMercadoLibre.Dispose();
                                objMercadoLibre = null;
                            }
                            // Logged only once, on the attempt that reaches the limit.
                            if (i >= MaxRequestCount)
                            {
                                AddException("UpdateSystemFlagValue > UpdateSystemFlag > count = " + i, ex, "Item");
                            }
                        }
                    } while (i != 0 && i < MaxRequestCount);
                }
            }
            catch (Exception ex)
            {
                AddException("UpdateSystemFlagValue systemflag", ex, "Item");
            }
        }
        #endregion

        #region [ Add Category Data]

        /// <summary>
        /// Fetches one page of search results for a category and stores the items that pass the
        /// sold-quantity check. It logs the skipped ones and calls itself for the next page until
        /// the paging rules say it is done. Xtimes caps the pages: the method works only while
        /// Index &lt;= Xtimes, and Index grows by one per page. With Xtimes null, exactly one page
        /// is fetched. Each page adds one level of recursion, and an exception is logged and ends
        /// the chain.
        /// </summary>
        public static void AddProductDetailsByCategoryCode(string CategoryCode, int? Limit, int? offset, short? Xtimes, int? Index, string ThreadName)
        {
            bool IsAddProduct = false;

            try
            {
                IsAddProduct = false;
                // No page cap without Xtimes, but the Xtimes-null branch below still ends the
                // chain after the first page.
                if (Xtimes == null)
                {
                    IsAddProduct = true;
                }
                else
                {
                    // With Xtimes 3, the call with Index 4 fails this test and returns without
                    // fetching. Convert.ToInt32 turns a null Index into 0, which passes for any
                    // non-negative Xtimes.
                    if (Convert.ToInt32(Index) <= Convert.ToInt32(Xtimes))
                    {

                        IsAddProduct = true;
                    }
                    else
                    {
                        IsAddProduct = false;
                    }
                }

                // Every fetch, write and recursive call happens only when the page cap allows it.
                if (IsAddProduct)
                {
                    CategoryApi ObjCategoryApi = new CategoryApi();

                    // MaxRequestCount is handed to the API helper. A null result skips all the
                    // work below and ends the chain.
                    JSON_ITEM ObjJSON_ITEM = ObjCategoryApi.GetProductDetailsByCategoryCode(CategoryCode, Limit, offset, MaxRequestCount);
                    ObjCategoryApi = null;

                    // Progress line in the thread's log. paging.total is read only when a response
                    // exists.
                    ErrorLog.WriteToTextFile("ThreadName : " + ThreadName + " Category Code : " + CategoryCode + " Limit : " + Limit + " Offset : " + offset + " Xtimes : " + Index + " of " + (Xtimes != null ? Xtimes.ToString() : "") + " Total : " + (ObjJSON_ITEM != null ? ObjJSON_ITEM.paging.total : null), "Category", ThreadName);
                    ErrorLog.WriteToTextFile("-------------------------------------------------------------------------------", "Category", ThreadName);

                    int total = 0;
                    bool isCompleted = false;

                    // A null response, null results or an empty results list ends the chain
                    // without any database write.
                    if (ObjJSON_ITEM != null)
                    {
                        if (ObjJSON_ITEM.results != null)
                        {
                            if (ObjJSON_ITEM.results.Count > 0)
                            {
                                if (ObjJSON_ITEM.paging.total != null)
                                {
                                    // paging.total is converted into total here; the page check
                                    // below compares with paging.total directly.
                                    total = Convert.ToInt32(ObjJSON_ITEM.paging.total);
                                }

                                if (Limit != null && offset != null)
                                {
                                    // The next page is requested only when this page was full (at
                                    // least Limit results) and offset plus this page's count does
                                    // not pass paging.total. Limit 50, total 120: offset 0 gets 50
                                    // (50 <= 120, go on), offset 50 gets 50 (100 <= 120, go on),
                                    // offset 100 gets 20 (fewer than 50, done).
                                    if (ObjJSON_ITEM.results.Count >= Convert.ToInt32(Limit) && (Convert.ToInt32(offset) + ObjJSON_ITEM.results.Count) <= ObjJSON_ITEM.paging.total)
                                    {
                                        // Both branches advance by paging.limit. From 0 the offset
                                        // becomes paging.limit; otherwise (offset - 1) +
                                        // paging.limit + 1, which equals offset + paging.limit,
                                        // e.g. 50 + 50 = 100.
                                        if (offset == 0)
                                        {
                                            offset = ObjJSON_ITEM.paging.limit;
                                        }
                                        else
                                        {
                                            offset = (offset - 1) + ObjJSON_ITEM.paging.limit + 1;
                                        }
                                        isCompleted = false;
                                    }
                                    else
                                    {
                                        isCompleted = true;
                                    }
                                }
                                else
                                {
                                    // Without both Limit and offset, only this one page is
                                    // processed.
                                    isCompleted = true;
                                }

                                // With Xtimes, Index counts the page just fetched. Without Xtimes,
                                // the chain always ends after this page, whatever the paging check
                                // decided.
                                if (Xtimes != null)
                                {
                                    Index = Index + 1;
                                }
                                else
                                {
                                    if (Xtimes == null)
                                    {
                                        isCompleted = true;
                                    }
                                }

                                // Collects skipped products, both from the sold-quantity check
                                // here and from the store's reply below, for the category skip
                                // log.
                                List<ErrorLogResult> ObjErrorLogResultList = new List<ErrorLogResult>();

                                List<PGI> ObjPGIList = new List<PGI>();
                                // Each result becomes a PGI through GetProductByJSON_ITEM_Result.
                                // Results that convert to null are neither stored nor logged as
                                // skipped.
                                foreach (JSON_ITEM_Result ObjJSON_ITEM_Result in ObjJSON_ITEM.results)
                                {
                                    PGI ObjProduct = GetProductByJSON_ITEM_Result(ObjJSON_ITEM_Result, "Category", CategoryCode);
                                    if (ObjProduct != null)
                                    {
                                        // A PGI whose sold_quantity text, copied by
                                        // GetProductByJSON_ITEM_Result, is empty or "0" is skipped
                                        // with the reason "Sold Quantity is 0"; all others go into
                                        // the batch.
                                        if (!String.IsNullOrEmpty(ObjProduct.SQ))
                                        {
                                            if (ObjProduct.SQ.Trim() != "0")
                                            {
                                                ObjPGIList.Add(ObjProduct);
                                            }
                                            else
                                            {
                                                ErrorLogResult ObjErrorLogResult = new ErrorLogResult();
                                                ObjErrorLogResult.ProductCode = ObjJSON_ITEM_Result.id;
                                                ObjErrorLogResult.CategoryCode = CategoryCode;
                                                ObjErrorLogResult.Reason = "Sold Quantity is 0";
                                                ObjErrorLogResultList.Add(ObjErrorLogResult);
                                                ObjErrorLogResult = null;
                                            }
                                        }
                                        else
                                        {
                                            ErrorLogResult ObjErrorLogResult = new ErrorLogResult();
                                            ObjErrorLogResult.ProductCode = ObjJSON_ITEM_Result.id;
                                            ObjErrorLogResult.CategoryCode = CategoryCode;
                                            ObjErrorLogResult.Reason = "Sold Quantity is 0";
                                            ObjErrorLogResultList.Add(ObjErrorLogResult);
                                            ObjErrorLogResult = null;
                                        }
                                        ObjProduct = null;
                                    }
                                }

                                if (ObjPGIList != null)
                                {
                                    if (ObjPGIList.Count > 0)
                                    {
                                        // Locking ObjCategoryQueue makes the category workers send
                                        // their batches one at a time; the serialization, the
                                        // retry loop and the logging all run inside the lock.
                                        lock (ObjCategoryQueue)
                                        {
                                            string Json = "";

                                            JavaScriptSerializer serializer = new JavaScriptSerializer();
                                            // The whole page's accepted products are sent as one
                                            // JSON array in a single AddProductDetails call.
                                            String ProductJson = serializer.Serialize(ObjPGIList);
                                            serializer = null;

                                            int i = 0;
                                            MercadoLibre objMercadoLibre = null;
                                            do
                                            {
                                                try
                                                {
                                                    objMercadoLibre = new MercadoLibre();
                                                    objMercadoLibre.Timeout = 3600000;
                                                    // AddProductDetails answers with JSON of
                                                    // ErrorLogResult entries, which are added to the
                                                    // skip list below. If every attempt fails, Json
                                                    // stays empty and nothing is added.
                                                    Json = objMercadoLibre.AddProductDetails(ProductJson);
                                                    objMercadoLibre.Dispose();
                                                    objMercadoLibre = null;
                                                    ProductJson = null;
                                                    i = 0;
                                                }
                                                catch (Exception ex)
                                                {
                                                    i = i + 1;
                                                    if (objMercadoLibre != null)
                                                    {
                                                        objMercadoLibre.Abort();
                                                        objMercadoLibre.Dispose();
                                                        objMercadoLibre = null;
                                                    }
                                                    // After the last failed attempt the error also goes
                                                    // to the extraction error log that StartMainTimers
                                                    // clears at start-up.
                                                    if (i >= MaxRequestCount)
                                                    {
                                                        AddException("AddProductDetailsByCategoryCode > AddProductDetails Count = " + i, ex, "Category");

                                                        ErrorLog.WriteDataExtractionErrorLog("AddProductDetailsByCategoryCode > AddProductDetails", ex.Message.ToString(), "Category");
                                                    }
                                                }
                                            } while (i != 0 && i < MaxRequestCount);

                                            // An empty or failed reply leaves the skip list with
                                            // only the sold-quantity skips.
                                            if (!String.IsNullOrEmpty(Json))
                                            {
                                                JavaScriptSerializer serializer1 = new JavaScriptSerializer();
                                                List<ErrorLogResult> ObjErrorLogList = serializer1.Deserialize<List<ErrorLogResult>>(Json);
                                                if (ObjErrorLogList != null && ObjErrorLogList.Count > 0)
                                                {
                                                    ObjErrorLogResultList.AddRange(ObjErrorLogList);
                                                }
                                                ObjErrorLogList = null;
                                                serializer1 = null;
                                            }
                                            Json = null;

                                            // The count expression reduces to ObjPGIList.Count,
                                            // the number of items sent, whatever the store
                                            // returned.
                                            ErrorLog.WriteToTextFile("Thread Name : " + ThreadName + " Category Code : " + CategoryCode + " Number of items added or updated : " + (ObjPGIList.Count + ObjErrorLogResultList.Count - ObjErrorLogResultList.Count), "Category", ThreadName);
                                            ErrorLog.WriteToTextFile("-------------------------------------------------------------------------------", "Category", ThreadName);

                                            // Skipped count is the sold-quantity skips plus the
                                            // store's entries, shown out of that sum plus the
                                            // items sent.
                                            ErrorLog.WriteToTextFile("Thread Name : " + ThreadName + " Category Code : " + CategoryCode + " Skip Record's :" + ObjErrorLogResultList.Count + " of " + (ObjPGIList.Count + ObjErrorLogResultList.Count), "Category", ThreadName);
                                            ErrorLog.WriteToTextFile("-------------------------------------------------------------------------------", "Category", ThreadName);

                                            if (ObjErrorLogResultList != null)
                                            {
                                                if (ObjErrorLogResultList.Count > 0)
                                                {
                                                    // Per-product skip details are written only when at
                                                    // least one product was skipped.
                                                    ErrorLog.WriteToTextFileCategoryLog(ObjErrorLogResultList, "Category", ThreadName);
                                                }
                                            }

                                            ObjPGIList = null;
                                            ObjErrorLogResultList = null;

                                        }
                                    }
                                }
                                // Next page: the call repeats with the advanced offset and Index.
                                // It is reached only when this page had results, and it runs
                                // inside this call's try.
                                if (!isCompleted)
                                {
                                    AddProductDetailsByCategoryCode(CategoryCode, Limit, offset, Xtimes, Index, ThreadName);
                                }
                            }
                            else
                            {
                                // An empty results list ends the chain even when more pages might
                                // exist by total.
                                isCompleted = true;
                            }
                        }
                        else
                        {
                            isCompleted = true;
                        }
                    }

                    ObjJSON_ITEM = null;
                }
            }
            catch (Exception ex)
            {
                AddException("AddProductDetailsByCategoryCode",ex,"Category");
            }
        }

        /// <summary>
        /// Copies one search result onto a new PGI. Text values are used as they are, with empty
        /// strings for missing ones. Price and sold quantity become strings, empty when the value
        /// is absent. The seller id and the state and city names are empty when the seller or
        /// address object is missing, and the category code is the one passed in. Returns null
        /// after logging when anything throws, for example when the result itself is null.
        /// </summary>
        public static PGI GetProductByJSON_ITEM_Result(JSON_ITEM_Result objJSON_ITEM_Result, string TypeOfThread, string CategoryCode)
        {
            PGI objPGI = null;
            try
            {
                objPGI = new PGI();
                objPGI.PC = objJSON_ITEM_Result.id;
                objPGI.PN = objJSON_ITEM_Result.title;
                objPGI.P = objJSON_ITEM_Result.price.HasValue ? objJSON_ITEM_Result.price.ToString() : "";
                objPGI.SQ = objJSON_ITEM_Result.sold_quantity.HasValue ? objJSON_ITEM_Result.sold_quantity.ToString() : "";
                objPGI.BM = !String.IsNullOrEmpty(objJSON_ITEM_Result.buying_mode) ? objJSON_ITEM_Result.buying_mode : "";
                objPGI.PL = !String.IsNullOrEmpty(objJSON_ITEM_Result.permalink) ? objJSON_ITEM_Result.permalink : "";
                objPGI.CID = CategoryCode;

                // A seller object without an id gives an empty seller id as well.
                if (objJSON_ITEM_Result.seller != null)
                {
                    objPGI.SID = objJSON_ITEM_Result.seller.id.HasValue ? objJSON_ITEM_Result.seller.id.ToString() : "";
                }
                else
                {
                    objPGI.SID = "";
                }

                // State and city fall back to empty strings separately, so one can be set while
                // the other is empty.
                if (objJSON_ITEM_Result.address != null)
                {
                    objPGI.SN = !String.IsNullOrEmpty(objJSON_ITEM_Result.address.state_name) ? objJSON_ITEM_Result.address.state_name : "";
                    objPGI.CN = !String.IsNullOrEmpty(objJSON_ITEM_Result.address.city_name) ? objJSON_ITEM_Result.address.city_name : "";
                }
                else
                {
                    objPGI.SN = "";
                    objPGI.CN = "";
                }

            }
            catch (Exception ex)
            {
                AddException("GetProductByJSON_ITEM_Result",ex,TypeOfThread);
                // A failed conversion yields null; the caller then leaves the result out of both
                // the batch and the skip list.
                objPGI = null;
            }
            return objPGI;
        }

        /// <summary>
        /// Maps an Item onto a Product field by field, turning null strings and a missing seller_id
        /// into empty strings. SoldQuantity stays null when the item has none. Returns null after
        /// logging on any exception.
        /// </summary>
        public static Product GetProductByItem(Item objItem, string TypeOfThread)
        {
            Product objProduct = null;
            try
            {
                objProduct = new Product();
                objProduct.ProductCode = objItem.id;
                objProduct.ParentProductID = objItem.parent_item_id != null?objItem.parent_item_id:"";
                objProduct.CategoryID = objItem.category_id != null?objItem.category_id:"";
                objProduct.SellerID = objItem.seller_id.HasValue?objItem.seller_id.ToString():"";
                objProduct.ProductName = objItem.title != null?objItem.title:"";
                objProduct.BuyingMode = objItem.buying_mode != null?objItem.buying_mode:"";
                objProduct.Price = objItem.price != null?objItem.price:"";
                // SoldQuantity keeps the nullable type, so a missing quantity stays null rather
                // than 0.
                objProduct.SoldQuantity = objItem.sold_quantity.HasValue?objItem.sold_quantity:default(int?);
                objProduct.PermaLink = objItem.permalink != null?objItem.permalink:"";
                objProduct.Status = objItem.status != null?objItem.status:"";

               
            }
            catch (Exception ex)
            {
                AddException("GetProductByItem",ex,TypeOfThread);
                objProduct = null;
            }
            return objProduct;
        }

        #endregion

        #region [ Global Thread Method Methods ]

        /// <summary>
        /// Writes the method name, the exception message and the inner exception's full text (empty
        /// when there is none) to the log for TypeOfThread. Any failure while logging is swallowed,
        /// so this method never throws.
        /// </summary>
        public static void AddException(string MethodName, Exception Ex, string TypeOfThread)
        {
            try
            {
                ErrorLog.WriteLog(MethodName, Ex.Message.ToString(), Ex.InnerException != null ? Ex.InnerException.ToString(): "", TypeOfThread);
            }
            catch (Exception)
            {
            }
        }

        #endregion
        #endregion

        #region [ Category Main Thread ]

        /// <summary>
        /// Main category tick, every 10 s after the first. It reloads flags, parses the worker list
        /// once and reads SysCategoryScheduleRoutineCurrentStatus. Starting or Running creates the
        /// workers once, after GetCategoryList has filled the queue; Stopping stops every worker
        /// once and exits the process. Any other status, or an empty category queue, waits for the
        /// next tick. Exceptions, including a missing status flag, are logged and end the tick.
        /// </summary>
        private static void objMainCategoryTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                System.Timers.Timer timer = (System.Timers.Timer)sender;
                // Raising the interval here turns the initial 1 ms delay into a 10 s period for
                // every later tick.
                timer.Interval = 10000;

                // Flags are reloaded each tick, so status changes made on the server are seen
                // within about 10 s.
                LoadSystemFlagList();
                if (SystemFlagList != null && SystemFlagList.Count > 0)
                {
                    // Runs every tick but parses only while ThreadsGenerated is false.
                    FetchingCategoryThreads();
                    if (objThreadJSONList != null && objThreadJSONList.Count > 0)
                    {
                        // The status flag controls the whole category run: Starting and Running
                        // start the workers, and Stopping shuts them down.
                        SystemFlag _objSystemFlag = GetSystemFlagByName("SysCategoryScheduleRoutineCurrentStatus");
                        // Status values are compared after trimming and ignoring case, against the
                        // ThreadStatus enum names.
                        if (_objSystemFlag.Value.ToString().Trim().ToLower() == ThreadStatus.Starting.ToString().Trim().ToLower() || _objSystemFlag.Value.ToString().Trim().ToLower() == ThreadStatus.Running.ToString().Trim().ToLower())
                        {
                            if (!IsCategoryThreadRunning)
                            {
                                // GetCategoryList runs on each qualifying tick until a non-empty
                                // queue exists. IsCategoryThreadRunning is set only then, so an
                                // empty category list is tried again 10 s later.
                                GetCategoryList();
                                if (ObjCategoryQueue != null && ObjCategoryQueue.Count > 0)
                                {
                                    IsCategoryThreadRunning = true;
                                    GenerateThreads();
                                }
                            }
                        }
                        else if (_objSystemFlag.Value.ToString().Trim().ToLower() == ThreadStatus.Stopping.ToString().Trim().ToLower())
                        {
                            if (!IsCategoryThreadStopRunning)
                            {
                                // Set before stopping, so a later Stopping tick does not repeat
                                // the sequence.
                                IsCategoryThreadStopRunning = true;
                                if (objCategoryThreadClassList != null)
                                {
                                    if (objCategoryThreadClassList.Count > 0)
                                    {
                                        foreach (ThreadClass _objCategoryThreadClass in objCategoryThreadClassList)
                                        {
                                            if (_objCategoryThreadClass != null)
                                            {
                                                StopThread(_objCategoryThreadClass);
                                            }
                                        }
                                        IsCategoryThreadRunning = false;
                                        // The exit happens only when at least one worker had been
                                        // created. With none, this tick does nothing more and
                                        // IsCategoryThreadStopRunning keeps later ticks from
                                        // trying again.
                                        Environment.Exit(0);
                                    }
                                }

                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                AddException("objMainCategoryTimer_Elapsed",ex,"Category");
            }
        }

        /// <summary>
        /// Parses SysNumberOfCategoryThreadJson into objThreadJSONList the first time the flag has
        /// a non-empty value. Later calls leave the list alone, so edits to the flag after that do
        /// not change this process's workers.
        /// </summary>
        private static void FetchingCategoryThreads()
        {
            try
            {
                SystemFlag objSystemFlag = GetSystemFlagByName("SysNumberOfCategoryThreadJson");
                // ThreadsGenerated is set before the parse, so the parse is attempted only once.
                if (!ThreadsGenerated)
                {
                    if (objSystemFlag != null)
                    {
                        if (!String.IsNullOrEmpty(objSystemFlag.Value))
                        {
                            ThreadsGenerated = true;
                            // Uses this class's JsonToObject; a parse error goes to the catch
                            // below.
                            objThreadJSONList = (List<ThreadJSON>)JsonToObject<List<ThreadJSON>>(objSystemFlag.Value.ToString().Trim());
                        }
                    }
                }
                objSystemFlag = null;

            }
            catch (Exception ex)
            {
                AddException("FetchingCategoryThreads",ex,"Category");
            }
        }

        /// <summary>
        /// Fetches all categories as JSON with retries. When the list is non-empty,
        /// ObjCategoryQueue is replaced by a new queue of them in received order. An empty or
        /// failed fetch leaves the queue as it was.
        /// </summary>
        private static void GetCategoryList()
        {
            try
            {
                string Json = "";
                int i = 0;
                MercadoLibre objMercadoLibre = null;
                do
                {
                    try
                    {
                        // A fresh client for every attempt; a failed one is aborted and disposed
                        // before the retry.
                        objMercadoLibre = new MercadoLibre();
                        objMercadoLibre.Timeout = 3600000;
                        Json = objMercadoLibre.GetCategories();
                        objMercadoLibre.Dispose();
                        objMercadoLibre = null;
                        i = 0;
                    }
                    catch (Exception ex)
                    {
                        i = i + 1;
                        if (objMercadoLibre != null)
                        {
                            objMercadoLibre.Abort();
                            objMercadoLibre.Dispose();
                            objMercadoLibre = null;
                        }
                        if (i >= MaxRequestCount)
                        {
                            AddException("GetCategoryList Count =" + i, ex, "Category");
                        }
                    }
                } while (i != 0 && i < MaxRequestCount);

                // After five failures Json is still "", and nothing below runs.
                if (!String.IsNullOrEmpty(Json))
                {
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    List<Category> ObjNewCategoryList = serializer.Deserialize<List<Category>>(Json);
                    serializer = null;

                    if (ObjNewCategoryList != null && ObjNewCategoryList.Count > 0)
                    {
                        // A new queue replaces any earlier one, so categories left in an older
                        // queue are dropped, not merged.
                        ObjCategoryQueue = new Queue<Category>(ObjNewCategoryList);
                    }

                    // The first call takes the new list as it is; later calls merge into it.
                    if (ObjCategoryList == null)
                    {
                        ObjCategoryList = ObjNewCategoryList;
                    }
                    else if (ObjCategoryList != null)
                    {
                        if (ObjCategoryList.Count > 0)
                        {
                            // Keeps only categories whose ID is not already known. Holding IDs 1
                            // and 2 and receiving 2 and 3 adds only 3. When the known list exists
                            // but is empty, nothing is merged.
                            ObjNewCategoryList = ObjNewCategoryList.Where(x => !ObjCategoryList.Select(y => y.ID).ToList<int>().Contains(x.ID)).ToList<Category>();
                            ObjCategoryList.AddRange(ObjNewCategoryList);
                        }
                    }
                    ObjNewCategoryList = null;
                }
                Json = null;
            }
            catch (Exception ex)
            {
                AddException("GetCategoryList",ex,"Category");
            }
        }


        /// <summary>
        /// Creates a worker for each ThreadJSON whose CurrentThreadOperation is "Starting" and
        /// which has no ThreadClass with a Thread yet. While categories remain, the worker gets a
        /// ThreadClass and a 1 ms auto-reset timer bound to objTimer_Elapsed, is marked Started,
        /// and the list is saved. When the queue is already empty, the entry is marked Stopped with
        /// its URL and operation cleared and the list is saved instead. Entries with any other
        /// operation are skipped.
        /// </summary>
        private static void GenerateThreads()
        {
            try
            {
                // One flag lookup serves every save made in the loop.
                SystemFlag objSystemFlag = GetSystemFlagByName("SysNumberOfCategoryThreadJson");
                for (int i = 0; i < objThreadJSONList.Count; i++)
                {
                    // Declared inside the loop body, so each timer lambda below captures its own
                    // ThreadJSON rather than the last one.
                    ThreadJSON objThreadJSON = objThreadJSONList[i];

                    // Only entries whose requested operation is "Starting" get a worker.
                    if (IsThreadIsRunning(objThreadJSONList[i]))
                    {
                        if (IsNewThread(objThreadJSONList[i]))
                        {
                            // The queue is checked again for every entry, so once it empties the
                            // remaining entries are marked Stopped instead.
                            if (ObjCategoryQueue.Count > 0)
                            {
                                ThreadClass objCategoryThreadClass = new ThreadClass();
                                objCategoryThreadClass.ThreadName = objThreadJSON.ThreadName;
                                objThreadJSON.CurrentStatus = ThreadStatus.Started.ToString();

                                // The timer is created already started; its first tick comes after
                                // about 1 ms, and the handler uses 500 ms for later ticks.
                                System.Timers.Timer objTimer = CreateTimer(1, true, true);
                                // The handler receives the worker's name, its NumberOfTime
                                // (seconds to pause after each job) and its ThreadJSON entry.
                                objTimer.Elapsed += new ElapsedEventHandler((sender1, e1) => objTimer_Elapsed(sender1, e1, objThreadJSON.ThreadName, objThreadJSON.NumberOfTime, objThreadJSON));
                                objCategoryThreadClass.ThreadTimer = objTimer;

                                objCategoryThreadClassList.Add(objCategoryThreadClass);

                                // new Random().Next(1000) waits 0 to 999 ms between workers,
                                // spreading out their first ticks and status saves.
                                Thread.Sleep(new Random().Next(1000));

                                // Saves the list with this worker now marked Started.
                                if (objSystemFlag != null)
                                {
                                    UpdateSystemFlagCategory(objSystemFlag);
                                }
                            }
                            else
                            {
                                // No work left for this entry: it is marked Stopped and saved so
                                // the status flag shows it as idle.
                                objThreadJSON.CurrentStatus = ThreadStatus.Stopped.ToString();
                                objThreadJSON.CurrentUrl = "";
                                objThreadJSON.CurrentThreadOperation = "";
                                // The entry object is already in the list, so this puts the same
                                // reference back at its index.
                                int? j = objThreadJSONList.FindIndex(x => x.ThreadName == objThreadJSON.ThreadName);
                                objThreadJSONList[Convert.ToInt32(j)] = objThreadJSON;
                                j = null;

                                if (objSystemFlag != null)
                                {
                                    j = 0;
                                    MercadoLibre objMercadoLibre = null;
                                    do
                                    {
                                        try
                                        {
                                            objMercadoLibre = new MercadoLibre();
                                            objMercadoLibre.Timeout = 3600000;
                                            // Serialization goes through ConvertListToJson, so
                                            // each attempt waits at least 200 ms for the lock and
                                            // pause.
                                            string Json = ConvertListToJson(objThreadJSONList);
                                            objMercadoLibre.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, Json, objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                            objMercadoLibre.Dispose();
                                            objMercadoLibre = null;
                                            Json = null;
                                            j = 0;
                                        }
                                        catch (Exception ex)
                                        {
                                            j = j + 1;
                                            if (objMercadoLibre != null)
                                            {
                                                objMercadoLibre.Abort();
                                                objMercadoLibre.Dispose();
                                                objMercadoLibre = null;
                                            }
                                            if (j >= MaxRequestCount)
                                            {
                                                AddException("GenerateThreads > UpdateSystemFlag > count = " + j, ex, "Category");
                                            }
                                        }
                                    } while (j != 0 && j < MaxRequestCount);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddException("GenerateThreads",ex,"Category");
            }
        }

        /// <summary>
        /// Returns false when a ThreadClass with the same name (trimmed, case-insensitive) already
        /// has a Thread. In that case both the ThreadClass and the ThreadJSON are marked Running
        /// and the worker list is saved. Returns true otherwise, including when no ThreadClass
        /// exists yet. Returns false when anything throws, so that entry gets no new worker.
        /// </summary>
        private static bool IsNewThread(ThreadJSON objThreadJSON)
        {
            bool IsNew = true;
            try
            {
                ThreadClass objCategoryThreadClass = null;
                if (objCategoryThreadClassList != null)
                {
                    if (objCategoryThreadClassList.Count > 0)
                    {
                        // Workers are matched by name only, so two entries with the same name
                        // share one ThreadClass.
                        objCategoryThreadClass = objCategoryThreadClassList.Where(x => x.ThreadName.ToString().Trim().ToLower() == objThreadJSON.ThreadName.ToString().Trim().ToLower()).FirstOrDefault();
                        if (objCategoryThreadClass != null)
                        {
                            // A ThreadClass without a Thread counts as new, and GenerateThreads
                            // will create another ThreadClass for the same name.
                            if (objCategoryThreadClass.Thread != null)
                            {
                                objCategoryThreadClass.CurrentStatus = ThreadStatus.Running.ToString();
                                objThreadJSON.CurrentStatus = ThreadStatus.Running.ToString();
                                IsNew = false;

                                SystemFlag objSystemFlag = GetSystemFlagByName("SysNumberOfCategoryThreadJson");
                                if (objSystemFlag != null)
                                {
                                    int i = 0;
                                    MercadoLibre objMercadoLibre = null;
                                    do
                                    {
                                        try
                                        {
                                            objMercadoLibre = new MercadoLibre();
                                            objMercadoLibre.Timeout = 3600000;
                                            String Json = ConvertListToJson(objThreadJSONList);
                                            objMercadoLibre.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, Json, objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                            objMercadoLibre.Dispose();
                                            objMercadoLibre = null;
                                            Json = null;
                                            objSystemFlag = null;
                                            i = 0;
                                        }
                                        catch (Exception ex)
                                        {
                                            i = i + 1;
                                            if (objMercadoLibre != null)
                                            {
                                                objMercadoLibre.Abort();
                                                objMercadoLibre.Dispose();
                                                objMercadoLibre = null;
                                            }
                                            if (i >= MaxRequestCount)
                                            {
                                                AddException("IsNewThread > UpdateSystemFlag > count = " + i, ex, "Category");
                                            }
                                        }
                                    } while (i != 0 && i < MaxRequestCount);
                                }

                            }
                        }
                    }
                }
                return IsNew;
            }
            catch (Exception ex)
            {
                AddException("IsNewThread",ex,"Category");
                return false;
            }
        }

        /// <summary>
        /// Tests the entry's requested operation, not a running thread: true only when
        /// CurrentThreadOperation equals "Starting" after trimming and ignoring case. " starting "
        /// passes; "Running" or an empty value does not.
        /// </summary>
        private static bool IsThreadIsRunning(ThreadJSON objThreadJSON)
        {
            try
            {
                if (!String.IsNullOrEmpty(objThreadJSON.CurrentThreadOperation))
                {
                    if (objThreadJSON.CurrentThreadOperation.ToString().Trim().ToLower() == ThreadStatus.Starting.ToString().Trim().ToLower())
                    {
                        if (objCategoryThreadClassList != null)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                AddException("IsThreadIsRunning",ex,"Category");
                return false;
            }
        }

        /// <summary>
        /// Stops one worker. It drops the ThreadClass's Thread reference; the running thread itself
        /// is not interrupted. It stops, closes and disposes the timer after a 1 s pause, marks the
        /// matching ThreadJSON Stopped with URL and operation cleared, and saves the worker list.
        /// The save happens only when there was a thread or a timer to clear.
        /// </summary>
        private static void StopThread(ThreadClass objCategoryThreadClass)
        {
            try
            {
                bool IsSet = false;
                ThreadJSON objThreadJSONTemp = null;
                if (objThreadJSONList != null)
                {
                    if (objThreadJSONList.Count > 0)
                    {
                        // The matching entry is looked up before anything is cleared, by trimmed,
                        // case-insensitive name.
                        objThreadJSONTemp = objThreadJSONList.Where(x => x.ThreadName.ToString().Trim().ToLower() == objCategoryThreadClass.ThreadName.ToString().Trim().ToLower()).FirstOrDefault();
                    }
                }

                if (objCategoryThreadClass != null)
                {
                    // Clearing the reference is enough for the other checks in this class, which
                    // test Thread for null.
                    if (objCategoryThreadClass.Thread != null)
                    {
                        objCategoryThreadClass.Thread = null;
                        IsSet = true;
                    }
                    // Stop, Close and Enabled = false all halt further ticks; the 1 s pause comes
                    // before the timer is disposed.
                    if (objCategoryThreadClass.ThreadTimer != null)
                    {
                        objCategoryThreadClass.ThreadTimer.Stop();
                        objCategoryThreadClass.ThreadTimer.Close();
                        objCategoryThreadClass.ThreadTimer.Enabled = false;
                        Thread.Sleep(1000);
                        objCategoryThreadClass.ThreadTimer.Elapsed -= new ElapsedEventHandler((sender1, e1) => objTimer_Elapsed(sender1, e1, objThreadJSONTemp.ThreadName, objThreadJSONTemp.NumberOfTime, objThreadJSONTemp));
                        objCategoryThreadClass.ThreadTimer.Dispose();
                        objCategoryThreadClass.ThreadTimer = null;
                        IsSet = true;
                    }

                    // IsSet is true when at least one of the two resources was present, so
                    // already-stopped workers cause no save.
                    if (IsSet)
                    {

                        if (objThreadJSONTemp != null)
                        {
                            objThreadJSONTemp.CurrentStatus = ThreadStatus.Stopped.ToString();
                            objThreadJSONTemp.CurrentUrl = "";
                            objThreadJSONTemp.CurrentThreadOperation = "";
                        }

                        SystemFlag objSystemFlag = GetSystemFlagByName("SysNumberOfCategoryThreadJson");
                        if (objSystemFlag != null)
                        {
                            #region [ Stop Thread ]
                            int i = 0;
                            MercadoLibre objMercadoLibre = null;
                            do
                            {
                                try
                                {
                                    objMercadoLibre = new MercadoLibre();
                                    objMercadoLibre.Timeout = 3600000;
                                    // The saved JSON holds every worker entry, including the one
                                    // just marked Stopped.
                                    string Json = ConvertListToJson(objThreadJSONList);
                                    objMercadoLibre.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, Json, objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                    objMercadoLibre.Dispose();
                                    i = 0;
                                }
                                catch (Exception ex)
                                {
                                    i = i + 1;
                                    objMercadoLibre.Abort();
                                    objMercadoLibre.Dispose();
                                    objMercadoLibre = null;
                                    if (i >= MaxRequestCount)
                                    {
                                        AddException("StopThread > UpdateSystemFlag > count = " + i, ex, "Category");
                                    }
                                }
                            } while (i != 0 && i < MaxRequestCount);
                            #endregion
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddException("StopThread",ex,"Category");
            }
        }

        #region [ objTimer Methods ]

        /// <summary>
        /// Builds and starts a System.Timers.Timer with the given interval in milliseconds. Returns
        /// null after logging under "Category" when construction or Start throws;
        /// System.Timers.Timer rejects intervals of 0 or less with an ArgumentException.
        /// </summary>
        private static System.Timers.Timer CreateTimer(int Interval = 1, bool IsEnable = true, bool AutoReset = true)
        {
            System.Timers.Timer _objTimer = null;
            try
            {
                _objTimer = new System.Timers.Timer();
                _objTimer.Interval = Interval;
                _objTimer.AutoReset = AutoReset;
                _objTimer.Enabled = IsEnable;
                _objTimer.Start();
                return _objTimer;

            }
            catch (Exception ex)
            {
                _objTimer = null;
                AddException("CreateTimer",ex,"Category");
            }
            return _objTimer;
        }

        /// <summary>
        /// Per-worker category tick. The timer is stopped first, so no second tick comes while this
        /// one, or the job it starts, is running. If the worker's Thread has finished, it is
        /// cleared, the entry marked Stopped and saved, and a new job may start; a worker with no
        /// Thread yet may start one too. When the queue is empty and no worker holds a Thread, the
        /// process exits. Otherwise CreateCategoryThread starts the next job, whose thread restarts
        /// this timer when done.
        /// </summary>
        private static void objTimer_Elapsed(object sender1, System.Timers.ElapsedEventArgs e1, string _ThreadName, string _NumberOfTime, ThreadJSON objThreadJSON)
        {
            System.Timers.Timer objTimer = (System.Timers.Timer)sender1;
            // The interval is set before Stop, so the next Start waits 500 ms.
            objTimer.Interval = 500;
            objTimer.Stop();
            try
            {
                if (objTimer != null)
                {
                    bool IsThreadStop = false;
                    SystemFlag _objSystemFlag = null;

                    #region [ Update Category Thread Status ]
                    // The worker-list flag is found here, to save status when a finished thread is
                    // cleared.
                    if (SystemFlagList != null)
                    {
                        if (SystemFlagList.Count > 0)
                        {
                            _objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.Trim().ToLower() == "SysNumberOfCategoryThreadJson".ToLower()).FirstOrDefault();
                        }
                    }

                    if (objCategoryThreadClassList != null)
                    {
                        if (objCategoryThreadClassList.Count > 0)
                        {
                            // The ThreadClass is found by the name captured when the timer was
                            // created.
                            ThreadClass objCategoryThreadClass = objCategoryThreadClassList.Where(x => x.ThreadName.ToString().Trim().ToLower() == _ThreadName.ToString().Trim().ToLower()).FirstOrDefault();
                            if (objCategoryThreadClass != null)
                            {
                                if (objCategoryThreadClass.Thread != null)
                                {
                                    // A finished job thread is cleared so the worker can take
                                    // another category.
                                    if (!objCategoryThreadClass.Thread.IsAlive)
                                    {
                                        objCategoryThreadClass.Thread = null;
                                        objCategoryThreadClass.CurrentStatus = ThreadStatus.Stopped.ToString();
                                        objThreadJSON.CurrentStatus = ThreadStatus.Stopped.ToString();
                                        objThreadJSON.CurrentUrl = "";
                                        objThreadJSON.CurrentThreadOperation = "";
                                        // The entry is found by exact ThreadName; the stored
                                        // object is the same one captured by the timer.
                                        int? i = objThreadJSONList.FindIndex(x => x.ThreadName == objThreadJSON.ThreadName);
                                        // The list is locked only for the store, not for the
                                        // FindIndex before it.
                                        lock (objThreadJSONList)
                                        {
                                            objThreadJSONList[Convert.ToInt32(i)] = objThreadJSON;
                                        }
                                        i = null;
                                        // Saves the Stopped status so the flag shows the worker as
                                        // idle between jobs.
                                        if (_objSystemFlag != null)
                                        {
                                            #region [ Stop Thread ]
                                            i = 0;
                                            MercadoLibre objMercadoLibre = null;
                                            do
                                            {
                                                try
                                                {
                                                    objMercadoLibre = new MercadoLibre();
                                                    objMercadoLibre.Timeout = 3600000;
                                                    string Json = ConvertListToJson(objThreadJSONList);
                                                    // An empty serialization skips the save, but still
                                                    // counts as a successful attempt.
                                                    if (!String.IsNullOrEmpty(Json))
                                                    {
                                                        objMercadoLibre.UpdateSystemFlag(_objSystemFlag.ID, _objSystemFlag.SystemFlagName, _objSystemFlag.Title, _objSystemFlag.FlagGroupID, Json, _objSystemFlag.DefaultValue, _objSystemFlag.DisplayOrder, _objSystemFlag.IsActive, _objSystemFlag.IsDelete);
                                                    }
                                                    objMercadoLibre.Dispose();
                                                    objMercadoLibre = null;
                                                    Json = null;
                                                    i = 0;
                                                }
                                                catch (Exception ex)
                                                {
                                                    i = i + 1;
                                                    if (objMercadoLibre != null)
                                                    {
                                                        objMercadoLibre.Abort();
                                                        objMercadoLibre.Dispose();
                                                        objMercadoLibre = null;
                                                    }
                                                    if (i >= MaxRequestCount)
                                                    {
                                                        AddException("objTimer_Elapsed > UpdateSystemFlag > count = " + i, ex, "Category");
                                                    }
                                                }
                                            } while (i != 0 && i < MaxRequestCount);
                                            #endregion
                                        }
                                        // The finished worker may now start another job.
                                        IsThreadStop = true;
                                    }
                                }
                                else
                                {
                                    // A worker with no Thread has never run, or was cleared
                                    // earlier, so it may start a job.
                                    IsThreadStop = true;
                                }
                            }

                            if (IsThreadStop)
                            {
                                if (ObjCategoryQueue != null)
                                {
                                    // An empty queue never starts a new job: the process either
                                    // exits here or waits.
                                    if (ObjCategoryQueue.Count <= 0)
                                    {
                                        IsThreadStop = false;

                                        // Counts workers still holding a Thread. This worker was
                                        // cleared above, so the last one to finish triggers the
                                        // exit.
                                        if (objCategoryThreadClassList.Where(x => x.Thread != null).ToList().Count <= 0)
                                        {
                                            // Ends the whole process, with exit code 0, once every
                                            // category has been taken and no job is running.
                                            Environment.Exit(0);
                                            IsCategoryThreadRunning = false;
                                        }
                                    }
                                }

                            }
                        }
                    }
                    #endregion

                    // Set only when the worker is free and categories remain.
                    if (IsThreadStop)
                    {
                        // Locks the worker list so thread creation does not overlap with other
                        // ticks that also lock it.
                        lock (objCategoryThreadClassList)
                        {
                            CreateCategoryThread(_ThreadName, _NumberOfTime, objThreadJSON, objTimer);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // An exception restarts the timer, so the worker tries again 500 ms later.
                AddException("objTimer_Elapsed",ex,"Category");
                objTimer.Start();
            }
        }

        #endregion

        #region [ CreateCategoryThread Methods ]

        /// <summary>
        /// Flag checked beside the monitor on _ThisCategoryLock; both are released in the finally
        /// block of CreateCategoryThread.
        /// </summary>
        private static bool IsLockCategoryThread = false;
        /// <summary>
        /// Object used only as the monitor target for CreateCategoryThread.
        /// </summary>
        private static ThreadClass _ThisCategoryLock = new ThreadClass();

        /// <summary>
        /// Starts one background thread for the next category, unless the worker already has a
        /// Thread or the queue is empty. The thread runs StartSyncing and then
        /// CompleteCategoryThread, which restarts the worker's timer; the worker's next tick comes
        /// 500 ms after the job ends. The Thread is stored on the ThreadClass before Start, so a
        /// tick arriving in between sees the worker as busy. An exception is logged and restarts
        /// the timer.
        /// </summary>
        private static void CreateCategoryThread(string _ThreadName, string _NumberOfTime, ThreadJSON objThreadJSON, System.Timers.Timer objTimer)
        {
            try
            {
                // The result of TryEnter is not checked; IsLockCategoryThread below is what skips
                // the body when it is already set.
                Monitor.TryEnter(_ThisCategoryLock);
                try
                {
                    // The flag is set at the start of the body and cleared in finally, so a
                    // concurrent call skips the body meanwhile.
                    if (!IsLockCategoryThread)
                    {
                        IsLockCategoryThread = true;

                        ThreadClass objCategoryThreadClass = objCategoryThreadClassList.Where(x => x.ThreadName.ToString().Trim().ToLower() == _ThreadName.ToString().Trim().ToLower()).FirstOrDefault();
                        // The finally block still runs on this early return and releases the
                        // monitor and the flag.
                        if (objCategoryThreadClass.Thread != null || ObjCategoryQueue.Count <= 0)
                        {
                            return;
                        }
                        // One category per job; the queue shrinks by one each time a thread is
                        // created.
                        Category objCategory = ObjCategoryQueue.Dequeue();
                        // The delegate captures objCategory, so each thread works on the category
                        // dequeued for it. CompleteCategoryThread runs after StartSyncing,
                        // including when StartSyncing caught an exception.
                        Thread thread = new Thread(delegate() { StartSyncing(_ThreadName, _NumberOfTime, objCategory, objThreadJSON); CompleteCategoryThread(objTimer); });
                        // Background threads do not keep the process alive, so Environment.Exit or
                        // the end of Main does not wait for them.
                        thread.IsBackground = true;
                        thread.Name = _ThreadName;
                        // Recorded before Start, so IsNewThread and the timer callback see the
                        // worker as busy from now on.
                        objCategoryThreadClass.Thread = thread;
                        thread.Start();
                        ErrorLog.WriteToTextFile("Thread Name : " + _ThreadName, "Category", _ThreadName);
                    }
                }
                catch (Exception ex)
                {
                    AddException("CreateCategoryThread",ex,"Category");
                    objTimer.Start();
                }
                finally
                {
                    // Monitor.Exit runs even when TryEnter did not take the monitor, which raises
                    // SynchronizationLockException; that is caught by the outer handler, which
                    // logs and restarts the timer.
                    Monitor.Exit(_ThisCategoryLock);
                    IsLockCategoryThread = false;
                }
            }
            catch (Exception ex)
            {
                AddException("CreateCategoryThread",ex,"Category");
                objTimer.Start();
            }
        }

        #endregion

        #region [ CompleteCategoryThread Methods ]

        /// <summary>
        /// Last step of every category job thread. Restarting the worker's timer schedules its next
        /// tick 500 ms later. Errors are ignored.
        /// </summary>
        private static void CompleteCategoryThread(System.Timers.Timer objTimer)
        {
            try
            {
                if (objTimer != null)
                {
                    objTimer.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region [ StartSyncing Methods ]

        /// <summary>
        /// Marks the worker as Running on a search URL built from Common.ApiUrl and the category
        /// code. It saves the worker list to SysNumberOfCategoryThreadJson with retries, then runs
        /// SyncCategoryThread for the category. The status updates happen only when the worker has
        /// a ThreadClass; the sync runs whenever objCategory is not null. Exceptions are logged,
        /// and the thread still restarts the timer through its delegate.
        /// </summary>
        private static void StartSyncing(string ThreadName, string NumberOfTime, Category objCategory, ThreadJSON objThreadJSON)
        {
            try
            {
                SystemFlag objSystemFlag = null;
                if (SystemFlagList != null)
                {
                    if (SystemFlagList.Count > 0)
                    {
                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.Trim().ToLower() == "SysNumberOfCategoryThreadJson".ToLower()).FirstOrDefault();
                    }
                }

                if (objCategoryThreadClassList != null)
                {
                    if (objCategoryThreadClassList.Count > 0)
                    {
                        ThreadClass objCategoryThreadClass = objCategoryThreadClassList.Where(x => x.ThreadName.ToString().Trim().ToLower() == ThreadName.ToString().Trim().ToLower()).FirstOrDefault();
                        if (objCategoryThreadClass != null)
                        {
                            // The same URL text goes into the ThreadClass and the ThreadJSON, so
                            // the saved flag shows what each worker is fetching.
                            objCategoryThreadClass.CurrentURL = Common.ApiUrl + "//sites/MLM/search?category=" + objCategory.CategoryCode;

                            ErrorLog.WriteToTextFile("Call Thread Name : " + ThreadName + " Category Code :" + objCategory.CategoryCode + "     Fetch Data", "Category", ThreadName);
                            objCategoryThreadClass.CurrentStatus = ThreadStatus.Running.ToString();
                            objThreadJSON.CurrentStatus = ThreadStatus.Running.ToString();
                            objThreadJSON.CurrentUrl = Common.ApiUrl + "//sites/MLM/search?category=" + objCategory.CategoryCode;
                            // The entry is located by exact name and its object is stored back at
                            // that index.
                            int? i = objThreadJSONList.FindIndex(x => x.ThreadName == objThreadJSON.ThreadName);
                            objThreadJSONList[Convert.ToInt32(i)] = objThreadJSON;
                            i = null;
                            if (objSystemFlag != null)
                            {
                                i = 0;
                                MercadoLibre objMercadoLibre = null;
                                do
                                {
                                    try
                                    {
                                        objMercadoLibre = new MercadoLibre();
                                        objMercadoLibre.Timeout = 3600000;
                                        // An empty serialization skips the save, but the client is
                                        // still created and disposed and the attempt counts as
                                        // done.
                                        String Json = ConvertListToJson(objThreadJSONList);
                                        if (!String.IsNullOrEmpty(Json))
                                        {
                                            objMercadoLibre.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, Json, objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                        }
                                        objMercadoLibre.Dispose();
                                        objMercadoLibre = null;
                                        Json = null;
                                        i = 0;
                                    }
                                    catch (Exception ex)
                                    {
                                        i = i + 1;
                                        if (objMercadoLibre != null)
                                        {
                                            objMercadoLibre.Abort();
                                            objMercadoLibre.Dispose();
                                            objMercadoLibre = null;
                                        }
                                        if (i >= MaxRequestCount)
                                        {
                                            AddException("StartSyncing > UpdateSystemFlag > count = " + i, ex, "Category");
                                        }
                                    }
                                } while (i != 0 && i < MaxRequestCount);
                            }

                            ErrorLog.WriteToTextFile("Start Thread Name : " + ThreadName + " Category Code :" + objCategory.CategoryCode + "     Fetch Data", "Category", ThreadName);
                        }
                    }
                }



                // The actual fetch and store runs on this thread after the status save, and its
                // sleep keeps the worker busy.
                if (objCategory != null)
                {
                    SyncCategoryThread(objCategory, ThreadName, NumberOfTime);
                }

            }
            catch (Exception ex)
            {
                AddException("StartSyncing",ex,"Category");
            }
        }

        #endregion

        #region [ SyncCategoryThread Methods to fill record ]

        /// <summary>
        /// Processes one category. It reads SysIsFirstTime and SysCategoryProductLimit into the
        /// static fields, then fetches and stores the category's products through
        /// AddProductDetailsByCategoryCode. After a first-time run it sets SysIsFirstTime to
        /// "False" on the server. It then marks the worker Waiting, saves the worker list and
        /// sleeps NumberOfTime seconds. That sleep keeps the job thread alive, so the worker's next
        /// job starts no sooner than NumberOfTime seconds plus 500 ms after the fetch ends.
        /// </summary>
        private static void SyncCategoryThread(Category objCategory, string ThreadName = null, string NumberOfTime = null)
        {
            try
            {
                try
                {
                    if (SystemFlagList != null)
                    {
                        if (SystemFlagList.Count > 0)
                        {
                            // Value wins over DefaultValue. Convert.ToBoolean accepts "True" or
                            // "False" in any case; an unparsable value throws into the empty catch
                            // below and skips the limit read as well.
                            SystemFlag objSystemFlag = GetSystemFlagByName("SysIsFirstTime".ToLower());
                            if (objSystemFlag != null)
                            {
                                if (!String.IsNullOrEmpty(objSystemFlag.Value.Trim()))
                                {
                                    IsFirstTime = Convert.ToBoolean(objSystemFlag.Value.Trim());
                                }
                                else if (!String.IsNullOrEmpty(objSystemFlag.DefaultValue.Trim()))
                                {
                                    IsFirstTime = Convert.ToBoolean(objSystemFlag.DefaultValue.Trim());
                                }
                            }

                            // Limit comes from the same Value-then-DefaultValue rule. Without a
                            // usable value, Limit keeps whatever it held before.
                            objSystemFlag = GetSystemFlagByName("SysCategoryProductLimit");
                            if (objSystemFlag != null)
                            {
                                if (!String.IsNullOrEmpty(objSystemFlag.Value.Trim()))
                                {
                                    Limit = Convert.ToInt32(objSystemFlag.Value);
                                    offset = 0;
                                }
                                else if (!String.IsNullOrEmpty(objSystemFlag.DefaultValue.Trim()))
                                {
                                    Limit = Convert.ToInt32(objSystemFlag.DefaultValue);
                                    offset = 0;
                                }
                            }
                            // The flag reference is dropped once both settings are read.
                            objSystemFlag = null;
                        }
                    }
                }
                catch (Exception)
                {
                }

                // Start-of-category banner in this thread's log.
                ErrorLog.WriteToTextFile("==============================================================================", "Category", ThreadName);
                ErrorLog.WriteToTextFile("Thread Name : " + ThreadName + " Code :" + objCategory.CategoryCode + "     Fetch Data", "Category", ThreadName);
                ErrorLog.WriteToTextFile("-------------------------------------------------------------------------------", "Category", ThreadName);
                // offset is reset for every category: null when no limit is configured, otherwise
                // 0, so paging always starts at the first result.
                offset = default(int?);

                if (Limit != null)
                {
                    offset = 0;
                }

                // Index restarts at 1 for categories with XTimes. For others it keeps its old
                // value, which AddProductDetailsByCategoryCode logs but does not use as a limit.
                if (objCategory.XTimes != null)
                {
                    Index = 1;
                }

                // Runs the whole page chain for this category on this thread; it returns when the
                // chain ends.
                AddProductDetailsByCategoryCode(objCategory.CategoryCode, Limit, offset, objCategory.XTimes, Index, ThreadName);

                ErrorLog.WriteToTextFile("Thread Name :" + ThreadName + " " + objCategory.CategoryCode + "     Fetch Data Completed", "Category", ThreadName);
                ErrorLog.WriteToTextFile("==============================================================================", "Category", ThreadName);

                // SysIsFirstTime is written as "False" on the server. IsFirstTime is read again
                // from SystemFlagList before each category, and that list is reloaded by the main
                // timer.
                if (IsFirstTime)
                {
                    SystemFlag objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.Trim().ToLower() == "SysIsFirstTime".ToLower()).FirstOrDefault();
                    if (objSystemFlag != null)
                    {
                        try
                        {
                            int i = 0;
                            MercadoLibre objMercadoLibre = null;
                            do
                            {
                                try
                                {
                                    objMercadoLibre = new MercadoLibre();
                                    objMercadoLibre.Timeout = 3600000;

                                    // The result is discarded; only exceptions count as failures.
                                    Nullable<bool> IsUpdate = objMercadoLibre.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, "False", objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                    objMercadoLibre.Dispose();
                                    objMercadoLibre = null;
                                    i = 0;
                                    IsUpdate = null;
                                }
                                catch (Exception ex)
                                {
                                    i = i + 1;
                                    if (objMercadoLibre != null)
                                    {
                                        objMercadoLibre.Abort();
                                        objMercadoLibre.Dispose();
                                        objMercadoLibre = null;
                                    }
                                    if (i >= MaxRequestCount)
                                    {
                                        AddException("SyncCategoryThread > UpdateSystemFlag > count = " + i, ex, "Category");
                                    }
                                }
                            } while (i != 0 && i < MaxRequestCount);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    objSystemFlag = null;
                }

                // Short pause before the status update.
                Thread.Sleep(200);

                // Finds the entry by exact ThreadName and sets it to Waiting with its URL cleared;
                // CurrentThreadOperation is left as it was.
                ThreadJSON objThreadJSON = objThreadJSONList.Where(x => x.ThreadName == ThreadName).FirstOrDefault();
                if (objThreadJSON != null)
                {
                    objThreadJSON.CurrentStatus = ThreadStatus.Waiting.ToString();
                    objThreadJSON.CurrentUrl = "";
                    int? i = objThreadJSONList.FindIndex(x => x.ThreadName == ThreadName);
                    objThreadJSONList[Convert.ToInt32(i)] = objThreadJSON;
                    i = null;

                    SystemFlag objSystemFlag = null;
                    if (SystemFlagList != null)
                    {
                        if (SystemFlagList.Count > 0)
                        {
                            objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.Trim().ToLower() == "SysNumberOfCategoryThreadJson".ToLower()).FirstOrDefault();
                        }
                    }

                    if (objSystemFlag != null)
                    {
                        // Serialized once, before the retry loop, through ConvertListToJson with
                        // its lock and 200 ms pause.
                        string Json = ConvertListToJson(objThreadJSONList);
                        try
                        {
                            i = 0;
                            MercadoLibre objMercadoLibre = null;
                            do
                            {
                                try
                                {
                                    objMercadoLibre = new MercadoLibre();
                                    objMercadoLibre.Timeout = 3600000;
                                    if (!String.IsNullOrEmpty(Json))
                                    {
                                        objMercadoLibre.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, Json, objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                    }
                                    objMercadoLibre.Dispose();
                                    objMercadoLibre = null;
                                    Json = null;
                                    i = 0;
                                }
                                catch (Exception ex)
                                {
                                    i = i + 1;
                                    if (objMercadoLibre != null)
                                    {
                                        objMercadoLibre.Abort();
                                        objMercadoLibre.Dispose();
                                        objMercadoLibre = null;
                                    }
                                    if (i >= MaxRequestCount)
                                    {
                                        AddException("SyncCategoryThread > UpdateSystemFlag > count = " + i, ex, "Category");
                                    }
                                }
                            } while (i != 0 && i < MaxRequestCount);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                // The worker's pause between jobs. NumberOfTime "30" sleeps 30000 ms, and a null
                // value gives 0. A value Convert.ToInt32 cannot parse, such as "", throws into the
                // catch below and skips the pause.
                Thread.Sleep(Convert.ToInt32(NumberOfTime) * 1000);
            }
            catch (Exception ex)
            {
                AddException("SyncCategoryThread",ex,"Category");
            }
        }

        #endregion
        #endregion

        #region [ Item Main Thread ]

        /// <summary>
        /// Main item tick. It reloads flags, requests the next page of product codes when needed,
        /// and acts on SysItemScheduleRoutineCurrentStatus. Starting or Running creates workers
        /// once the queue has codes; if the queue is empty and no fetch is running, the process
        /// exits. Stopping stops every worker once and exits.
        /// </summary>
        private static void objMainItemTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                System.Timers.Timer timer = (System.Timers.Timer)sender;
                // First tick after 1 ms, every 10 s from here on.
                timer.Interval = 10000;

                // Reloaded each tick so status changes on the server take effect within about 10
                // s.
                LoadSystemFlagList();

                // Paging goes on only until a short or empty page has been seen and while no other
                // fetch is in progress.
                if (!IsFetchItemDetailsCompleted)
                {
                    if (!IsFetchItemData)
                    {
                        // First fetch: the queue does not exist yet, so the first page is
                        // requested from ProductStartIndex 0.
                        if (ObjItemQueue == null)
                        {
                            IsFetchItemData = true;
                            GetItemList(Convert.ToInt32(ProductStartIndex), Convert.ToInt32(ProductEndIndex));
                        }
                        else
                        {
                            // Refill rule: with page size 100 and 40 codes left, the next 100 are
                            // requested from ProductStartIndex. An empty queue is not refilled
                            // here; the worker ticks handle that case.
                            if (ObjItemQueue.Count <= Convert.ToInt32(ProductEndIndex))
                            {
                                if (ObjItemQueue.Count > 0)
                                {
                                    IsFetchItemData = true;
                                    GetItemList(Convert.ToInt32(ProductStartIndex), Convert.ToInt32(ProductEndIndex));
                                }
                            }
                        }
                    }
                }

                // The status flag is looked up after the fetch, so a new page may already be
                // queued when workers are created.
                if (SystemFlagList != null && SystemFlagList.Count > 0)
                {
                    SystemFlag _objSystemFlag = GetSystemFlagByName("SysItemScheduleRoutineCurrentStatus");
                    if (_objSystemFlag.Value.ToString().Trim().ToLower() == ThreadStatus.Starting.ToString().Trim().ToLower() || _objSystemFlag.Value.ToString().Trim().ToLower() == ThreadStatus.Running.ToString().Trim().ToLower())
                    {
                        // The worker list is parsed only while it is still null.
                        if (objItemThreadJSONList == null)
                        {
                            FetchingItemThreads();
                        }

                        // Workers are created once; IsItemThreadRunning blocks later calls.
                        if (objItemThreadJSONList != null && objItemThreadJSONList.Count > 0)
                        {
                            if (!IsItemThreadRunning)
                            {
                                if (ObjItemQueue != null && ObjItemQueue.Count > 0)
                                {
                                    IsItemThreadRunning = true;
                                    GenerateItemThreads();
                                }
                                else if (!IsFetchItemData)
                                {
                                    // Exits when no codes are queued and no fetch is running, for
                                    // example when the first page came back empty.
                                    Environment.Exit(0);
                                }
                            }
                        }
                    }
                    else if (_objSystemFlag.Value.ToString().Trim().ToLower() == ThreadStatus.Stopping.ToString().Trim().ToLower())
                    {
                        // Stop sequence runs once, through IsItemThreadStopRunning, and exits only
                        // when at least one worker exists.
                        if (!IsItemThreadStopRunning)
                        {
                            IsItemThreadStopRunning = true;
                            if (objItemThreadClassList != null)
                            {
                                if (objItemThreadClassList.Count > 0)
                                {
                                    foreach (ThreadClass _objItemThreadClass in objItemThreadClassList)
                                    {
                                        if (_objItemThreadClass != null)
                                        {
                                            StopItemThread(_objItemThreadClass);
                                        }
                                    }
                                    IsItemThreadRunning = false;
                                    Environment.Exit(0);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddException("objMainItemTimer_Elapsed",ex,"Item");
            }
        }

        /// <summary>
        /// Parses SysNumberOfItemThreadJson into objItemThreadJSONList once, the first time the
        /// flag has a non-empty value. This one goes through Common.JsonToObject rather than this
        /// class's JsonToObject.
        /// </summary>
        private static void FetchingItemThreads()
        {
            try
            {
                SystemFlag objSystemFlag = GetSystemFlagByName("SysNumberOfItemThreadJson");
                if (!ItemThreadsGenerated)
                {
                    if (objSystemFlag != null)
                    {
                        if (!String.IsNullOrEmpty(objSystemFlag.Value))
                        {
                            ItemThreadsGenerated = true;
                            Common objCommon = new Common();
                            // A parse error is logged below; ItemThreadsGenerated is already set,
                            // so no second attempt is made.
                            objItemThreadJSONList = (List<ThreadJSON>)objCommon.JsonToObject<List<ThreadJSON>>(objSystemFlag.Value.ToString().Trim());
                            objCommon = null;
                        }
                    }
                }
                objSystemFlag = null;
            }
            catch (Exception ex)
            {
                AddException("FetchingItemThreads",ex,"Item");
            }
        }

        /// <summary>
        /// Item counterpart of GenerateThreads. Each entry whose operation is "Starting" and which
        /// has no busy ThreadClass gets a worker and a 1 ms timer bound to objItemTimer_Elapsed
        /// while codes remain. The list is saved through UpdateSystemFlagItem. When the queue is
        /// empty, the entry is marked Stopped and saved instead.
        /// </summary>
        private static void GenerateItemThreads()
        {
            try
            {
                SystemFlag objSystemFlag = GetSystemFlagByName("SysNumberOfItemThreadJson");
                for (int i = 0; i < objItemThreadJSONList.Count; i++)
                {
                    // Declared inside the loop, so each timer lambda captures its own entry.
                    ThreadJSON objThreadJSON = objItemThreadJSONList[i];

                    if (IsItemThreadIsRunning(objItemThreadJSONList[i]))
                    {
                        if (IsNewItemThread(objItemThreadJSONList[i]))
                        {
                            // The queue is checked per entry; workers met after it empties are
                            // marked Stopped.
                            if (ObjItemQueue.Count > 0)
                            {
                                ErrorLog.WriteToTextFile("thread name  = " + objThreadJSON.ThreadName, "Item", "Item");
                                ThreadClass objItemThreadClass = new ThreadClass();
                                objItemThreadClass.ThreadName = objThreadJSON.ThreadName;
                                objThreadJSON.CurrentStatus = ThreadStatus.Started.ToString();
                                // Timer already running; its first tick comes after about 1 ms.
                                System.Timers.Timer objTimer = CreateTimer(1, true, true);
                                objTimer.Elapsed += new ElapsedEventHandler((sender1, e1) => objItemTimer_Elapsed(sender1, e1, objThreadJSON.ThreadName, objThreadJSON.NumberOfTime, objThreadJSON));
                                objItemThreadClass.ThreadTimer = objTimer;
                                objItemThreadClassList.Add(objItemThreadClass);

                                if (objSystemFlag != null)
                                {
                                    UpdateSystemFlagItem(objSystemFlag);
                                }

                                // Waits 1 to 499 ms between workers.
                                Thread.Sleep(new Random().Next(1,500));
                            }
                            else
                            {
                                // No codes left for this entry, so it is saved as Stopped with URL
                                // and operation cleared.
                                objThreadJSON.CurrentStatus = ThreadStatus.Stopped.ToString();
                                objThreadJSON.CurrentUrl = "";
                                objThreadJSON.CurrentThreadOperation = "";
                                int? j = objItemThreadJSONList.FindIndex(x => x.ThreadName == objThreadJSON.ThreadName);
                                objItemThreadJSONList[Convert.ToInt32(j)] = objThreadJSON;
                                j = null;

                                if (objSystemFlag != null)
                                {
                                    j = 0;
                                    MercadoLibre objMercadoLibre = null;
                                    do
                                    {
                                        try
                                        {
                                            objMercadoLibre = new MercadoLibre();
                                            objMercadoLibre.Timeout = 3600000;
                                            String Json = "";
                                            ItemApi objItemApi = new ItemApi();
                                            // Serializes a shallow copy of the list, through
                                            // ItemApi.ConvertListToJson1.
                                            Json = objItemApi.ConvertListToJson1(objItemThreadJSONList.Select(x=>x).ToList<ThreadJSON>());
                                            objItemApi = null;
                                            if (!String.IsNullOrEmpty(Json))
                                            {
                                                objMercadoLibre.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, Json, objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                            }
                                            Json = null;
                                            objMercadoLibre.Dispose();
                                            objMercadoLibre = null;
                                            j = 0;
                                        }
                                        catch (Exception ex)
                                        {
                                            j = j + 1;
                                            if (objMercadoLibre != null)
                                            {
                                                objMercadoLibre.Abort();
                                                objMercadoLibre.Dispose();
                                                objMercadoLibre = null;
                                            }
                                            if (j >= MaxRequestCount)
                                            {
                                                AddException("GenerateItemThreads > UpdateSystemFlag > count = " + j, ex, "Item");
                                            }
                                        }
                                    } while (j != 0 && j < MaxRequestCount);
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddException("GenerateItemThreads",ex,"Item");
            }
        }

        /// <summary>
        /// True only when the entry's CurrentThreadOperation is "Starting", compared after trimming
        /// and ignoring case; this gates worker creation in item mode.
        /// </summary>
        private static bool IsItemThreadIsRunning(ThreadJSON objThreadJSON)
        {
            try
            {
                if (!String.IsNullOrEmpty(objThreadJSON.CurrentThreadOperation))
                {
                    if (objThreadJSON.CurrentThreadOperation.ToString().Trim().ToLower() == ThreadStatus.Starting.ToString().Trim().ToLower())
                    {
                        if (objItemThreadClassList != null)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                AddException("IsItemThreadIsRunning",ex,"Item");
                return false;
            }
        }

        /// <summary>
        /// Returns false, and marks the item worker and its entry Running, when a ThreadClass with
        /// that name already has a Thread. The list is then saved through
        /// ItemApi.ConvertListToJson1. Returns true otherwise, and false on exceptions.
        /// </summary>
        private static bool IsNewItemThread(ThreadJSON objThreadJSON)
        {
            bool IsNew = true;
            try
            {
                ThreadClass objItemThreadClass = null;
                if (objItemThreadClassList != null)
                {
                    if (objItemThreadClassList.Count > 0)
                    {
                        objItemThreadClass = objItemThreadClassList.Where(x => x.ThreadName.ToString().Trim().ToLower() == objThreadJSON.ThreadName.ToString().Trim().ToLower()).FirstOrDefault();
                        if (objItemThreadClass != null)
                        {
                            if (objItemThreadClass.Thread != null)
                            {
                                objItemThreadClass.CurrentStatus = ThreadStatus.Running.ToString();
                                objThreadJSON.CurrentStatus = ThreadStatus.Running.ToString();
                                IsNew = false;

                                SystemFlag objSystemFlag = GetSystemFlagByName("SysNumberOfItemThreadJson");
                                if (objSystemFlag != null)
                                {
                                    int i = 0;
                                    MercadoLibre objMercadoLibre = null;
                                    do
                                    {
                                        try
                                        {
                                            objMercadoLibre = new MercadoLibre();
                                            objMercadoLibre.Timeout = 3600000;
                                            String Json = "";
                                            ItemApi objItemApi = new ItemApi();
                                            // Unlike the other item paths, this serialization
                                            // takes no lock on the list.
                                            Json = objItemApi.ConvertListToJson1(objItemThreadJSONList);
                                            objItemApi = null;


                                            if (!String.IsNullOrEmpty(Json))
                                            {
                                                objMercadoLibre.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, Json, objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                            }
                                            objMercadoLibre.Dispose();
                                            objMercadoLibre = null;
                                            Json = null;
                                            i = 0;
                                        }
                                        catch (Exception ex)
                                        {
                                            i = i + 1;
                                            if (objMercadoLibre != null)
                                            {
                                                objMercadoLibre.Abort();
                                                objMercadoLibre.Dispose();
                                                objMercadoLibre = null;
                                            }
                                            if (i >= MaxRequestCount)
                                            {
                                                AddException("IsNewItemThread > UpdateSystemFlag > count = " + i, ex, "Item");
                                            }
                                        }
                                    } while (i != 0 && i < MaxRequestCount);
                                }
                            }
                        }
                    }
                }
                return IsNew;
            }
            catch (Exception ex)
            {
                AddException("IsNewItemThread",ex,"Item");
                return false;
            }
        }

        /// <summary>
        /// Per-worker item tick. Like the category tick, it stops its timer, clears a finished
        /// Thread, saves the Stopped status and may start the next job. When the queue is empty,
        /// paging has finished or is not running, and no worker holds a Thread, it asks for product
        /// codes again from index 0. If that adds codes, every worker's timer is restarted; if not
        /// and paging is complete, the process exits.
        /// </summary>
        private static void objItemTimer_Elapsed(object sender1, System.Timers.ElapsedEventArgs e1, string _ThreadName, string _NumberOfTime, ThreadJSON objThreadJSON)
        {
            System.Timers.Timer objTimer = (System.Timers.Timer)sender1;
            // Interval set before Stop, so the next Start waits 500 ms.
            objTimer.Interval = 500;
            objTimer.Stop();
            try
            {
                if (objTimer != null)
                {
                    bool IsThreadStop = false;
                    SystemFlag _objSystemFlag = null;

                    #region [ Update Item Thread Status ]
                    if (SystemFlagList != null)
                    {
                        if (SystemFlagList.Count > 0)
                        {
                            _objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.Trim().ToLower() == "SysNumberOfItemThreadJson".ToLower()).FirstOrDefault();
                        }
                    }

                    if (objItemThreadClassList != null)
                    {
                        if (objItemThreadClassList.Count > 0)
                        {
                            ThreadClass objItemThreadClass = objItemThreadClassList.Where(x => x.ThreadName.ToString().Trim().ToLower() == _ThreadName.ToString().Trim().ToLower()).FirstOrDefault();
                            if (objItemThreadClass != null)
                            {
                                if (objItemThreadClass.Thread != null)
                                {
                                    // A finished job thread is cleared so the worker can take
                                    // another product code.
                                    if (!objItemThreadClass.Thread.IsAlive)
                                    {
                                        objItemThreadClass.Thread = null;
                                        objItemThreadClass.CurrentStatus = ThreadStatus.Stopped.ToString();
                                        objThreadJSON.CurrentStatus = ThreadStatus.Stopped.ToString();
                                        // Here URL and operation are reset to a single space
                                        // rather than an empty string.
                                        objThreadJSON.CurrentUrl = " ";
                                        objThreadJSON.CurrentThreadOperation = " ";
                                        int? i = objItemThreadJSONList.FindIndex(x => x.ThreadName == objThreadJSON.ThreadName);
                                        lock (objItemThreadJSONList)
                                        {
                                            objItemThreadJSONList[Convert.ToInt32(i)] = objThreadJSON;
                                        }
                                        i = null;
                                        if (_objSystemFlag != null)
                                        {
                                            String Json = "";
                                            // The list is locked while the copy is serialized, so
                                            // no job thread changes it meanwhile.
                                            lock (objItemThreadJSONList)
                                            {
                                                ItemApi objItemApi = new ItemApi();
                                                // ConvertListToJson2 receives a shallow copy of the
                                                // list.
                                                Json = objItemApi.ConvertListToJson2(objItemThreadJSONList.Select(x => x).ToList<ThreadJSON>());
                                                objItemApi = null;
                                            }

                                            if (!String.IsNullOrEmpty(Json))
                                            {
                                                _objSystemFlag.Value = Json;
                                                // The new JSON is placed in the cached flag's Value,
                                                // and UpdateSystemFlagValue saves it one save at a
                                                // time.
                                                UpdateSystemFlagValue(_objSystemFlag);
                                                Json = null;
                                            }
                                        }
                                        // The finished worker may now start another job.
                                        IsThreadStop = true;
                                    }
                                }
                                else
                                {
                                    // A worker that never had a Thread may start its first job.
                                    IsThreadStop = true;
                                }
                            }

                            if (IsThreadStop)
                            {
                                // With codes still queued, the tick goes straight to
                                // CreateItemThread below.
                                if (ObjItemQueue != null)
                                {
                                    if (ObjItemQueue.Count <= 0)
                                    {
                                        // Refetching is considered only when paging has finished
                                        // or no fetch is running.
                                        if (IsFetchItemDetailsCompleted || !IsFetchItemData)
                                        {
                                            IsThreadStop = false;
                                            // Refetching waits until no item worker holds a
                                            // Thread.
                                            if (objItemThreadClassList.Where(x => x.Thread != null).ToList().Count <= 0)
                                            {
                                                // Paging restarts at index 0 with the current page
                                                // size; GetItemList then sets ProductStartIndex to
                                                // that page size.
                                                GetItemList(0, Convert.ToInt32(ProductEndIndex));
                                                if (ObjItemQueue != null)
                                                {
                                                    // An empty result, with paging marked complete, ends
                                                    // the process.
                                                    if (ObjItemQueue.Count <= 0)
                                                    {
                                                        if (IsFetchItemDetailsCompleted)
                                                        {
                                                            IsThreadStop = false;
                                                            if (objItemThreadClassList.Where(x => x.Thread != null).ToList().Count <= 0)
                                                            {
                                                                IsItemThreadRunning = false;
                                                                Environment.Exit(0);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Every worker's timer, this one included, is
                                                        // restarted so each picks up a code 500 ms later.
                                                        // This tick itself starts no job because
                                                        // IsThreadStop is false.
                                                        foreach (ThreadClass _objItemThreadClass in objItemThreadClassList)
                                                        {
                                                            _objItemThreadClass.ThreadTimer.Start();
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }


                            }
                        }
                    }
                    #endregion

                    // Set only when the worker is free and the queue was not empty.
                    if (IsThreadStop)
                    {
                        // Locks the worker list around thread creation.
                        lock (objItemThreadClassList)
                        {
                            CreateItemThread(_ThreadName, _NumberOfTime, objThreadJSON, objTimer);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Restarts the timer so the worker tries again 500 ms later.
                objTimer.Start();
                AddException("objItemTimer_Elapsed",ex,"Item");
            }
        }

        #region [ CreateItemThread Methods ]

        /// <summary>
        /// Flag checked beside the monitor on _ThisItemLock and cleared in CreateItemThread's
        /// finally block.
        /// </summary>
        private static bool IsLockItemThread = false;
        /// <summary>
        /// Object used only as the monitor target for CreateItemThread.
        /// </summary>
        private static ThreadClass _ThisItemLock = new ThreadClass();
        /// <summary>
        /// True while GetItemList is enqueuing a page; CreateItemThread does nothing during that
        /// time.
        /// </summary>
        private static bool IsFillItemQueue = false;

        /// <summary>
        /// Starts one background thread for the next product code, unless a queue fill is in
        /// progress, the worker already has a Thread or the queue is empty. The thread runs
        /// StartItemSyncing and then CompleteItemThread, which restarts the worker's timer. The
        /// Thread is stored before Start, so the worker counts as busy from that point. Exceptions
        /// are logged and restart the timer.
        /// </summary>
        private static void CreateItemThread(string _ThreadName, string _NumberOfTime, ThreadJSON objThreadJSON, System.Timers.Timer objTimer)
        {
            try
            {
                // While a page is being enqueued, nothing is dequeued.
                if (!IsFillItemQueue)
                {
                    // The TryEnter result is not checked; IsLockItemThread decides whether the
                    // body runs.
                    Monitor.TryEnter(_ThisItemLock);
                    try
                    {
                        if (!IsLockItemThread)
                        {
                            IsLockItemThread = true;

                            ThreadClass objItemThreadClass = objItemThreadClassList.Where(x => x.ThreadName.ToString().Trim().ToLower() == _ThreadName.ToString().Trim().ToLower()).FirstOrDefault();
                            // The finally block still runs on this early return and releases the
                            // monitor and the flag.
                            if (objItemThreadClass.Thread != null || ObjItemQueue.Count <= 0)
                            {
                                return;
                            }
                            // One product code per job.
                            ProductCodeClass objProductCodeClass = ObjItemQueue.Dequeue();
                            // The delegate captures the dequeued code. CompleteItemThread runs
                            // after StartItemSyncing returns, whether or not it caught an
                            // exception.
                            Thread thread = new Thread(delegate() { StartItemSyncing(_ThreadName, _NumberOfTime, objProductCodeClass, objThreadJSON); CompleteItemThread(objTimer); });
                            thread.IsBackground = true;
                            thread.Name = _ThreadName;
                            objItemThreadClass.Thread = thread;
                            thread.Start();
                            ErrorLog.WriteToTextFile("Thread Name : " + _ThreadName, "Item", _ThreadName);
                        }
                    }
                    catch (Exception ex)
                    {
                        AddException("CreateItemThread",ex,"Item");
                        objTimer.Start();
                    }
                    finally
                    {
                        Monitor.Exit(_ThisItemLock);
                        IsLockItemThread = false;
                    }
                }
            }
            catch (Exception ex)
            {
                AddException("CreateItemThread",ex,"Item");
                objTimer.Start();
            }
        }

        #endregion

        #region [ CompleteItemThread Methods ]

        /// <summary>
        /// Last step of each item job thread; restarting the timer schedules the worker's next tick
        /// 500 ms later. Errors are ignored.
        /// </summary>
        private static void CompleteItemThread(System.Timers.Timer objTimer)
        {
            try
            {
                if (objTimer != null)
                {
                    objTimer.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region [ StartItemSyncing Methods ]

        /// <summary>
        /// Marks the item worker Running on a URL built from Common.ApiUrl and the product code. It
        /// saves the worker list with retries, serializing under the list's lock through
        /// ItemApi.ConvertListToJson1, and then runs SyncItemThread. Exceptions are logged.
        /// </summary>
        private static void StartItemSyncing(string ThreadName, string NumberOfTime, ProductCodeClass objProductCodeClass, ThreadJSON objThreadJSON)
        {
            try
            {
                SystemFlag objSystemFlag = null;
                if (SystemFlagList != null)
                {
                    if (SystemFlagList.Count > 0)
                    {
                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.Trim().ToLower() == "SysNumberOfItemThreadJson".ToLower()).FirstOrDefault();
                    }
                }

                if (objItemThreadClassList != null)
                {
                    if (objItemThreadClassList.Count > 0)
                    {
                        ThreadClass objItemThreadClass = objItemThreadClassList.Where(x => x.ThreadName.ToString().Trim().ToLower() == ThreadName.ToString().Trim().ToLower()).FirstOrDefault();
                        if (objItemThreadClass != null)
                        {
                            // The same URL text is stored on the ThreadClass and the ThreadJSON
                            // entry.
                            objItemThreadClass.CurrentURL = Common.ApiUrl + "/items/" + objProductCodeClass.ProductCode;

                            ErrorLog.WriteToTextFile("Call Thread Name : " + ThreadName + " Item Code :" + objProductCodeClass.ProductCode + "     Fetch Data", "Item", ThreadName);
                            objItemThreadClass.CurrentStatus = ThreadStatus.Running.ToString();
                            objThreadJSON.CurrentStatus = ThreadStatus.Running.ToString();
                            objThreadJSON.CurrentUrl = Common.ApiUrl + "/items/" + objProductCodeClass.ProductCode;
                            int? i = objItemThreadJSONList.FindIndex(x => x.ThreadName == objThreadJSON.ThreadName);
                            objItemThreadJSONList[Convert.ToInt32(i)] = objThreadJSON;
                            i = null;
                            if (objSystemFlag != null)
                            {
                                i = 0;
                                MercadoLibre objMercadoLibre = null;
                                do
                                {
                                    try
                                    {
                                        // A client is created only when none exists; after a
                                        // failed attempt it is nulled, so every retry uses a new
                                        // one.
                                        if (objMercadoLibre == null)
                                        {
                                            objMercadoLibre = new MercadoLibre();
                                            objMercadoLibre.Timeout = 3600000;
                                        }
                                        string Json = "";

                                        // Locks the worker list while serializing it, so
                                        // concurrent job threads do not change it
                                        // mid-serialization.
                                        lock (objItemThreadJSONList)
                                        {
                                            ItemApi objItemApi = new ItemApi();
                                            Json = objItemApi.ConvertListToJson1(objItemThreadJSONList);
                                            objItemApi = null;
                                        }
                                        


                                        if (!String.IsNullOrEmpty(Json))
                                        {
                                            objMercadoLibre.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, Json, objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                            Json = null;
                                        }
                                        objMercadoLibre.Dispose();
                                        objMercadoLibre = null;

                                        i = 0;
                                    }
                                    catch (Exception ex)
                                    {
                                        i = i + 1;
                                        if (objMercadoLibre != null)
                                        {
                                            objMercadoLibre.Abort();
                                            objMercadoLibre.Dispose();
                                            objMercadoLibre = null;
                                        }
                                        if (i >= MaxRequestCount)
                                        {
                                            AddException("StartItemSyncing > UpdateSystemFlag > count = " + i, ex, "Item");
                                        }
                                    }
                                } while (i != 0 && i < MaxRequestCount);
                            }

                            ErrorLog.WriteToTextFile("Start Thread Name : " + ThreadName + " Item Code :" + objProductCodeClass.ProductCode + "     Fetch Data", "Item", ThreadName);
                        }
                    }
                }

                // The fetch and store run on this job thread after the status save.
                if (objProductCodeClass != null)
                {
                    SyncItemThread(objProductCodeClass, ThreadName, NumberOfTime);
                }

            }
            catch (Exception ex)
            {
                AddException("StartItemSyncing",ex,"Item");
            }

        }

        #endregion

        #region [ SyncItemThread Methods to fill record ]

        /// <summary>
        /// Fetches one item by its trimmed product code through ItemApi and converts it to a
        /// Product. If it names a parent, the parent is added too. The products go to
        /// AddItemDetails and the outcome is logged; then the worker is marked Waiting, the list
        /// saved, and the thread sleeps NumberOfTime seconds. A null item or Product skips the
        /// database write but not the status update and the sleep.
        /// </summary>
        private static void SyncItemThread(ProductCodeClass ObjProductCodeClass, string ThreadName = null, string NumberOfTime = null)
        {
            try
            {
                ErrorLog.WriteToTextFile("==============================================================================", "Item", ThreadName);
                ErrorLog.WriteToTextFile("Thread Name : " + ThreadName + " Item Code :" + ObjProductCodeClass.ProductCode + "     Fetch Data", "Item", ThreadName);
                ErrorLog.WriteToTextFile("-------------------------------------------------------------------------------", "Item", ThreadName);

                // The product code is trimmed before the lookup; the logs show it untrimmed.
                String Id = ObjProductCodeClass.ProductCode.Trim();
                ItemApi objItemApi = new ItemApi();
                // MaxRequestCount is handed to ItemApi for its calls; a null result skips the
                // write.
                Item objItem = objItemApi.GetItemDetailsByItemID(Id, MaxRequestCount);
                objItemApi = null;
                Id = null;

                ErrorLog.WriteToTextFile("==============================================================================", "Item", ThreadName);
                ErrorLog.WriteToTextFile("Thread Name : " + ThreadName + " Item Code :" + ObjProductCodeClass.ProductCode + "     Get Data From API", "Item", ThreadName);
                ErrorLog.WriteToTextFile("-------------------------------------------------------------------------------", "Item", ThreadName);
                // No item: nothing is written, but the worker status is still saved below.
                if (objItem != null)
                {
                    ItemApi objItemApi1 = new ItemApi();
                    // This conversion uses ItemApi's GetProductByItem, not the one in this class.
                    Product objProduct = objItemApi1.GetProductByItem(objItem, "Item");
                    objItemApi1 = null;

                    if (objProduct != null)
                    {
                        List<Product> ObjProductList = new List<Product>();

                        #region [ Check parent item id ]
                        // With a parent id: if CheckProductExistsByProductCode returns true, the
                        // parent item is fetched, given ParentProductID "-1" and sent before the
                        // child, which keeps its own ParentProductID. If it returns false, the
                        // child is sent alone with ParentProductID "-1". If the parent cannot be
                        // fetched or converted, the list stays empty and an empty array is sent.
                        if (!String.IsNullOrEmpty(objProduct.ParentProductID))
                        {
                            MercadoLibre objMercadoLibre = new MercadoLibre();
                            objMercadoLibre.Timeout = 3600000;
                            // A single call without retries; an exception here goes to the
                            // method's outer catch and skips the write.
                            if (objMercadoLibre.CheckProductExistsByProductCode(objProduct.ParentProductID))
                            {
                                ItemApi objItemApi2 = new ItemApi();
                                Item objParentItem = objItemApi2.GetItemDetailsByItemID(objProduct.ParentProductID, MaxRequestCount);
                                objItemApi2 = null;

                                if (objParentItem != null)
                                {
                                    ItemApi objItemApi3 = new ItemApi();
                                    Product objParentProduct = objItemApi3.GetProductByItem(objParentItem, "Item");
                                    objItemApi3 = null;
                                    if (objParentProduct != null)
                                    {
                                        // "-1" marks the product as having no parent in what is
                                        // sent to AddItemDetails.
                                        objParentProduct.ParentProductID = "-1";
                                        ObjProductList.Add(objParentProduct);
                                        ObjProductList.Add(objProduct);
                                    }
                                    objParentProduct = null;
                                }
                                objParentItem = null;

                            }
                            else
                            {
                                // The parent check returned false, so the child is sent with "-1"
                                // in place of its parent id.
                                objProduct.ParentProductID = "-1";
                                ObjProductList.Add(objProduct);
                            }
                            try
                            {
                                if (objMercadoLibre != null)
                                {
                                    objMercadoLibre.Dispose();
                                    objMercadoLibre = null;
                                }
                            }
                            catch (Exception) { }
                        }
                        else
                        {
                            // No parent id at all: the product is sent with "-1".
                            objProduct.ParentProductID = "-1";
                            ObjProductList.Add(objProduct);
                        }
                        #endregion

                        // Locking ObjItemQueue makes item writes run one at a time across workers;
                        // the whole retry loop runs inside the lock.
                        lock (ObjItemQueue)
                        {
                            JavaScriptSerializer serializer = new JavaScriptSerializer();
                            // The product list, with the parent first when present, is sent as one
                            // JSON array.
                            String ProductJson = serializer.Serialize(ObjProductList);
                            serializer = null;
                            ObjProductList = null;

                            int i = 0;
                            MercadoLibre objMercadoLibre = null;
                            // isAdded starts false. Convert.ToBoolean turns a null result into
                            // false, so a null, a false or five failed attempts all log "Untracked
                            // Error".
                            Nullable<bool> isAdded = false;
                            do
                            {
                                try
                                {
                                    objMercadoLibre = new MercadoLibre();
                                    objMercadoLibre.Timeout = 3600000;
                                    // A fresh client for every attempt; it is disposed after a
                                    // successful call.
                                    isAdded = objMercadoLibre.AddItemDetails(ProductJson);
                                   
                                    objMercadoLibre.Dispose();
                                    objMercadoLibre = null;
                                    ProductJson = null;
                                    i = 0;
                                }
                                catch (Exception ex)
                                {
                                    i = i + 1;
                                    objMercadoLibre.Abort();
                                    objMercadoLibre.Dispose();
                                    objMercadoLibre = null;
                                    if (i >= MaxRequestCount)
                                    {
                                        AddException("SyncItemThread > AddItemDetails Count = " + i, ex, "Item");
                                        ErrorLog.WriteDataExtractionErrorLog("SyncItemThread > AddItemDetails", ex.Message.ToString(), "Item");
                                    }
                                }
                            } while (i != 0 && i < MaxRequestCount);

                            // Outcome line in the thread's log, keyed by the product code.
                            if (Convert.ToBoolean(isAdded))
                            {
                                ErrorLog.WriteToTextFile("Thread Name : " + ThreadName + " Item Code :" + ObjProductCodeClass.ProductCode + " Update item detail successfully.", "Item", ThreadName);
                                ErrorLog.WriteToTextFile("-------------------------------------------------------------------------------", "Item", ThreadName);
                            }
                            else
                            {
                                // Also written when all attempts failed; the exception itself was
                                // logged separately.
                                ErrorLog.WriteToTextFile("Thread Name : " + ThreadName + " Item Code :" + ObjProductCodeClass.ProductCode + "  Untracked Error.", "Item", ThreadName);
                                ErrorLog.WriteToTextFile("-------------------------------------------------------------------------------", "Item", ThreadName);
                            }

                            isAdded = null;
                        }



                    }
                    objProduct = null;
                }
                objItem = null;

                ErrorLog.WriteToTextFile("==============================================================================", "Item", ThreadName);

                #region [ Update System Flag ]
                // Two-second pause before the status update.
                Thread.Sleep(2000);

                // Finds the worker's entry by exact name and sets it to Waiting with its URL
                // cleared.
                ThreadJSON objThreadJSON = objItemThreadJSONList.Where(x => x.ThreadName == ThreadName).FirstOrDefault();
                if (objThreadJSON != null)
                {
                    objThreadJSON.CurrentStatus = ThreadStatus.Waiting.ToString();
                    objThreadJSON.CurrentUrl = "";
                    // The store back into the list is done under the list's lock, and any error
                    // there is ignored.
                    lock (objItemThreadJSONList)
                    {
                        try
                        {
                            int? i = objItemThreadJSONList.FindIndex(x => x.ThreadName == ThreadName);
                            objItemThreadJSONList[Convert.ToInt32(i)] = objThreadJSON;
                            i = null;
                        }
                        catch (Exception)
                        {
                        }
                    }

                    SystemFlag objSystemFlag = null;
                    if (SystemFlagList != null)
                    {
                        if (SystemFlagList.Count > 0)
                        {
                            objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.Trim().ToLower() == "SysNumberOfItemThreadJson".ToLower()).FirstOrDefault();
                        }
                    }

                    if (objSystemFlag != null)
                    {
                        string Json = "";

                        // Serializes a shallow copy under the list's lock, through
                        // ItemApi.ConvertListToJson3.
                        lock (objItemThreadJSONList)
                        {
                            ItemApi objItemApi4 = new ItemApi();
                            Json = objItemApi4.ConvertListToJson3(objItemThreadJSONList.Select(x => x).ToList<ThreadJSON>());
                            objItemApi4 = null;
                        }

                        // An empty serialization skips the save entirely.
                        if (!String.IsNullOrEmpty(Json))
                        {
                            int i = 0;
                            MercadoLibre objMercadoLibre = null;
                            do
                            {
                                try
                                {
                                    objMercadoLibre = new MercadoLibre();
                                    objMercadoLibre.Timeout = 3600000;
                                    objMercadoLibre.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, Json, objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                    objMercadoLibre.Dispose();
                                    objMercadoLibre = null;
                                    Json = null;
                                    i = 0;
                                }
                                catch (Exception ex)
                                {
                                    i = i + 1;
                                    if (objMercadoLibre != null)
                                    {
                                        objMercadoLibre.Abort();
                                        objMercadoLibre.Dispose();
                                        objMercadoLibre = null;
                                    }
                                    if (i >= MaxRequestCount)
                                    {
                                        AddException("SyncItemThread > UpdateSystemFlag > count = " + i, ex, "Item");
                                    }
                                }
                            } while (i != 0 && i < MaxRequestCount);
                        }
                    }
                }



                #endregion

                // Pause between jobs: NumberOfTime "30" sleeps 30 s, and a null value gives no
                // pause. The worker's timer restarts only after this returns.
                Thread.Sleep(Convert.ToInt32(NumberOfTime) * 1000);
            }
            catch (Exception ex)
            {
                AddException("SyncItemThread",ex,"Item");
            }
        }

        #endregion

        #region [ StopItemThread Methods ]

        /// <summary>
        /// Item counterpart of StopThread. It drops the Thread reference without interrupting the
        /// thread, stops and disposes the timer after a 1 s pause, marks the entry Stopped and
        /// saves the list when something was cleared.
        /// </summary>
        private static void StopItemThread(ThreadClass objItemThreadClass)
        {
            try
            {
                bool IsSet = false;
                ThreadJSON objThreadJSONTemp = null;
                if (objItemThreadJSONList != null)
                {
                    if (objItemThreadJSONList.Count > 0)
                    {
                        objThreadJSONTemp = objItemThreadJSONList.Where(x => x.ThreadName.ToString().Trim().ToLower() == objItemThreadClass.ThreadName.ToString().Trim().ToLower()).FirstOrDefault();
                    }
                }

                if (objItemThreadClass != null)
                {
                    if (objItemThreadClass.Thread != null)
                    {
                        // Only the reference is cleared; a job already running goes on until the
                        // process exits.
                        objItemThreadClass.Thread = null;
                        IsSet = true;
                    }

                    // Stop, Close and Enabled = false halt further ticks before the timer is
                    // disposed.
                    if (objItemThreadClass.ThreadTimer != null)
                    {
                        objItemThreadClass.ThreadTimer.Stop();
                        objItemThreadClass.ThreadTimer.Close();
                        objItemThreadClass.ThreadTimer.Enabled = false;
                        Thread.Sleep(1000);
                        objItemThreadClass.ThreadTimer.Elapsed -= new ElapsedEventHandler((sender1, e1) => objItemTimer_Elapsed(sender1, e1, objThreadJSONTemp.ThreadName, objThreadJSONTemp.NumberOfTime, objThreadJSONTemp));
                        objItemThreadClass.ThreadTimer.Dispose();
                        objItemThreadClass.ThreadTimer = null;
                        IsSet = true;
                    }

                    // No save when the worker had neither a Thread nor a timer.
                    if (IsSet)
                    {
                        if (objThreadJSONTemp != null)
                        {
                            objThreadJSONTemp.CurrentStatus = ThreadStatus.Stopped.ToString();
                            objThreadJSONTemp.CurrentUrl = "";
                            objThreadJSONTemp.CurrentThreadOperation = "";
                        }

                        SystemFlag objSystemFlag = GetSystemFlagByName("SysNumberOfItemThreadJson");
                        if (objSystemFlag != null)
                        {
                            string Json = "";

                            lock (objItemThreadJSONList)
                            {
                                // Uses the category serializer ConvertListToJson, with its 200 ms
                                // pause, under the item list's lock.
                                Json = ConvertListToJson(objItemThreadJSONList);
                            }


                            // An empty serialization skips the save.
                            if (!String.IsNullOrEmpty(Json))
                            {
                                #region [ Stop Thread ]
                                int i = 0;
                                MercadoLibre objMercadoLibre = null;
                                do
                                {
                                    try
                                    {
                                        objMercadoLibre = new MercadoLibre();
                                        objMercadoLibre.Timeout = 3600000;
                                       
                                        objMercadoLibre.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, Json, objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                        objMercadoLibre.Dispose();

                                        i = 0;
                                    }
                                    catch (Exception ex)
                                    {
                                        i = i + 1;
                                        objMercadoLibre.Abort();
                                        objMercadoLibre.Dispose();
                                        objMercadoLibre = null;
                                        if (i >= MaxRequestCount)
                                        {
                                            AddException("StopItemThread > UpdateSystemFlag > count = " + i, ex, "Item");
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
                AddException("StopItemThread",ex,"Item");
            }
        }

        #endregion
        #endregion

        #region [ Item Fetch Methods ]

        /// <summary>
        /// Fetches product codes from StartIndex, with EndIndex as the page size, retrying up to
        /// MaxRequestCount times, and appends them to ObjItemQueue. The queue is created on the
        /// first page. An empty or failed response changes neither the queue nor the paging fields.
        /// IsFetchItemData is cleared at the end and on error, so the main timer may fetch again.
        /// </summary>
        private static void GetItemList(int StartIndex, int EndIndex)
        {
            try
            {
                string Json = "";
                // Failure counter for the retry loop; a success resets it to 0 and ends the loop.
                int? i = 0;
                MercadoLibre objMercadoLibre = null;
                do
                {
                    try
                    {
                        objMercadoLibre = new MercadoLibre();
                        objMercadoLibre.Timeout = 3600000;
                        // Both bounds are sent as strings; EndIndex is used by this class as the
                        // page size.
                        Json = objMercadoLibre.GetProductCodes(StartIndex.ToString(), EndIndex.ToString());
                        objMercadoLibre.Dispose();
                        objMercadoLibre = null;
                        i = 0;
                    }
                    catch (Exception ex)
                    {
                        i = i + 1;
                        if (objMercadoLibre != null)
                        {
                            objMercadoLibre.Abort();
                            objMercadoLibre.Dispose();
                            objMercadoLibre = null;
                        }

                        if (i >= MaxRequestCount)
                        {
                            AddException("GetItemList > GetProductCodes > count = " + i, ex, "Item");
                        }
                    }
                } while (i != 0 && i < MaxRequestCount);
                i = default(int?);

                // Nothing is queued when every attempt failed or the reply was empty.
                if (!String.IsNullOrEmpty(Json))
                {
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    List<ProductCodeClass> ObjProductCodeClass = serializer.Deserialize<List<ProductCodeClass>>(Json);
                    serializer = null;
                    if (ObjProductCodeClass != null)
                    {
                        if (ObjProductCodeClass.Count > 0)
                        {
                            // IsFillItemQueue is set during the enqueue so CreateItemThread holds
                            // off. If it is already set, this page is not queued but the paging
                            // fields below are still updated.
                            if (!IsFillItemQueue)
                            {
                                IsFillItemQueue = true;
                                // The first page creates the queue from the list in received
                                // order.
                                if (ObjItemQueue == null)
                                {
                                    ObjItemQueue = new Queue<ProductCodeClass>(ObjProductCodeClass);
                                    IsFillItemQueue = false;
                                }
                                else
                                {
                                    // Later pages are appended after the codes still waiting.
                                    ObjProductCodeClass.ForEach(x => ObjItemQueue.Enqueue(x));
                                    IsFillItemQueue = false;
                                }
                            }

                            // Page size 100, StartIndex 200: the next start becomes 300.
                            ProductStartIndex = StartIndex + EndIndex;
                            // A short page ends paging: 37 codes for a page size of 100 sets
                            // IsFetchItemDetailsCompleted.
                            if (ObjProductCodeClass.Count < EndIndex)
                            {
                                IsFetchItemDetailsCompleted = true;
                            }
                            else
                            {
                                IsFetchItemDetailsCompleted = false;
                            }
                            // Keeps the last page received.
                            ProductCodeList = ObjProductCodeClass;
                        }
                        else
                        {
                            // An empty page also marks paging as finished.
                            IsFetchItemDetailsCompleted = true;
                        }
                    }
                    else
                    {
                        IsFetchItemDetailsCompleted = true;
                    }
                    ObjProductCodeClass = null;
                }
                Json = null;
                // Cleared only after the queue and paging fields are updated, so the main timer
                // does not fetch again before then.
                IsFetchItemData = false;
            }
            catch (Exception ex)
            {
                // Both flags are cleared on error, so neither queue filling nor fetching stays
                // blocked.
                IsFillItemQueue = false;
                IsFetchItemData = false;
                AddException("GetItemList",ex,"Item");
            }
        }

        #endregion

        #region [ Seller Main Thread ]

        /// <summary>
        /// Main seller tick. It reloads flags, requests the next page of seller codes by the same
        /// rules as items, and acts on SysSellerScheduleRoutineCurrentStatus. Starting or Running
        /// creates the workers once codes are queued, and exits when none are queued and no fetch
        /// is running. Stopping stops every worker once and exits.
        /// </summary>
        private static void objMainSellerTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                System.Timers.Timer timer = (System.Timers.Timer)sender;
                // First tick after 1 ms, then every 10 s.
                timer.Interval = 10000;

                LoadSystemFlagList();

                // Paging continues until a short or empty page, and only while no fetch is
                // running.
                if (!IsFetchSellerDetailsCompleted)
                {
                    if (!IsFetchSellerData)
                    {

                        // First fetch, from SellerStartIndex 0.
                        if (ObjSellerQueue == null)
                        {
                            IsFetchSellerData = true;
                            GetSellerList(Convert.ToInt32(SellerStartIndex), Convert.ToInt32(SellerEndIndex));
                        }
                        else
                        {
                            // Refill when between 1 and SellerEndIndex codes remain; an empty
                            // queue is handled by the worker ticks.
                            if (ObjSellerQueue.Count <= Convert.ToInt32(SellerEndIndex))
                            {
                                if (ObjSellerQueue.Count > 0)
                                {
                                    IsFetchSellerData = true;
                                    GetSellerList(Convert.ToInt32(SellerStartIndex), Convert.ToInt32(SellerEndIndex));
                                }
                            }
                        }
                    }
                }

                // Unlike item mode, the worker list is checked before the status flag is read.
                if (SystemFlagList != null && SystemFlagList.Count > 0)
                {
                    // Runs every tick but parses only once.
                    FetchingSellerThreads();
                    if (objSellerThreadJSONList != null && objSellerThreadJSONList.Count > 0)
                    {
                        // A missing status flag throws on the next line and is logged by the
                        // catch.
                        SystemFlag _objSystemFlag = GetSystemFlagByName("SysSellerScheduleRoutineCurrentStatus");
                        if (_objSystemFlag.Value.ToString().Trim().ToLower() == ThreadStatus.Starting.ToString().Trim().ToLower() || _objSystemFlag.Value.ToString().Trim().ToLower() == ThreadStatus.Running.ToString().Trim().ToLower())
                        {
                            if (!IsSellerThreadRunning)
                            {
                                // Workers are created only once, and only when seller codes are
                                // queued.
                                if (ObjSellerQueue != null && ObjSellerQueue.Count > 0)
                                {
                                    IsSellerThreadRunning = true;
                                    GenerateSellerThreads();
                                }
                                else if (!IsFetchSellerData)
                                {
                                    // No codes and no fetch running: the run is over.
                                    Environment.Exit(0);
                                }
                            }
                        }
                        else if (_objSystemFlag.Value.ToString().Trim().ToLower() == ThreadStatus.Stopping.ToString().Trim().ToLower())
                        {
                            // Stop sequence runs once, and exits only when at least one seller
                            // worker exists.
                            if (!IsSellerThreadStopRunning)
                            {
                                IsSellerThreadStopRunning = true;
                                if (objSellerThreadClassList != null)
                                {
                                    if (objSellerThreadClassList.Count > 0)
                                    {
                                        foreach (ThreadClass _objSellerThreadClass in objSellerThreadClassList)
                                        {
                                            if (_objSellerThreadClass != null)
                                            {
                                                StopSellerThread(_objSellerThreadClass);
                                            }
                                        }
                                        IsSellerThreadRunning = false;
                                        Environment.Exit(0);
                                    }
                                }

                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                AddException("objMainSellerTimer_Elapsed",ex,"Seller");
            }
        }

        /// <summary>
        /// Parses SysNumberOfSellerThreadJson into objSellerThreadJSONList the first time the flag
        /// has a non-empty value, using this class's JsonToObject.
        /// </summary>
        private static void FetchingSellerThreads()
        {
            try
            {
                SystemFlag _objSystemFlag = GetSystemFlagByName("SysNumberOfSellerThreadJson");

                // Later calls skip the parse, so the in-memory list with its status edits is kept.
                if (!SellerThreadsGenerated)
                {
                    if (_objSystemFlag != null)
                    {
                        if (!String.IsNullOrEmpty(_objSystemFlag.Value))
                        {
                            SellerThreadsGenerated = true;

                            // A parse error is logged; SellerThreadsGenerated is already set, so
                            // no second attempt is made.
                            objSellerThreadJSONList = (List<ThreadJSON>)JsonToObject<List<ThreadJSON>>(_objSystemFlag.Value.ToString().Trim());
                        }
                    }
                }
                _objSystemFlag = null;
            }
            catch (Exception ex)
            {
                AddException("FetchingSellerThreads",ex,"Seller");
            }
        }

        /// <summary>
        /// Seller counterpart of GenerateThreads. Each entry whose operation is "Starting" and
        /// which has no busy ThreadClass gets a worker and a timer bound to objSellerTimer_Elapsed
        /// while codes remain. The list is saved through UpdateSystemFlagSeller. Otherwise the
        /// entry is saved as Stopped.
        /// </summary>
        private static void GenerateSellerThreads()
        {
            try
            {
                SystemFlag objSystemFlag = GetSystemFlagByName("SysNumberOfSellerThreadJson");
                for (int i = 0; i < objSellerThreadJSONList.Count; i++)
                {
                    // Declared inside the loop, so each timer lambda captures its own entry.
                    ThreadJSON objThreadJSON = objSellerThreadJSONList[i];

                    if (IsSellerThreadIsRunning(objSellerThreadJSONList[i]))
                    {
                        if (IsNewSellerThread(objSellerThreadJSONList[i]))
                        {
                            // The queue is checked per entry; later entries are marked Stopped
                            // once it is empty.
                            if (ObjSellerQueue.Count > 0)
                            {
                                ThreadClass objSellerThreadClass = new ThreadClass();
                                objSellerThreadClass.ThreadName = objThreadJSON.ThreadName;
                                // The new worker starts with an empty URL.
                                objSellerThreadClass.CurrentURL = "";
                                objThreadJSON.CurrentStatus = ThreadStatus.Started.ToString();
                                System.Timers.Timer objTimer = CreateTimer(1, true, true);
                                objTimer.Elapsed += new ElapsedEventHandler((sender1, e1) => objSellerTimer_Elapsed(sender1, e1, objThreadJSON.ThreadName, objThreadJSON.NumberOfTime, objThreadJSON));
                                objSellerThreadClass.ThreadTimer = objTimer;
                                objSellerThreadClassList.Add(objSellerThreadClass);
                                if (objSystemFlag != null)
                                {
                                    UpdateSystemFlagSeller(objSystemFlag);
                                }

                                // Waits 1 to 499 ms between workers.
                                Thread.Sleep(new Random().Next(1, 500));
                            }
                            else
                            {
                                // No codes left for this entry: it is saved as Stopped with URL
                                // and operation cleared.
                                objThreadJSON.CurrentStatus = ThreadStatus.Stopped.ToString();
                                objThreadJSON.CurrentUrl = "";
                                objThreadJSON.CurrentThreadOperation = "";

                                int? j = objSellerThreadJSONList.FindIndex(x => x.ThreadName == objThreadJSON.ThreadName);
                                objSellerThreadJSONList[Convert.ToInt32(j)] = objThreadJSON;

                                j = null;
                                if (objSystemFlag != null)
                                {
                                    j = 0;
                                    MercadoLibre objMercadoLibre = null;
                                    do
                                    {
                                        try
                                        {
                                            objMercadoLibre = new MercadoLibre();
                                            objMercadoLibre.Timeout = 3600000;
                                            string Json = "";

                                            // Serializes under the list's lock through
                                            // SellerConvertListToJson, which adds its own lock and
                                            // a 200 ms pause.
                                            lock (objSellerThreadJSONList)
                                            {
                                                Json = SellerConvertListToJson(objSellerThreadJSONList);
                                            }


                                            if (!String.IsNullOrEmpty(Json))
                                            {
                                                objMercadoLibre.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, Json, objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                                Json = null;
                                            }
                                            objMercadoLibre.Dispose();
                                            objMercadoLibre = null;
                                            j = 0;
                                        }
                                        catch (Exception ex)
                                        {
                                            j = j + 1;
                                            if (objMercadoLibre != null)
                                            {
                                                objMercadoLibre.Abort();
                                                objMercadoLibre.Dispose();
                                                objMercadoLibre = null;
                                            }
                                            if (j >= MaxRequestCount)
                                            {
                                                AddException("GenerateSellerThreads > UpdateSystemFlag > count = " + j, ex, "Seller");
                                            }
                                        }
                                    } while (j != 0 && j < MaxRequestCount);
                                }

                            }

                        }
                    }

                }
            }
            catch (Exception ex)
            {
                AddException("GenerateSellerThreads",ex,"Seller");
            }
        }

        /// <summary>
        /// True only when the entry's CurrentThreadOperation is "Starting", compared after trimming
        /// and ignoring case.
        /// </summary>
        private static bool IsSellerThreadIsRunning(ThreadJSON objThreadJSON)
        {
            try
            {
                if (!String.IsNullOrEmpty(objThreadJSON.CurrentThreadOperation))
                {
                    if (objThreadJSON.CurrentThreadOperation.ToString().Trim().ToLower() == ThreadStatus.Starting.ToString().Trim().ToLower())
                    {
                        if (objSellerThreadClassList != null)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                AddException("IsSellerThreadIsRunning",ex,"Seller");
                return false;
            }
        }

        #region [ IsNewThread Methods ]

        /// <summary>
        /// Returns false, and marks the seller worker and its entry Running, when a ThreadClass
        /// with that name already has a Thread. The list is then saved. Returns true otherwise, and
        /// false on exceptions.
        /// </summary>
        private static bool IsNewSellerThread(ThreadJSON objThreadJSON)
        {
            bool IsNew = true;
            try
            {
                ThreadClass objSellerThreadClass = null;
                if (objSellerThreadClassList != null)
                {
                    if (objSellerThreadClassList.Count > 0)
                    {
                        objSellerThreadClass = objSellerThreadClassList.Where(x => x.ThreadName.ToString().Trim().ToLower() == objThreadJSON.ThreadName.ToString().Trim().ToLower()).FirstOrDefault();
                        if (objSellerThreadClass != null)
                        {
                            if (objSellerThreadClass.Thread != null)
                            {
                                objSellerThreadClass.CurrentStatus = ThreadStatus.Running.ToString();
                                objThreadJSON.CurrentStatus = ThreadStatus.Running.ToString();
                                IsNew = false;

                                SystemFlag objSystemFlag = GetSystemFlagByName("SysNumberOfSellerThreadJson");
                                if (objSystemFlag != null)
                                {
                                    string Json = "";
                                    // The list is serialized once under its lock; the retry loop
                                    // below resends the same JSON.
                                    lock (objSellerThreadJSONList)
                                    {
                                        Json = SellerConvertListToJson(objSellerThreadJSONList);
                                    }
                                    if (!String.IsNullOrEmpty(Json))
                                    {
                                        int i = 0;
                                        MercadoLibre objMercadoLibre = null;
                                        do
                                        {
                                            try
                                            {
                                                objMercadoLibre = new MercadoLibre();
                                                objMercadoLibre.Timeout = 3600000;
                                                objMercadoLibre.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, Json, objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                                objMercadoLibre.Dispose();
                                                objMercadoLibre = null;
                                                Json = null;
                                                i = 0;
                                            }
                                            catch (Exception ex)
                                            {
                                                i = i + 1;
                                                if (objMercadoLibre != null)
                                                {
                                                    objMercadoLibre.Abort();
                                                    objMercadoLibre.Dispose();
                                                    objMercadoLibre = null;
                                                }
                                                if (i >= MaxRequestCount)
                                                {
                                                    AddException("IsNewSellerThread > UpdateSystemFlag > count = " + i, ex, "Seller");
                                                }
                                            }
                                        } while (i != 0 && i < MaxRequestCount);
                                    }
                                }
                            }
                        }
                    }
                }
                return IsNew;
            }
            catch (Exception ex)
            {
                AddException("IsNewSellerThread",ex,"Seller");
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Per-worker seller tick. It stops its timer, clears a finished Thread and saves the
        /// Stopped status, then starts the next job when codes remain. When the queue is empty it
        /// may refetch from index 0, restart every worker's timer, or exit, by the same rules as
        /// items. An empty queue always clears IsThreadStop at the end of that branch, so no job
        /// starts on that tick whatever the refetch found.
        /// </summary>
        private static void objSellerTimer_Elapsed(object sender1, System.Timers.ElapsedEventArgs e1, string _ThreadName, string _NumberOfTime, ThreadJSON objThreadJSON)
        {
            System.Timers.Timer objTimer = (System.Timers.Timer)sender1;
            objTimer.Interval = 500;
            // Interval set before Stop, so the next Start waits 500 ms.
            objTimer.Stop();
            try
            {
                if (objTimer != null)
                {
                    bool IsThreadStop = false;
                    SystemFlag _objSystemFlag = null;

                    #region [ Update Category Thread Status ]
                    if (SystemFlagList != null)
                    {
                        if (SystemFlagList.Count > 0)
                        {
                            _objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.Trim().ToLower() == "SysNumberOfSellerThreadJson".ToLower()).FirstOrDefault();
                        }
                    }

                    if (objSellerThreadClassList != null)
                    {
                        if (objSellerThreadClassList.Count > 0)
                        {
                            ThreadClass objSellerThreadClass = objSellerThreadClassList.Where(x => x.ThreadName.ToString().Trim().ToLower() == _ThreadName.ToString().Trim().ToLower()).FirstOrDefault();
                            if (objSellerThreadClass != null)
                            {
                                if (objSellerThreadClass.Thread != null)
                                {
                                    // A finished job thread is cleared so the worker can take
                                    // another seller.
                                    if (!objSellerThreadClass.Thread.IsAlive)
                                    {
                                        objSellerThreadClass.Thread = null;
                                        objSellerThreadClass.CurrentStatus = ThreadStatus.Stopped.ToString();
                                        objThreadJSON.CurrentStatus = ThreadStatus.Stopped.ToString();
                                        objThreadJSON.CurrentUrl = "";
                                        objThreadJSON.CurrentThreadOperation = "";


                                        // The entry is located by exact name and stored back under
                                        // the list's lock.
                                        int? i = objSellerThreadJSONList.FindIndex(x => x.ThreadName == objThreadJSON.ThreadName);
                                        lock (objSellerThreadJSONList)
                                        {
                                            objSellerThreadJSONList[Convert.ToInt32(i)] = objThreadJSON;
                                        }

                                        i = null;
                                        if (_objSystemFlag != null)
                                        {
                                            #region [ Stop Thread ]
                                            string Json = "";

                                            // Serialized under the list's lock through
                                            // SellerConvertListToJson2.
                                            lock (objSellerThreadJSONList)
                                            {
                                                // SellerConvertListToJson2 and
                                                // SellerConvertListToJson3 share one lock, so this
                                                // waits for any final status save in progress.
                                                Json = SellerConvertListToJson2(objSellerThreadJSONList);
                                            }

                                            if (!String.IsNullOrEmpty(Json))
                                            {
                                                int i1 = 0;
                                                MercadoLibre objMercadoLibre = null;
                                                do
                                                {
                                                    try
                                                    {
                                                        objMercadoLibre = new MercadoLibre();
                                                        objMercadoLibre.Timeout = 3600000;
                                                        objMercadoLibre.UpdateSystemFlag(_objSystemFlag.ID, _objSystemFlag.SystemFlagName, _objSystemFlag.Title, _objSystemFlag.FlagGroupID, Json, _objSystemFlag.DefaultValue, _objSystemFlag.DisplayOrder, _objSystemFlag.IsActive, _objSystemFlag.IsDelete);
                                                        objMercadoLibre.Dispose();
                                                        objMercadoLibre = null;
                                                        Json = null;
                                                        i1 = 0;
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        i1 = i1 + 1;
                                                        if (objMercadoLibre != null)
                                                        {
                                                            objMercadoLibre.Abort();
                                                            objMercadoLibre.Dispose();
                                                            objMercadoLibre = null;
                                                        }
                                                        if (i1 >= MaxRequestCount)
                                                        {
                                                            AddException("objSellerTimer_Elapsed > UpdateSystemFlag > count = " + i1, ex, "Seller");
                                                        }
                                                    }
                                                } while (i1 != 0 && i1 < MaxRequestCount);
                                            }
                                            #endregion
                                        }
                                        // The finished worker may now start another job.
                                        IsThreadStop = true;
                                    }
                                }
                                else
                                {
                                    // A worker that never had a Thread may start its first job.
                                    IsThreadStop = true;
                                }
                            }

                            // With codes still queued, the tick goes straight to
                            // CreateSellerThread below.
                            if (IsThreadStop)
                            {
                                if (ObjSellerQueue != null)
                                {
                                    if (ObjSellerQueue.Count <= 0)
                                    {
                                        // Refetching is considered only when paging has finished
                                        // or no fetch is running.
                                        if (IsFetchSellerDetailsCompleted || !IsFetchSellerData)
                                        {
                                            IsThreadStop = false;
                                            // Refetching waits until no seller worker holds a
                                            // Thread.
                                            if (objSellerThreadClassList.Where(x => x.Thread != null).ToList().Count <= 0)
                                            {
                                                // Paging restarts at index 0 with the current page
                                                // size.
                                                GetSellerList(0, Convert.ToInt32(SellerEndIndex));
                                                if (ObjSellerQueue != null)
                                                {
                                                    // Still empty after the refetch and paging complete:
                                                    // the process exits.
                                                    if (ObjSellerQueue.Count <= 0)
                                                    {
                                                        if (IsFetchSellerDetailsCompleted)
                                                        {
                                                            IsThreadStop = false;
                                                            if (objSellerThreadClassList.Where(x => x.Thread != null).ToList().Count <= 0)
                                                            {
                                                                IsSellerThreadRunning = false;
                                                                Environment.Exit(0);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Codes arrived: every worker's timer is restarted
                                                        // so each picks up a seller 500 ms later.
                                                        foreach (ThreadClass _objSellerThreadClass in objSellerThreadClassList)
                                                        {
                                                            _objSellerThreadClass.ThreadTimer.Start();
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // Whatever happened above, an empty queue at the start of
                                        // this branch starts no job on this tick.
                                        IsThreadStop = false;
                                    }
                                }

                            }
                        }
                    }
                    #endregion

                    // Set only when the worker is free and codes were queued.
                    if (IsThreadStop)
                    {
                        // Locks ObjSellerQueue, the same object SyncSellerThread locks around its
                        // write, so no job starts while another worker is writing.
                        lock (ObjSellerQueue)
                        {
                            CreateSellerThread(_ThreadName, _NumberOfTime, objThreadJSON, objTimer);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                AddException("objSellerTimer_Elapsed",ex,"Seller");
                objTimer.Start();
            }
        }

        #region [ CreateThread Methods ]

        /// <summary>
        /// Flag that lets only one CreateSellerThread body run at a time; it is cleared in finally.
        /// </summary>
        private static bool IsLockSellerThread = false;
        /// <summary>
        /// Object used only as the monitor target for CreateSellerThread.
        /// </summary>
        private static ThreadClass _ThisSellerLock = new ThreadClass();

        /// <summary>
        /// Starts one background thread for the next seller code, unless the worker already has a
        /// Thread or the queue is empty. The thread runs StartSellerSyncing and then
        /// CompleteSellerThread, which restarts the worker's timer. Unlike the category and item
        /// versions, the flag is tested before the monitor is taken. Exceptions are logged and
        /// restart the timer.
        /// </summary>
        private static void CreateSellerThread(string _ThreadName, string _NumberOfTime, ThreadJSON objThreadJSON, System.Timers.Timer objTimer)
        {
            try
            {
                // A call that finds the flag set returns without doing anything.
                if (!IsLockSellerThread)
                {
                    // The TryEnter result is not checked; the finally block exits the monitor in
                    // either case.
                    Monitor.TryEnter(_ThisSellerLock);
                    try
                    {
                        IsLockSellerThread = true;

                        ThreadClass objSellerThreadClass = objSellerThreadClassList.Where(x => x.ThreadName.ToString().Trim().ToLower() == _ThreadName.ToString().Trim().ToLower()).FirstOrDefault();
                        // The finally block still runs on this early return and clears the flag.
                        if (objSellerThreadClass.Thread != null || ObjSellerQueue.Count <= 0)
                        {
                            return;
                        }
                        // One seller code per job.
                        SellerCodeClass objSellerCodeClass = ObjSellerQueue.Dequeue();
                        // The delegate captures the dequeued code. CompleteSellerThread runs after
                        // StartSellerSyncing returns, whether or not it caught an exception.
                        Thread thread = new Thread(delegate () { StartSellerSyncing(_ThreadName, _NumberOfTime, objSellerCodeClass, objThreadJSON); CompleteSellerThread(objTimer); });
                        thread.IsBackground = true;
                        thread.Name = _ThreadName;
                        objSellerThreadClass.Thread = thread;
                        thread.Start();
                        ErrorLog.WriteToTextFile("Thread Name : " + _ThreadName, "Seller", _ThreadName);
                    }
                    catch (Exception ex)
                    {
                        AddException("CreateSellerThread",ex,"Seller");
                        objTimer.Start();
                    }
                    finally
                    {
                        // Releases the monitor and clears the flag, so the next tick can create a
                        // thread.
                        Monitor.Exit(_ThisSellerLock);
                        IsLockSellerThread = false;
                    }
                }
            }
            catch (Exception ex)
            {
                AddException("CreateSellerThread",ex,"Seller");
                objTimer.Start();
            }
        }

        #endregion

        #region [ CompleteThread Methods ]

        /// <summary>
        /// Last step of each seller job thread; restarting the timer schedules the worker's next
        /// tick 500 ms later. Errors are ignored.
        /// </summary>
        private static void CompleteSellerThread(System.Timers.Timer objTimer)
        {
            try
            {
                if (objTimer != null)
                {
                    objTimer.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region [ StartSyncing Methods ]

        /// <summary>
        /// Marks the seller worker Running on a URL built from Common.ApiUrl and the seller ID. It
        /// saves the worker list with retries, serializing under the list's lock through
        /// SellerConvertListToJson, and then runs SyncSellerThread. Exceptions are logged.
        /// </summary>
        private static void StartSellerSyncing(string ThreadName, string NumberOfTime, SellerCodeClass objSellerCodeClass, ThreadJSON objThreadJSON)
        {
            try
            {
                SystemFlag objSystemFlag = null;
                if (SystemFlagList != null)
                {
                    if (SystemFlagList.Count > 0)
                    {
                        objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.Trim().ToLower() == "SysNumberOfSellerThreadJson".ToLower()).FirstOrDefault();
                    }
                }

                if (objSellerThreadClassList != null)
                {
                    if (objSellerThreadClassList.Count > 0)
                    {
                        ThreadClass objSellerThreadClass = objSellerThreadClassList.Where(x => x.ThreadName.ToString().Trim().ToLower() == ThreadName.ToString().Trim().ToLower()).FirstOrDefault();
                        if (objSellerThreadClass != null)
                        {
                            // The same URL text is stored on the ThreadClass and the ThreadJSON
                            // entry.
                            objSellerThreadClass.CurrentURL = Common.ApiUrl + "/users/" + objSellerCodeClass.ID;

                            ErrorLog.WriteToTextFile("Call Thread Name : " + ThreadName + " Seller Code :" + objSellerCodeClass.ID + "     Fetch Data", "Seller", ThreadName);
                            objSellerThreadClass.CurrentStatus = ThreadStatus.Running.ToString();
                            objThreadJSON.CurrentStatus = ThreadStatus.Running.ToString();
                            objThreadJSON.CurrentUrl = Common.ApiUrl + "/users/" + objSellerCodeClass.ID;
                            int? i = objSellerThreadJSONList.FindIndex(x => x.ThreadName == objThreadJSON.ThreadName);
                            objSellerThreadJSONList[Convert.ToInt32(i)] = objThreadJSON;

                            i = null;

                            if (objSystemFlag != null)
                            {
                                string Json = "";

                                lock (objSellerThreadJSONList)
                                {
                                    // Serialized once before the retry loop; an empty result skips
                                    // the save.
                                    Json = SellerConvertListToJson(objSellerThreadJSONList);
                                }


                                if (!String.IsNullOrEmpty(Json))
                                {
                                    i = 0;
                                    MercadoLibre objMercadoLibre = null;
                                    do
                                    {
                                        try
                                        {
                                            objMercadoLibre = new MercadoLibre();
                                            objMercadoLibre.Timeout = 3600000;
                                            objMercadoLibre.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, Json, objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                            objMercadoLibre.Dispose();
                                            objMercadoLibre = null;
                                            Json = null;
                                            i = 0;
                                        }
                                        catch (Exception ex)
                                        {
                                            i = i + 1;
                                            if (objMercadoLibre != null)
                                            {
                                                objMercadoLibre.Abort();
                                                objMercadoLibre.Dispose();
                                                objMercadoLibre = null;
                                            }
                                            if (i >= MaxRequestCount)
                                            {
                                                AddException("StartSellerSyncing > UpdateSystemFlag > count = " + i, ex, "Seller");
                                            }
                                        }
                                    } while (i != 0 && i < MaxRequestCount);
                                }
                            }


                            ErrorLog.WriteToTextFile("Start Thread Name : " + ThreadName + " Seller Code :" + objSellerCodeClass.ID + "     Fetch Data", "Seller", ThreadName);
                        }
                    }
                }



                // The fetch and store run on this job thread after the status save.
                if (objSellerCodeClass != null)
                {
                    SyncSellerThread(objSellerCodeClass, ThreadName, NumberOfTime);
                }

            }
            catch (Exception ex)
            {
                AddException("StartSellerSyncing",ex,"Seller");
            }
        }

        #endregion

        #region [ SyncSellerThread Methods to fill record ]

        /// <summary>
        /// Fetches one seller by trimmed ID through SellerApi and builds a Seller from the reply.
        /// The nickname fills both SellerName and NickName, and the address line, zip code and site
        /// status become empty strings when missing. The Seller is sent as JSON to
        /// AddSellertDetails with retries. Afterwards the worker is marked Waiting, the list saved,
        /// and the thread sleeps NumberOfTime seconds. A null reply skips the write but not the
        /// status update and sleep.
        /// </summary>
        private static void SyncSellerThread(SellerCodeClass ObjSellerCodeClass, string ThreadName = null, string NumberOfTime = null)
        {
            // Local reference to the job's seller code object, later used as a lock target.
            SellerCodeClass _objSellerCodeClass = ObjSellerCodeClass;
            try
            {
                ErrorLog.WriteToTextFile("==============================================================================", "Seller", ThreadName);
                ErrorLog.WriteToTextFile("Thread Name : " + ThreadName + " Seller Code :" + ObjSellerCodeClass.ID + "     Fetch Data", "Seller", ThreadName);
                ErrorLog.WriteToTextFile("-------------------------------------------------------------------------------", "Seller", ThreadName);

                // The ID is trimmed for the lookup; the logs show it as received.
                String SellerId = ObjSellerCodeClass.ID.Trim();
                SellerApi ObjSellerApi = new SellerApi();
                // MaxRequestCount is handed to SellerApi for its calls; a null reply skips the
                // write.
                Json_Seller ObjJson_Seller = ObjSellerApi.GetSellerDetailsBySellerID(SellerId, MaxRequestCount);
                ObjSellerApi = null;

                // No reply: nothing is written, but the worker status is still saved below.
                if (ObjJson_Seller != null)
                {
                    Seller objSeller = new Seller();
                    objSeller.id = ObjJson_Seller.id;
                    // Both name fields take the trimmed nickname, or "" when it is null.
                    objSeller.SellerName = ObjJson_Seller.nickname != null ? ObjJson_Seller.nickname.Trim() : "";
                    objSeller.NickName = ObjJson_Seller.nickname != null ? ObjJson_Seller.nickname.Trim() : "";

                    // address_line is "" when the address object or its address text is missing.
                    if (ObjJson_Seller.address != null)
                    {
                        if (ObjJson_Seller.address.address != null)
                        {
                            objSeller.address_line = ObjJson_Seller.address.address;
                        }
                        else
                        {
                            objSeller.address_line = "";
                        }
                    }
                    else
                    {
                        objSeller.address_line = "";
                    }

                    // zip_code follows the same fallback as address_line.
                    if (ObjJson_Seller.address != null)
                    {
                        if (ObjJson_Seller.address.zip_code != null)
                        {
                            objSeller.zip_code = ObjJson_Seller.address.zip_code;
                        }
                        else
                        {
                            objSeller.zip_code = "";
                        }
                    }
                    else
                    {
                        objSeller.zip_code = "";
                    }

                    // Status is the status object's site_status, or "" when either is missing.
                    if (ObjJson_Seller.status != null)
                    {
                        if (ObjJson_Seller.status.site_status != null)
                        {
                            objSeller.Status = ObjJson_Seller.status.site_status;
                        }
                        else
                        {
                            objSeller.Status = "";
                        }
                    }
                    else
                    {
                        objSeller.Status = "";
                    }



                    // Locks the job's own SellerCodeClass, then ObjSellerQueue, which serializes
                    // writes and thread creation across seller workers.
                    lock (_objSellerCodeClass)
                    {
                        if (objSeller != null)
                        {
                            JavaScriptSerializer serializer = new JavaScriptSerializer();
                            // A single Seller object is sent, not a list.
                            String SellerJson = serializer.Serialize(objSeller);
                            objSeller = null;
                            serializer = null;

                            // Shared lock with objSellerTimer_Elapsed, so no new seller job starts
                            // while this write runs.
                            lock (ObjSellerQueue)
                            {
                                #region [ Insert data into database ]
                                // 100 ms pause inside the lock before the write.
                                Thread.Sleep(100);

                                int i = 0;
                                MercadoLibre objMercadoLibre = null;
                                Nullable<bool> isAdded = false;
                                do
                                {
                                    try
                                    {
                                        objMercadoLibre = new MercadoLibre();
                                        objMercadoLibre.Timeout = 3600000;
                                        // A fresh client for every attempt. The result is
                                        // nullable, and Convert.ToBoolean turns null into false
                                        // below.
                                        isAdded = objMercadoLibre.AddSellertDetails(SellerJson);
                                        objMercadoLibre.Dispose();
                                        objMercadoLibre = null;
                                        SellerJson = null;
                                        i = 0;
                                    }
                                    catch (Exception ex)
                                    {
                                        i = i + 1;
                                        if (objMercadoLibre != null)
                                        {
                                            objMercadoLibre.Abort();
                                            objMercadoLibre.Dispose();
                                            objMercadoLibre = null;
                                        }

                                        if (i >= MaxRequestCount)
                                        {
                                            AddException("SyncSellerThread > AddSellertDetails Count = " + i, ex, "Seller");
                                            ErrorLog.WriteDataExtractionErrorLog("SyncSellerThread > AddSellertDetails", ex.Message.ToString(), "Seller");
                                        }
                                    }
                                } while (i != 0 && i < MaxRequestCount);

                                // Success logs a count of 1; a false, null or failed result logs
                                // "Untracked Error".
                                if (Convert.ToBoolean(isAdded))
                                {
                                    ErrorLog.WriteToTextFile("Thread Name : " + ThreadName + " Seller Code : " + ObjSellerCodeClass.ID + " Number of items add into database : 1", "Seller", ThreadName);
                                }
                                else
                                {
                                    // Also written when all attempts failed; the exception was
                                    // logged separately.
                                    ErrorLog.WriteToTextFile("Thread Name : " + ThreadName + " Seller Code : " + ObjSellerCodeClass.ID + " Untracked Error.", "Seller", ThreadName);
                                }


                                isAdded = null;
                                #endregion
                            }
                        }
                        else
                        {
                            ErrorLog.WriteToTextFile("Thread Name : " + ThreadName + " Seller Code : " + ObjSellerCodeClass.ID + " Not found from api.", "Seller", ThreadName);
                        }
                    }
                }
                ObjJson_Seller = null;

                ErrorLog.WriteToTextFile("==============================================================================", "Seller", ThreadName);

                #region [ Update System Flag ]
                // Two-second pause before the status update.
                Thread.Sleep(2000);

                // Finds the worker's entry by exact name and sets it to Waiting with its URL
                // cleared.
                ThreadJSON objThreadJSON = objSellerThreadJSONList.Where(x => x.ThreadName == ThreadName).FirstOrDefault();
                if (objThreadJSON != null)
                {
                    // CurrentThreadOperation is left as it was, so the entry keeps its requested
                    // operation.
                    objThreadJSON.CurrentStatus = ThreadStatus.Waiting.ToString();
                    objThreadJSON.CurrentUrl = "";
                    int? i = objSellerThreadJSONList.FindIndex(x => x.ThreadName == ThreadName);
                    objSellerThreadJSONList[Convert.ToInt32(i)] = objThreadJSON;

                    i = null;

                    SystemFlag objSystemFlag = null;
                    if (SystemFlagList != null)
                    {
                        if (SystemFlagList.Count > 0)
                        {
                            objSystemFlag = SystemFlagList.Where(x => x.SystemFlagName.Trim().ToLower() == "SysNumberOfSellerThreadJson".ToLower()).FirstOrDefault();
                        }
                    }

                    if (objSystemFlag != null)
                    {
                        string Json = "";
                        // Serializes a shallow copy under the list's lock through
                        // SellerConvertListToJson3.
                        lock (objSellerThreadJSONList)
                        {
                            // Shares its lock with SellerConvertListToJson2, so this waits for a
                            // Stopped-status save in progress.
                            Json = SellerConvertListToJson3(objSellerThreadJSONList.Select(x => x).ToList<ThreadJSON>());
                        }

                        if (!String.IsNullOrEmpty(Json))
                        {
                            i = 0;
                            MercadoLibre objMercadoLibre = null;
                            do
                            {
                                try
                                {
                                    objMercadoLibre = new MercadoLibre();
                                    objMercadoLibre.Timeout = 3600000;
                                    objMercadoLibre.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, Json, objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                    objMercadoLibre.Dispose();
                                    objMercadoLibre = null;
                                    Json = null;
                                    i = 0;
                                }
                                catch (Exception ex)
                                {
                                    i = i + 1;
                                    if (objMercadoLibre != null)
                                    {
                                        objMercadoLibre.Abort();
                                        objMercadoLibre.Dispose();
                                        objMercadoLibre = null;
                                    }
                                    if (i >= MaxRequestCount)
                                    {
                                        AddException("SyncSellerThread > UpdateSystemFlag > count = " + i, ex, "Seller");
                                    }
                                }
                            } while (i != 0 && i < MaxRequestCount);
                        }
                    }
                }
                objThreadJSON = null;

                #endregion

                // Pause between jobs: NumberOfTime "30" sleeps 30 s, and a null value gives none.
                // The worker's timer restarts only after this returns.
                Thread.Sleep(Convert.ToInt32(NumberOfTime) * 1000);
            }
            catch (Exception ex)
            {
                AddException("SyncSellerThread",ex,"Seller");
            }
        }

        #endregion

        #region [ StopSellerThread Methods ]

        /// <summary>
        /// Seller counterpart of StopThread. It drops the Thread reference without interrupting the
        /// thread, stops and disposes the timer after a 1 s pause, marks the entry Stopped and
        /// saves the list when something was cleared.
        /// </summary>
        private static void StopSellerThread(ThreadClass objSellerThreadClass)
        {
            try
            {
                bool IsSet = false;
                ThreadJSON objThreadJSONTemp = null;
                if (objSellerThreadJSONList != null)
                {
                    if (objSellerThreadJSONList.Count > 0)
                    {
                        objThreadJSONTemp = objSellerThreadJSONList.Where(x => x.ThreadName.ToString().Trim().ToLower() == objSellerThreadClass.ThreadName.ToString().Trim().ToLower()).FirstOrDefault();
                    }
                }

                if (objSellerThreadClass != null)
                {
                    if (objSellerThreadClass.Thread != null)
                    {
                        // Only the reference is cleared; a running job goes on until the process
                        // exits.
                        objSellerThreadClass.Thread = null;
                        IsSet = true;
                    }
                    // Stop, Close and Enabled = false halt further ticks before the timer is
                    // disposed.
                    if (objSellerThreadClass.ThreadTimer != null)
                    {
                        objSellerThreadClass.ThreadTimer.Stop();
                        objSellerThreadClass.ThreadTimer.Close();
                        objSellerThreadClass.ThreadTimer.Enabled = false;
                        Thread.Sleep(1000);
                        objSellerThreadClass.ThreadTimer.Elapsed -= new ElapsedEventHandler((sender1, e1) => objSellerTimer_Elapsed(sender1, e1, objThreadJSONTemp.ThreadName, objThreadJSONTemp.NumberOfTime, objThreadJSONTemp));
                        objSellerThreadClass.ThreadTimer.Dispose();
                        objSellerThreadClass.ThreadTimer = null;
                        IsSet = true;
                    }

                    if (IsSet)
                    {

                        if (objThreadJSONTemp != null)
                        {
                            objThreadJSONTemp.CurrentStatus = ThreadStatus.Stopped.ToString();
                            objThreadJSONTemp.CurrentUrl = "";
                            objThreadJSONTemp.CurrentThreadOperation = "";
                        }

                        // No save unless the flag exists and the serialization is non-empty.
                        SystemFlag objSystemFlag = GetSystemFlagByName("SysNumberOfSellerThreadJson");
                        if (objSystemFlag != null)
                        {
                            string Json = "";
                            lock (objSellerThreadJSONList)
                            {
                                // Uses the category serializer ConvertListToJson, with its 200 ms
                                // pause, under the seller list's lock.
                                Json = ConvertListToJson(objSellerThreadJSONList);
                            }
                            if (!String.IsNullOrEmpty(Json))
                            {
                                #region [ Stop Thread ]
                                int i = 0;
                                MercadoLibre objMercadoLibre = null;
                                do
                                {
                                    try
                                    {
                                        objMercadoLibre = new MercadoLibre();
                                        objMercadoLibre.Timeout = 3600000;
                                        objMercadoLibre.UpdateSystemFlag(objSystemFlag.ID, objSystemFlag.SystemFlagName, objSystemFlag.Title, objSystemFlag.FlagGroupID, Json, objSystemFlag.DefaultValue, objSystemFlag.DisplayOrder, objSystemFlag.IsActive, objSystemFlag.IsDelete);
                                        objMercadoLibre.Dispose();
                                        i = 0;
                                    }
                                    catch (Exception ex)
                                    {
                                        i = i + 1;
                                        objMercadoLibre.Abort();
                                        objMercadoLibre.Dispose();
                                        objMercadoLibre = null;
                                        if (i >= MaxRequestCount)
                                        {
                                            AddException("StopSellerThread > UpdateSystemFlag > count = " + i, ex, "Seller");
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
                AddException("StopSellerThread",ex,"Seller");
            }
        }

        #endregion

        /// <summary>
        /// Seller counterpart of GetItemList. It fetches seller codes from StartIndex with EndIndex
        /// as the page size, retrying up to MaxRequestCount times, and appends them to
        /// ObjSellerQueue, creating the queue on the first page. There is no queue-fill guard here,
        /// so every non-empty page is queued. An empty or failed response leaves the queue and
        /// paging fields unchanged.
        /// </summary>
        private static void GetSellerList(int StartIndex, int EndIndex)
        {
            try
            {
                string Json = "";
                int? i = 0;
                MercadoLibre objMercadoLibre = null;
                do
                {
                    try
                    {
                        objMercadoLibre = new MercadoLibre();
                        objMercadoLibre.Timeout = 3600000;
                        // Bounds are sent as strings; EndIndex is the page size.
                        Json = objMercadoLibre.GetSellerCodes(StartIndex.ToString(), EndIndex.ToString());
                        objMercadoLibre.Dispose();
                        objMercadoLibre = null;
                        i = 0;

                    }
                    catch (Exception ex)
                    {
                        i = i + 1;
                        if (objMercadoLibre != null)
                        {
                            objMercadoLibre.Abort();
                            objMercadoLibre.Dispose();
                            objMercadoLibre = null;
                        }

                        if (i >= MaxRequestCount)
                        {
                            AddException("GetSellerList > GetSellerCodes > count = " + i, ex, "Seller");
                        }
                    }
                } while (i != 0 && i < MaxRequestCount);

                // Nothing is queued when every attempt failed or the reply was empty.
                if (!String.IsNullOrEmpty(Json))
                {
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    List<SellerCodeClass> ObjSellerCodeClass = serializer.Deserialize<List<SellerCodeClass>>(Json);
                    serializer = null;

                    if (ObjSellerCodeClass != null)
                    {
                        if (ObjSellerCodeClass.Count > 0)
                        {

                            // The first page creates the queue; later pages are appended after the
                            // waiting codes.
                            if (ObjSellerQueue == null)
                            {
                                ObjSellerQueue = new Queue<SellerCodeClass>(ObjSellerCodeClass);
                            }
                            else
                            {
                                // Appends one by one, after any codes still waiting.
                                foreach (SellerCodeClass x in ObjSellerCodeClass)
                                {
                                    ObjSellerQueue.Enqueue(x);
                                }
                            }

                            // Page size 50, StartIndex 100: the next start becomes 150.
                            SellerStartIndex = StartIndex + EndIndex;
                            // A short page ends paging: 12 codes for a page size of 50 sets
                            // IsFetchSellerDetailsCompleted.
                            if (ObjSellerCodeClass.Count < EndIndex)
                            {
                                IsFetchSellerDetailsCompleted = true;
                            }
                            else
                            {
                                IsFetchSellerDetailsCompleted = false;
                            }
                            // Keeps the last page received.
                            SellerCodeList = ObjSellerCodeClass;
                        }
                        else
                        {
                            // An empty page also marks paging as finished.
                            IsFetchSellerDetailsCompleted = true;
                        }
                    }
                    else
                    {
                        IsFetchSellerDetailsCompleted = true;
                    }
                    ObjSellerCodeClass = null;
                }
                Json = null;
                // Cleared after the queue and paging fields are updated, so the main timer may
                // fetch again.
                IsFetchSellerData = false;
            }
            catch (Exception ex)
            {
                // Cleared on error too, so fetching is not left blocked.
                IsFetchSellerData = false;
                AddException("GetSellerList",ex,"Seller");
            }
        }

        #endregion
    }
}
