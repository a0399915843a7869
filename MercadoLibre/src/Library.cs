/*
 * Appends error entries to a log file in the directory named by the "ErrorLogPath" app setting,
 * under the file name held in the static ErrorLogFileName field, which callers set before logging.
 * One overload writes a method name, exception message, inner exception and timestamp; the other
 * writes a timestamped message. Both create the directory when missing and catch and ignore any
 * exception, so a logging failure does not reach the caller.
 */
using System;
using System.IO;
using System.Configuration;
using System.Linq;
using System.Net.Mail;
using System.Web;
using System.ServiceProcess;

namespace MercadoLibre
{
    public static class Library
    {
        /// <summary>
        /// Shared by both overloads and trimmed at each use; while it is blank the exception
        /// overload writes nothing.
        /// </summary>
        public static string ErrorLogFileName = "";


        /// <summary>
        /// Subprocedure to Write error log details
        /// </summary>
        /// <param name="MethodName"></param>
        /// <param name="ex"></param>
        public static void WriteErrorLog(string MethodName, Exception ex)
        {
            StreamWriter sw = null;
            try
            {
                string ErrorLogPath = ConfigurationManager.AppSettings["ErrorLogPath"];
                bool IsPathAvailable = false;
                // With no configured path nothing is logged.
                if (!string.IsNullOrEmpty(ErrorLogPath))
                {
                    try
                    {
                        if (!Directory.Exists(ErrorLogPath))
                        {
                            Directory.CreateDirectory(ErrorLogPath);
                            IsPathAvailable = true;
                        }
                        else
                        {
                            IsPathAvailable = true;
                        }
                    }
                    catch (Exception eDir)
                    {
                        // A directory that cannot be created drops the entry silently instead of
                        // failing the caller.
                        IsPathAvailable = false;
                    }

                    if (IsPathAvailable)
                    {
                        if (!string.IsNullOrEmpty(ErrorLogFileName.Trim()))
                        {
                            sw = new StreamWriter(ErrorLogPath + @"\" + ErrorLogFileName.Trim(), true);
                            // The inner exception is written in full through ToString, or left
                            // empty when there is none.
                            sw.WriteLine("MethodName : " + MethodName + ", " + "ErrorMessage : " + ex.Message.Trim() + ", InnerExceptioin : " + (ex.InnerException != null ? ex.InnerException.ToString() : "") + ", Datetime : " + System.DateTime.Now);
                            sw.Flush();
                            sw.Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                //No action will be performed, just block will be executed
            }
        }

        /// <summary>
        /// Subprocedure to Write error log details
        /// </summary>
        /// <param name="Message"></param>
        public static void WriteErrorLog(string Message)
        {
            StreamWriter sw = null;
            try
            {
                string ErrorLogPath = ConfigurationManager.AppSettings["ErrorLogPath"];

                if (!string.IsNullOrEmpty(ErrorLogPath))
                {
                    // For "C:\Logs" and "app.log" the parts are "C:", "Logs" and "app.log";
                    // dropping the last part gives "C:\Logs", the directory checked and created
                    // below.
                    var PathArray = (ErrorLogPath + @"\" + ErrorLogFileName.Trim()).Split('\\');
                    if (PathArray.Length > 0)
                    {
                        var path = string.Join("\\", PathArray.Take(PathArray.Length - 1));
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }
                    }
                    // The true argument appends to an existing file rather than overwriting it.
                    sw = new StreamWriter(ErrorLogPath + @"\" + ErrorLogFileName.Trim(), true);
                    sw.WriteLine(DateTime.Now.ToString() + " : " + Message);
                    sw.Flush();
                    sw.Close();
                }
            }
            catch (Exception e)
            {
                //No action will be performed, just block will be executed
            }
        }


    }
}
