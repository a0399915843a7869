/*
 * Appends error and progress text for the category, item and seller jobs to text files on disk.
 * Each method builds a path from LogFilePath plus an ErrorLog or Logs subfolder, creates that
 * folder when needed, picks a file name from its type argument and writes in append mode. The
 * public static fields are shared state that the caller must assign before logging, because with
 * their empty defaults nothing is written. One overload of WriteToTextFile instead reads its
 * folder from the application settings. All exceptions are swallowed, so a failed write is silent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Configuration;

namespace MercadoLibre.Classes
{
    public static class ErrorLog
    {
        #region Variables Used in the Code

        /// <summary>
        /// Public, static and writable by any thread. The same three file names serve the ErrorLog
        /// folder in WriteLog and the Logs folder in the other type-based methods, so a single name
        /// produces two different files.
        /// </summary>
        public static string CategoryErrorLogFileName = "";
        public static string ItemErrorLogFileName = "";
        public static string SellerErrorLogFileName = "";
        public static string LogFilePath = "";

        #endregion

        #region Public Methods Used in the Code

        /// <summary>
        /// Appends one line holding the method name, error message, inner exception text and
        /// current local time to the file chosen by type. For example, LogFilePath "C:\Jobs", type
        /// "Item" and ItemErrorLogFileName "item.txt" write to C:\Jobs\ErrorLog\item.txt.
        /// </summary>
        public static void WriteLog(string MethodName, string ErrorMessage, string InnerException, string type)
        {
            try
            {
                string path = LogFilePath;
                bool? Iscreated = false;
                if (string.IsNullOrEmpty(path) == false)
                {
                    try
                    {
                        // Uses a backslash separator, which builds Windows-style paths; if folder
                        // creation fails, the flag stays false and the write is skipped.
                        path = path + "\\ErrorLog";
                        if (Directory.Exists(path) == false)
                        {
                            Directory.CreateDirectory(path);
                            Iscreated = true;
                        }
                        else
                            Iscreated = true;
                    }
                    catch (Exception ex)
                    {
                        Iscreated = false;
                    }

                    if (Convert.ToBoolean(Iscreated) == true)
                    {
                        string filename = "";
                        // The match ignores case because of ToLower. An unrecognised type leaves
                        // filename empty, so nothing is written, and a null type throws at
                        // ToLower, which the outer catch absorbs.
                        if (type.ToLower() == "category") { filename = CategoryErrorLogFileName; }
                        else if (type.ToLower() == "item") { filename = ItemErrorLogFileName; }
                        else if (type.ToLower() == "seller") { filename = SellerErrorLogFileName; }
                        if (string.IsNullOrEmpty(filename) == false)
                        {
                            try
                            {
                                // The true argument opens the file in append mode and creates it
                                // if it does not exist.
                                StreamWriter w = new StreamWriter(path + "\\" + filename, true);
                                // DateTime.Now is converted using the current culture's format, so
                                // the timestamp layout depends on machine settings.
                                w.WriteLine("MethodName : " + MethodName + ", ErrorMessage : " + ErrorMessage + ", InnerExceptioin : " + InnerException + ", Datetime : " + DateTime.Now);
                                w.Flush();
                                w.Close();
                                w = null;
                                filename = null;
                                Iscreated = null;
                                path = null;
                            }
                            catch (Exception ex)
                            { }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Do Nothing. If any Error Comes, Not Able to Log it to Text File
            }
        }

        /// <summary>
        /// Appends Text as one line to Process.txt directly inside the folder named by the
        /// ErrorLogPath application setting. It does not use the static fields or any subfolder.
        /// </summary>
        public static void WriteToTextFile(string Text)
        {
            try
            {
                // This local variable shadows the static LogFilePath field, which is neither read
                // nor changed by this method.
                string LogFilePath = ConfigurationManager.AppSettings["ErrorLogPath"];

                // If the setting is missing, the null value concatenates as empty, giving
                // "\Process.txt", which resolves to the root of the current drive.
                string path = LogFilePath + "\\Process.txt"; ;

                if (File.Exists(path) == false)
                {
                    // File.Create returns an open FileStream, and closing it at once releases the
                    // handle before the StreamWriter opens the same file.
                    File.Create(path).Close();
                }
                try
                {
                    StreamWriter w = new StreamWriter(path, true);
                    w.WriteLine(Text);
                    w.Flush();
                    w.Close();
                    w = null;
                    LogFilePath = null;
                    path = null;
                }
                catch (Exception ex)
                {
                }
            }
            catch (Exception ex)
            {
                // Do Nothing. If any Error Comes, Not Able to Log it to Text File
            }
        }

        /// <summary>
        /// Follows the same folder and file-name selection as WriteLog but targets the Logs
        /// subfolder and writes Text exactly as given, with no timestamp or prefix.
        /// </summary>
        public static void WriteToTextFile(string Text, string type, string ThreadName = "")
        {
            try
            {
                string path = LogFilePath;
                bool? Iscreated = false;
                if (string.IsNullOrEmpty(path) == false)
                {
                    try
                    {
                        path = path + "\\Logs";
                        if (Directory.Exists(path) == false)
                        {
                            Directory.CreateDirectory(path);
                            Iscreated = true;
                        }
                        else
                            Iscreated = true;
                    }
                    catch (Exception ex)
                    {
                        Iscreated = false;
                    }

                    if (Convert.ToBoolean(Iscreated) == true)
                    {
                        string filename = "";
                        if (type.ToLower() == "category") { filename = CategoryErrorLogFileName; }
                        else if (type.ToLower() == "item") { filename = ItemErrorLogFileName; }
                        else if (type.ToLower() == "seller") { filename = SellerErrorLogFileName; }
                        if (string.IsNullOrEmpty(filename) == false)
                        {
                            try
                            {
                                StreamWriter w = new StreamWriter(path + "\\" + filename, true);
                                w.WriteLine(Text);
                                w.Flush();
                                w.Close();
                                w.Dispose();
                                w = null;
                                Iscreated = null;
                                filename = null;
                                path = null;
                            }
                            catch (Exception ex)
                            { }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Do Nothing. If any Error Comes, Not Able to Log it to Text File
            }
        }

        /// <summary>
        /// This method writes the Error Log into common Error Log file
        /// </summary>
        /// <param name="MethodName">Method Name that failed while execution</param>
        /// <param name="ErrorMessage">Failure Log Message</param>
        /// <param name="ThreadName">Thread Name Initiate to fetch data</param>
        public static void WriteDataExtractionErrorLog(string MethodName, string ErrorMessage, string ThreadName)
        {
            // Writes to fixed file names chosen by ThreadName rather than to the configurable
            // static file-name fields, placing them in the same ErrorLog folder that WriteLog
            // uses.
            try
            {
                string path = LogFilePath;
                bool? Iscreated = false;
                if (string.IsNullOrEmpty(path) == false)
                {
                    try
                    {
                        path = path + "\\ErrorLog";
                        if (Directory.Exists(path) == false)
                        {
                            Directory.CreateDirectory(path);
                            Iscreated = true;
                        }
                        else
                            Iscreated = true;
                    }
                    catch (Exception ex)
                    {
                        Iscreated = false;
                    }

                    if (Convert.ToBoolean(Iscreated) == true)
                    {
                        string filename = "";
                        // For example, "Seller" in any letter case selects
                        // SellerDataExtractionErrorLog.txt, while any other value writes nothing.
                        if (ThreadName.ToLower() == "category") { filename = "CategoryDataExtractionErrorLog.txt"; }
                        else if (ThreadName.ToLower() == "item") { filename = "ItemDataExtractionErrorLog.txt"; }
                        else if (ThreadName.ToLower() == "seller") { filename = "SellerDataExtractionErrorLog.txt"; }
                        if (string.IsNullOrEmpty(filename) == false)
                        {
                            try
                            {
                                StreamWriter w = new StreamWriter(path + "\\" + filename, true);
                                w.WriteLine("MethodName : " + MethodName + ", ErrorMessage : " + ErrorMessage + ", Datetime : " + DateTime.Now);
                                w.Flush();
                                w.Close();
                                w = null;
                                filename = null;
                                Iscreated = null;
                                path = null;
                            }
                            catch (Exception ex)
                            { }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Do Nothing. If any Error Comes, Not Able to Log it to Text File
            }
        }

        /// <summary>
        /// Writes every ErrorLogResult as a numbered line to the Logs file chosen by type, then a
        /// dashed separator line. An empty list produces only the separator.
        /// </summary>
        public static void WriteToTextFileCategoryLog(System.Collections.Generic.List<ErrorLogResult> objErrorLogResult, string type, string ThreadName = "")
        {
            try
            {
                string path = LogFilePath; 
                bool? Iscreated = false;
                if (string.IsNullOrEmpty(path) == false)
                {
                    try
                    {
                        path = path + "\\Logs";
                        if (Directory.Exists(path) == false)
                        {
                            Directory.CreateDirectory(path);
                            Iscreated = true;
                        }
                        else
                            Iscreated = true;
                    }
                    catch (Exception ex)
                    {
                        Iscreated = false;
                    }

                    if (Convert.ToBoolean(Iscreated) == true)
                    {
                        string filename = "";
                        if (type.ToLower() == "category") { filename = CategoryErrorLogFileName; }
                        else if (type.ToLower() == "item") { filename = ItemErrorLogFileName; }
                        else if (type.ToLower() == "seller") { filename = SellerErrorLogFileName; }
                        if (string.IsNullOrEmpty(filename) == false)
                        {
                            try
                            {
                                StreamWriter w = new StreamWriter(path + "\\" + filename, true);
                                // Numbering restarts at 1 on every call, so each batch in the file
                                // is numbered on its own and marked off by the separator.
                                int i = 0;
                                foreach (ErrorLogResult Result in objErrorLogResult)
                                {
                                    // For example, the second result is written as "2.
                                    // ProductCode : ..." with two spaces after the number.
                                    w.WriteLine((i + 1).ToString() + ".  ProductCode : " + Result.ProductCode + "  CategoryCode : " + Result.CategoryCode + "  Reason : " + Result.Reason);
                                    i++;
                                }
                                // This call uses the WriteLine(format, arg0, arg1) overload, and
                                // because the dashes contain no placeholders, the two extra
                                // arguments are ignored and only the dashes are written.
                                w.WriteLine("-------------------------------------------------------------------------------", "Category", ThreadName);
                                w.Flush();
                                w.Close();
                                w = null;
                                Iscreated = null;
                                path = null;
                                filename = null;
                            }
                            catch (Exception ex)
                            { }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Do Nothing. If any Error Comes, Not Able to Log it to Text File
            }
        }
        #endregion
    }
}
