/*
 * Queries the marketplace search endpoint for one category and deserializes the JSON reply into a
 * JSON_ITEM, retrying failed requests up to a caller-given limit. Each attempt builds the URL,
 * sends a GET, reads the body as UTF-8 and deserializes it. A success resets the failure counter
 * to zero, which ends the loop. Failures are logged through AddException and ErrorLog only once
 * the limit is reached.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Web.Script.Serialization;

namespace MercadoLibre.Classes
{
    class CategoryApi
    {
        /// <summary>
        /// Limit and offset are used only as a pair. With MaxRequestCount 3 and three failures,
        /// count goes 1, 2, 3, the third failure is logged and the loop stops. A MaxRequestCount of
        /// 0 or less still makes one attempt, because the do-while runs its body before testing.
        /// </summary>
        public JSON_ITEM GetProductDetailsByCategoryCode(string _CategoryCode, int? _Limit, int? _offset, int MaxRequestCount)
        {
            JSON_ITEM item = null;
            int count = 0;
            string category_code = _CategoryCode;
            int? limit = _Limit;
            int? offset = _offset;
           
            do
            {
                HttpWebResponse response = null;
                StreamReader readStream = null;
                try
                {
                    string url = "";
                    // Example: category ABC, limit 50, offset 100 gives
                    // /sites/MLM/search?category=ABC&limit=50&offset=100. If either value is null,
                    // both are left out of the URL.
                    if (limit != null && offset != null)
                    {
                        url = Common.ApiUrl + "/sites/MLM/search?category=" + category_code + "&limit=" + limit.ToString() + "&offset=" + offset;
                    }
                    else
                    {
                        url = Common.ApiUrl + "/sites/MLM/search?category=" + category_code;
                    }
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    request.Method = "GET";
                    request.ContentType = "application/x-www-form-urlencoded";
                    response = (HttpWebResponse)request.GetResponse();
                    Encoding encode = System.Text.Encoding.GetEncoding("utf-8");
                    readStream = new StreamReader(response.GetResponseStream(), encode);
                    string json = readStream.ReadToEnd();
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    item = serializer.Deserialize<JSON_ITEM>(json);
                    response.Close();                    
                    json = null;
                    encode = null;
                    readStream.Close();
                    readStream.Dispose();
                    request = null;
                    serializer = null;
                    // Zero marks success and is what lets the while condition end the loop.
                    count = 0;
                }
                catch (Exception ex)
                {
                    count = count + 1;
                    category_code= _CategoryCode;
                    limit = _Limit;
                    offset = _offset;
                    // Earlier failures retry silently; only the attempt that reaches the limit
                    // writes to both logs.
                    if (count >= MaxRequestCount)
                    {
                        AddException("GetProductDetailsByCategoryCode > Category = " + category_code + " count =" + count.ToString(), ex,"Category");
                        ErrorLog.WriteDataExtractionErrorLog("GetProductDetailsByCategoryCode > Category = " + category_code, ex.Message.ToString(), "Category");
                    }

                }
                finally
                {
                    if (readStream != null)
                    {
                        readStream.Close();
                    }
                    if (response != null)
                    {
                        response.Close();
                    }
                }

            }
            while (count != 0 && count < MaxRequestCount);
            return item;
        }

        /// <summary>
        /// Logs the message, plus the full inner exception text when there is one. Any error from
        /// logging itself is swallowed so it cannot escape the retry loop's catch block.
        /// </summary>
        public static void AddException(string MethodName, Exception Ex, string TypeOfThread)
        {
            try
            {
                ErrorLog.WriteLog(MethodName, Ex.Message.ToString(), (Ex.InnerException != null) ? Ex.InnerException.ToString() : "", TypeOfThread);
            }
            catch (Exception)
            {
            }
        }
    }
}
