/*
 * Wraps stored-procedure calls, CSV loading, JSON building, date parsing and file logging. Most
 * methods turn any exception into null, false or an empty string instead of throwing. Each
 * database method builds a fresh DBUtility, adds named parameters, runs one procedure and returns
 * either the first result table, the whole DataSet or a bool. Session lookups and log-path mapping
 * go through HttpContext.Current, so those members need a live request. Both logging methods
 * append to the same file, and GetJson is the only method here that writes to it itself.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;
using System.IO;
using DataAccessLogic;
using System.Web.Script.Serialization;
using System.Reflection;
using Microsoft.VisualBasic.FileIO;

namespace BusinessLogic
{
    public class BusinessClass
    {
        /// <summary>
        /// Members after Ready count up from its value 1, so Starting is 2, Started is 3 and so on
        /// up to Stop at 10.
        /// </summary>
        public enum ThreadStatus
        {
            Ready = 1,
            Starting,
            Started,
            Completed,
            Stopping,
            Stopped,
            Pausing,
            Paused,
            Running,
            Stop,
        }

        /// <summary>
        /// Every database method except GetSystemFlags reassigns this to a new DBUtility before
        /// adding parameters, so each call's parameters go to a fresh instance; GetSystemFlags uses
        /// a local variable and leaves this field as it was.
        /// </summary>
        DBUtility objDBUtility;
        public BusinessClass() { }

        /// <summary>
        /// Builds a table of string columns from a CSV file. The first line is split on bare commas
        /// to name the columns, while each later line goes through TextFieldParser, which honours
        /// quoted fields: under the header Code,Name the line A1,"Shoes, red" gives A1 and Shoes,
        /// red. Any failure makes the whole result null rather than a partial table, for example an
        /// empty file, a duplicate header, or a line with fewer fields than headers.
        /// </summary>
        public DataTable ConvertCSVtoDataTable(string strFilePath)
        {
            DataTable dt = null;
            try
            {
                using (StreamReader sr = new StreamReader(strFilePath))
                {
                    string[] headers = sr.ReadLine().Split(',');
                    dt = new DataTable();
                    foreach (string header in headers)
                    {
                        dt.Columns.Add(header);
                    }
                    while (!sr.EndOfStream)
                    {
                        // Each line is parsed on its own through a StringReader, so a quoted value
                        // cannot span lines. A blank line makes ReadFields return null, which
                        // becomes a single empty field, so a blank line only loads when there is
                        // one header column.
                        string[] fields = new TextFieldParser(new StringReader(sr.ReadLine())) { Delimiters = new[] { "," }, TrimWhiteSpace = false }.ReadFields() ?? new[] { "" };
                        DataRow dr = dt.NewRow();
                        // The loop runs over the header count, not the field count, so fields
                        // beyond the last header are dropped.
                        for (int i = 0; i < headers.Length; i++)
                        {
                            dr[i] = fields[i];
                        }
                        dt.Rows.Add(dr);
                    }
                }

            }
            catch (Exception)
            {
                dt = null;
            }
            return dt;
        }

        /// <summary>
        /// Sends the whole XML text as one LongText input sized by its character count. Returns the
        /// first table the procedure yields, or null when it yields none or anything throws.
        /// </summary>
        public DataTable ImportCategoryData(string XmlCategoryData)
        {
            DataTable dtResult = null;
            try
            {
                objDBUtility = new DBUtility();
                objDBUtility.AddParameters("xmlDoc", DBUtilDBType.LongText, DBUtilDirection.In, XmlCategoryData.Length, XmlCategoryData);
                DataSet dsResult = objDBUtility.Execute_StoreProc_DataSet("Import_category_Data");
                if (dsResult != null && dsResult.Tables.Count > 0)
                {
                    dtResult = dsResult.Tables[0];
                }
            }
            catch (Exception)
            {
                dtResult = null;
            }
            return dtResult;
        }

        /// <summary>
        /// Returns the bool from Execute_StoreProc directly; a null code or permalink throws on
        /// .Length and is reported as false.
        /// </summary>
        public Boolean UpdatePermalinkOfCategoryByCategoryCode(string CategoryCode, string Permalink)
        {
            bool bRetVal = false;
            try
            {
                objDBUtility = new DBUtility();
                objDBUtility.AddParameters("_CategoryCode", DBUtilDBType.Text, DBUtilDirection.In, CategoryCode.Length, CategoryCode);
                objDBUtility.AddParameters("_Permalink", DBUtilDBType.Text, DBUtilDirection.In, Permalink.Length, Permalink); ;
                bRetVal = objDBUtility.Execute_StoreProc("UPDATE_PERMALINK_OF_CATEGORY_BY_CATEGORY_CODE");
            }
            catch (Exception)
            {
                bRetVal = false;
            }
            return bRetVal;
        }

        /// <summary>
        /// Single-table read with no parameters; returns null when no table comes back or the call
        /// fails.
        /// </summary>
        public DataTable GetCategoryData()
        {
            DataTable dtResult = null;
            try
            {
                objDBUtility = new DBUtility();
                DataSet dsResult = objDBUtility.Execute_StoreProc_DataSet("GET_CATEGORY_DETAILS_OF_IMPORT_CATEGORY");
                if (dsResult != null && dsResult.Tables.Count > 0)
                {
                    dtResult = dsResult.Tables[0];
                }
            }
            catch (Exception)
            {
                dtResult = null;
            }
            return dtResult;
        }

        /// <summary>
        /// Decides the result from an output parameter, not the procedure's return value. Result is
        /// registered as an Out Boolean seeded with false and read back as a string after the call.
        /// Only the exact text 1 yields true; any other text, a null argument or an exception gives
        /// false.
        /// </summary>
        public Boolean ValidateUser(string UserName, string Password)
        {
            bool bRetVal = false;
            try
            {
                objDBUtility = new DBUtility();
                objDBUtility.AddParameters("_UserName", DBUtilDBType.Text, DBUtilDirection.In, UserName.Length, UserName);
                objDBUtility.AddParameters("_Password", DBUtilDBType.Text, DBUtilDirection.In, Password.Length, Password);
                objDBUtility.AddParameters("Result", DBUtilDBType.Boolean, DBUtilDirection.Out, 4, bRetVal);
                // The bool this call returns is discarded; only the Result output parameter
                // decides the outcome.
                objDBUtility.Execute_StoreProc("VALIDATE_USER");
                string outputResult = objDBUtility.getOutputParameterValue("Result");

                if (outputResult == "1")
                {
                    bRetVal = true;
                }
                else
                {
                    bRetVal = false;
                }
            }
            catch (Exception)
            {
                bRetVal = false;
            }
            return bRetVal;
        }

        /// <summary>
        /// Success is whatever Execute_StoreProc reports; a null argument throws on .Length and
        /// becomes false.
        /// </summary>
        public bool UpdateUserName(string UserName, string CurrentUserName)
        {
            bool bRetVal = false;
            try
            {
                objDBUtility = new DBUtility();
                objDBUtility.AddParameters("_UserName", DBUtilDBType.Text, DBUtilDirection.In, UserName.Length, UserName);
                objDBUtility.AddParameters("_CurrentUserName", DBUtilDBType.Text, DBUtilDirection.In, CurrentUserName.Length, CurrentUserName);
                bRetVal = objDBUtility.Execute_StoreProc("UPDATE_USER_NAME");
            }
            catch (Exception ex)
            {
                bRetVal = false;
            }
            return bRetVal;
        }

        /// <summary>
        /// Same shape as UpdateUserName, with the row chosen by CurrentUserName and null input
        /// reported as false.
        /// </summary>
        public bool UpdateUserPassword(string Password, string CurrentUserName)
        {
            bool bRetVal = false;
            try
            {
                objDBUtility = new DBUtility();
                objDBUtility.AddParameters("_Password", DBUtilDBType.Text, DBUtilDirection.In, Password.Length, Password);
                objDBUtility.AddParameters("_CurrentUserName", DBUtilDBType.Text, DBUtilDirection.In, CurrentUserName.Length, CurrentUserName);
                bRetVal = objDBUtility.Execute_StoreProc("UPDATE_USER_PASSWORD");
            }
            catch (Exception ex)
            {
                bRetVal = false;
            }
            return bRetVal;
        }

        /// <summary>
        /// Treats the request as logged in when the session holds any non-null UserName value.
        /// Without a current HttpContext or session, the lookup throws and the result is false.
        /// </summary>
        public Boolean CheckUserLoginOrNot()
        {
            try
            {
                if (HttpContext.Current.Session["UserName"] == null)
                {
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the first table for the given user name, or null when there is no table, the
        /// name is null or any error occurs.
        /// </summary>
        public DataTable GetUserLoginDetailsByUserName(string UserName)
        {
            DataTable dtResult = null;
            try
            {
                DataSet dsData = null;
                objDBUtility = new DBUtility();
                objDBUtility.AddParameters("_UserName", DBUtilDBType.Text, DBUtilDirection.In, UserName.Length, UserName);
                dsData = objDBUtility.Execute_StoreProc_DataSet("GET_LOGIN_DETAILS");
                if (dsData != null && dsData.Tables.Count > 0)
                {
                    dtResult = dsData.Tables[0];
                }
            }
            catch (Exception)
            {
                dtResult = null;
            }
            return dtResult;
        }

        /// <summary>
        /// Unlike the other readers, this returns the whole DataSet, so every table the procedure
        /// yields reaches the caller. Each string is passed as Text sized by its length. The first
        /// six arguments must be non-null, or the call returns null.
        /// </summary>
        public DataSet GetWeeklyReport(string ColumnList, string WeekList, string CategoryDepth, string WhereClause, string StartIndex, string EndIndex, string SortColumn, string SortDirection)
        {
            DataSet dsResult = null;
            try
            {
                objDBUtility = new DBUtility();
                objDBUtility.AddParameters("ColumnList", DBUtilDBType.Text, DBUtilDirection.In, ColumnList.Length, ColumnList);
                objDBUtility.AddParameters("WeekList", DBUtilDBType.Text, DBUtilDirection.In, WeekList.Length, WeekList);
                objDBUtility.AddParameters("CategoryDepth", DBUtilDBType.Text, DBUtilDirection.In, CategoryDepth.Length, CategoryDepth);
                objDBUtility.AddParameters("WhereClause", DBUtilDBType.Text, DBUtilDirection.In, WhereClause.Length, WhereClause);
                objDBUtility.AddParameters("StartIndex", DBUtilDBType.Text, DBUtilDirection.In, StartIndex.Length, StartIndex);
                objDBUtility.AddParameters("EndIndex", DBUtilDBType.Text, DBUtilDirection.In, EndIndex.Length, EndIndex);
                // Sort column and direction may be null or empty: their size falls back to 0
                // instead of throwing on .Length.
                objDBUtility.AddParameters("SortColumn", DBUtilDBType.Text, DBUtilDirection.In, String.IsNullOrEmpty(SortColumn) ? 0 : SortColumn.Length, SortColumn);
                objDBUtility.AddParameters("SortDirection", DBUtilDBType.Text, DBUtilDirection.In, String.IsNullOrEmpty(SortDirection) ? 0 : SortDirection.Length, SortDirection);

                dsResult = objDBUtility.Execute_StoreProc_DataSet("GET_WEEKLY_REPORT");
            }
            catch (Exception)
            {
                dsResult = null;
            }
            return dsResult;
        }

        /// <summary>
        /// Both nullable indexes are sent as Text with a fixed size of 7 whatever their value.
        /// Filter defaults to empty so callers may omit it; passing null throws on .Length and
        /// yields null.
        /// </summary>
        public DataTable GetSellerDetails(int? StartIndex, int? EndIndex, string Filter = "")
        {
            DataTable dtResult = null;
            try
            {
                DataSet dsResult = null;
                objDBUtility = new DBUtility();
                objDBUtility.AddParameters("StartIndex", DBUtilDBType.Text, DBUtilDirection.In, 7, StartIndex);
                objDBUtility.AddParameters("EndIndex", DBUtilDBType.Text, DBUtilDirection.In, 7, EndIndex);
                objDBUtility.AddParameters("Filter", DBUtilDBType.Text, DBUtilDirection.In, Filter.Length, Filter);

                dsResult = objDBUtility.Execute_StoreProc_DataSet("GET_SELLER_DETAILS");
                if (dsResult != null && dsResult.Tables.Count > 0)
                {
                    dtResult = dsResult.Tables[0];
                }
            }
            catch (Exception)
            {
                dtResult = null;
            }
            return dtResult;
        }

        /// <summary>
        /// Same paging and filter parameters as GetSellerDetails, sent to the location procedure
        /// instead.
        /// </summary>
        public DataTable GetLocationDetails(int? StartIndex, int? EndIndex, string Filter = "")
        {
            DataTable dtResult = null;
            try
            {
                DataSet dsResult = null;
                objDBUtility = new DBUtility();
                objDBUtility.AddParameters("StartIndex", DBUtilDBType.Text, DBUtilDirection.In, 7, StartIndex);
                objDBUtility.AddParameters("EndIndex", DBUtilDBType.Text, DBUtilDirection.In, 7, EndIndex);
                objDBUtility.AddParameters("Filter", DBUtilDBType.Text, DBUtilDirection.In, Filter.Length, Filter);

                dsResult = objDBUtility.Execute_StoreProc_DataSet("GET_LOCATION_DETAILS");
                if (dsResult != null && dsResult.Tables.Count > 0)
                {
                    dtResult = dsResult.Tables[0];
                }
            }
            catch (Exception)
            {
                dtResult = null;
            }
            return dtResult;
        }

        /// <summary>
        /// Overload that calls the same location procedure with no parameters, leaving paging and
        /// filtering unset.
        /// </summary>
        public DataTable GetLocationDetails()
        {
            DataTable dtResult = null;
            try
            {
                DataSet dsResult = null;
                objDBUtility = new DBUtility();
                dsResult = objDBUtility.Execute_StoreProc_DataSet("GET_LOCATION_DETAILS");
                if (dsResult != null && dsResult.Tables.Count > 0)
                {
                    dtResult = dsResult.Tables[0];
                }
            }
            catch (Exception)
            {
                dtResult = null;
            }
            return dtResult;
        }

        /// <summary>
        /// Parameterless single-table read; returns null when no table comes back or the call
        /// fails.
        /// </summary>
        public DataTable GetCategoryDetails()
        {
            DataTable dtResult = null;
            try
            {
                DataSet dsResult = null;
                objDBUtility = new DBUtility();
                dsResult = objDBUtility.Execute_StoreProc_DataSet("GET_CATEGORY_DETAILS");
                if (dsResult != null && dsResult.Tables.Count > 0)
                {
                    dtResult = dsResult.Tables[0];
                }
            }
            catch (Exception)
            {
                dtResult = null;
            }
            return dtResult;
        }

        #region Common Function

        //Write Error Log File
        public static void AddErrorLog(string MethodName=null, Exception Ex =null, string str=null)
        {
            // The Log folder is resolved through HttpContext.Current, so calls need an active
            // request. Folder mapping and creation sit outside the try, so their failures reach
            // the caller, while write failures below are swallowed.
            String full_path = HttpContext.Current.Server.MapPath("~/Log");
            String path = full_path + "\\ErrorLog.txt";
            if (!Directory.Exists(full_path))
            {
                Directory.CreateDirectory(full_path);
            }
            try
            {
                // Opens in append mode, so entries build up in ErrorLog.txt across calls.
                StreamWriter sw = new StreamWriter(path, true);

                // Writes one line per call, and every argument is optional. A missing exception
                // leaves Message and InnerException empty; an inner exception is written in full
                // through ToString, including its stack trace.
                sw.WriteLine("Method Name : " + MethodName + " Message : " + (Ex != null ? Ex.Message.Trim() : "") + " InnerException : " + (Ex != null ? Ex.InnerException != null ? Ex.InnerException.ToString().Trim() : "" : "") + " Datetime : " + System.DateTime.Now.ToLocalTime() + " str : " + str);
                sw.Flush();
                sw.Close();
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Appends raw text to the same ErrorLog.txt as AddErrorLog, with the same folder handling
        /// and the same silent handling of write errors.
        /// </summary>
        public static void WriteToTextFile(string Text)
        {
            String full_path = HttpContext.Current.Server.MapPath("~/Log");
            String path = full_path + "\\ErrorLog.txt";
            if (!Directory.Exists(full_path))
            {
                Directory.CreateDirectory(full_path);
            }

            try
            {
                StreamWriter sw = new StreamWriter(path, true);
                sw.WriteLine(Text);
                sw.Flush();
                sw.Close();
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Maps the first result table to SystemFlag objects through Helper.DataTableToList.
        /// Returns null when no table comes back or anything fails, so callers must tell null apart
        /// from an empty list.
        /// </summary>
        public List<SystemFlag> GetSystemFlags()
        {
            List<SystemFlag> lstSysFlag = null;
            try
            {
                // This local DBUtility shadows the field, which keeps its previous value.
                DBUtility objDBUtility = new DBUtility();
                DataSet dsData = objDBUtility.Execute_StoreProc_DataSet("GetSystemFlags");
                if (dsData != null && dsData.Tables.Count > 0)
                {
                    lstSysFlag = Helper.DataTableToList<SystemFlag>(dsData.Tables[0]);
                }
            }
            catch (Exception)
            {
                lstSysFlag = null;
            }
            return lstSysFlag;
        }

        /// <summary>
        /// Each text value is trimmed before sending, and its size is the trimmed length. Numbers
        /// and booleans are sized by the length of their text form: ID 42 gives 2, IsActive true
        /// gives 4 from True, and false gives 5 from False.
        /// </summary>
        public Boolean UpdateSystemFlag(int ID, string SystemFlagName, string Title, int FlagGroupID, string Value, string DefaultValue, int DisplayOrder, Boolean IsActive, Boolean IsDelete)
        {
            bool bRetVal = false;
            try
            {
                objDBUtility = new DBUtility();
                objDBUtility.AddParameters("_ID", DBUtilDBType.Integer, DBUtilDirection.In, ID.ToString().Trim().Length, ID);
                objDBUtility.AddParameters("_SystemFlagName", DBUtilDBType.Varchar, DBUtilDirection.In, SystemFlagName.Trim().Length, SystemFlagName.Trim());
                objDBUtility.AddParameters("_Title", DBUtilDBType.Varchar, DBUtilDirection.In, Title.Trim().Length, Title.Trim());
                objDBUtility.AddParameters("_FlagGroupID", DBUtilDBType.Integer, DBUtilDirection.In, FlagGroupID.ToString().Length, FlagGroupID);
                objDBUtility.AddParameters("_Value", DBUtilDBType.Varchar, DBUtilDirection.In, Value.Trim().Length, Value.Trim());
                objDBUtility.AddParameters("_DefaultValue", DBUtilDBType.Varchar, DBUtilDirection.In, DefaultValue.Trim().Length, DefaultValue.Trim());
                objDBUtility.AddParameters("_DisplayOrder", DBUtilDBType.Integer, DBUtilDirection.In, DisplayOrder.ToString().Length, DisplayOrder);
                objDBUtility.AddParameters("_IsActive", DBUtilDBType.Boolean, DBUtilDirection.In, IsActive.ToString().Length, IsActive);
                objDBUtility.AddParameters("_IsDelete", DBUtilDBType.Boolean, DBUtilDirection.In, IsDelete.ToString().Length, IsDelete);
                bRetVal = objDBUtility.Execute_StoreProc("UpdateSystemFlag");
            }
            catch (Exception)
            {
                bRetVal = false;
            }
            return bRetVal;
        }

        /// <summary>
        /// Serializes any object with JavaScriptSerializer; a serialization failure, such as a
        /// circular reference, returns an empty string instead of throwing.
        /// </summary>
        public string ConvertListToJson(object obj)
        {
            try
            {
                return new JavaScriptSerializer().Serialize(obj);
            }
            catch (Exception)
            {

                return "";
            }
        }

        /// <summary>
        /// Turns each row into a dictionary keyed by trimmed column name and serializes the list as
        /// a JSON array of objects, so a column Name holding Shoes gives [{"Name":"Shoes"}]. If two
        /// column names match after trimming, Add throws. That, a null table or any other failure
        /// is logged through AddErrorLog and yields an empty string.
        /// </summary>
        public string GetJson(DataTable dt)
        {
            string jsonResult = "";
            try
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
                Dictionary<string, object> row = null;
                foreach (DataRow dr in dt.Rows)
                {
                    row = new Dictionary<string, object>();
                    foreach (DataColumn col in dt.Columns)
                    {
                        row.Add(col.ColumnName.Trim(), dr[col]);
                    }
                    rows.Add(row);
                }
                jsonResult = serializer.Serialize(rows);
            }
            catch (Exception e)
            {
                // If AddErrorLog itself throws while mapping the log path without a live request,
                // that exception escapes this catch.
                AddErrorLog(MethodBase.GetCurrentMethod().Name, e, null);
                jsonResult = "";
            }
            return jsonResult;
        }

        /// <summary>
        /// Parses under the hi-IN culture, so the result does not depend on the server's own
        /// culture. With no try here, invalid or null input throws to the caller.
        /// </summary>
        public DateTime ConvertToDateTime(String Date)
        {
            return DateTime.Parse(Date, System.Globalization.CultureInfo.CreateSpecificCulture("hi-IN"));
        }

        /// <summary>
        /// Date must match format exactly, with names and separators read in the current culture; a
        /// mismatch throws FormatException to the caller.
        /// </summary>
        public DateTime ParseMyFormatDateTime(String Date, string format)
        {
            return DateTime.ParseExact(Date, format, System.Globalization.CultureInfo.CurrentCulture);
        }

        #endregion
    }
}
