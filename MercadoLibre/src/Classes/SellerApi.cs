/*
 * Looks up one seller through the marketplace users endpoint and deserializes the reply into a
 * Json_Seller, retrying failed requests up to MaxRequestCount times. Each try sends a GET, reads
 * the body as UTF-8 and deserializes it. A success resets the failure counter to zero, which ends
 * the loop. Each failure clears the result, so the method returns null once the limit is spent.
 * Only the last failed attempt is logged, through AddException and ErrorLog.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;
using System.Net.NetworkInformation;


namespace MercadoLibre.Classes
{
    class SellerApi
    {
        /// <summary>
        /// At least one request is made, because the do-while tests the counter only after the
        /// first attempt; a limit of 1 means no retry.
        /// </summary>
        public Json_Seller GetSellerDetailsBySellerID(string _SellerID, int MaxRequestCount)
        {
            Json_Seller seller = null;
            int count = 0;
            string seller_id = _SellerID;
            do
            {
                HttpWebResponse response = null;
                StreamReader readStream = null;
                try
                {
                    HttpWebRequest request = WebRequest.Create(Common.ApiUrl + "/users/" + seller_id) as HttpWebRequest;
                    request.Method = "GET";
                    request.ContentType = "application/x-www-form-urlencoded";
                    response = (HttpWebResponse)request.GetResponse();
                    Encoding encode = System.Text.Encoding.GetEncoding("utf-8");
                    readStream = new StreamReader(response.GetResponseStream(), encode);
                    string json = readStream.ReadToEnd();
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    seller = serializer.Deserialize<Json_Seller>(json);
                    response.Close();
                    json = null;
                    encode = null;
                    readStream.Close();
                    readStream.Dispose();
                    request = null;
                    serializer = null;
                    count = 0;
                }
                catch (Exception ex)
                {
                    count = count + 1;
                    seller_id = _SellerID;
                    seller = null;
                    // With a limit of 3, the first and second failures retry silently, and the
                    // third writes both log entries before the loop ends.
                    if (count >= MaxRequestCount)
                    {
                        AddException("GetSellerDetailsBySellerID > Seller = " + seller_id + " count =" + count.ToString(), ex, "Seller");
                        ErrorLog.WriteDataExtractionErrorLog("GetSellerDetailsBySellerID > Seller = " + seller_id, ex.Message.ToString(), "Seller");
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
            return seller;
        }

        /// <summary>
        /// Swallows its own errors so a failing log write cannot escape the retry loop's catch
        /// block.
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
