/*
 * Fetches one marketplace item by ID with a retry loop, maps the Item into a Product, and
 * serializes lists of ThreadJSON to JSON. The fetch follows the same pattern as the category and
 * seller lookups: GET, read UTF-8, deserialize, reset the counter on success, and log only the
 * final failure. The three ConvertListToJson methods differ only in which Program lock field they
 * take. Calls that hold the same lock run one at a time.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Web.Script.Serialization;
using System.Collections.Generic;
using System.Linq;
namespace MercadoLibre.Classes
{
    class ItemApi
    {
        /// <summary>
        /// Returns null when every attempt fails, because the catch clears item. With
        /// MaxRequestCount 2, a failure sets count to 1; the retry succeeds and sets count to 0, so
        /// the loop exits with the item.
        /// </summary>
        public Item GetItemDetailsByItemID(string _Item_ID, int MaxRequestCount)
        {
            Item item = null;
            int count = 0;
            string Item_ID = _Item_ID;
            do
            {
                HttpWebResponse response = null;
                StreamReader readStream = null;
                try
                {
                    HttpWebRequest request = WebRequest.Create(Common.ApiUrl + "/items/" + Item_ID) as HttpWebRequest;
                    request.Method = "GET";
                    request.ContentType = "application/x-www-form-urlencoded";
                    response = (HttpWebResponse)request.GetResponse();
                    Encoding encode = System.Text.Encoding.GetEncoding("utf-8");
                    readStream = new StreamReader(response.GetResponseStream(), encode);
                    string json = readStream.ReadToEnd();
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    item = serializer.Deserialize<Item>(json);
                    response.Close();
                    readStream.Close();
                    json = null;
                    encode = null;
                    readStream.Dispose();
                    readStream = null;
                    response = null;
                    request = null;
                    serializer = null;
                    // Zero signals success, and the while test then ends the loop.
                    count = 0;
                }
                catch (Exception ex)
                {
                    count = count + 1;
                    Item_ID = _Item_ID;
                    item = null;
                    // Logged only when the attempt count reaches the limit; earlier failures retry
                    // silently.
                    if (count >= MaxRequestCount)
                    {
                        AddException("GetItemDetailsByItemID > Item = " + _Item_ID + " count =" + count.ToString(), ex, "Item");

                        ErrorLog.WriteDataExtractionErrorLog("GetItemDetailsByItemID > ItemCode = " + _Item_ID, ex.Message.ToString(), "Item");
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
            } while (count != 0 && count < MaxRequestCount);
            return item;
        }

        /// <summary>
        /// An instance method here, unlike the static versions in the category and seller classes.
        /// Errors from logging are swallowed.
        /// </summary>
        public void AddException(string MethodName, Exception Ex, string TypeOfThread)
        {
            try
            {
                ErrorLog.WriteLog(MethodName, Ex.Message.ToString(), (Ex.InnerException != null) ? Ex.InnerException.ToString() : "", TypeOfThread);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Any exception, including the NullReferenceException that a null objItem gives, is logged
        /// under TypeOfThread and yields null rather than a half-filled Product.
        /// </summary>
        public Product GetProductByItem(Item objItem, string TypeOfThread)
        {
            Product product = null;
            try
            {
                product = new Product();
                product.ProductCode = objItem.id;
                // Missing string fields become empty strings, so users of Product get "" instead
                // of null for these.
                product.ParentProductID = (objItem.parent_item_id != null) ? objItem.parent_item_id : "";
                product.CategoryID = (objItem.category_id != null) ? objItem.category_id : "";
                product.SellerID = (objItem.seller_id == null) ? "" : objItem.seller_id.ToString();
                product.ProductName = (objItem.title != null) ? objItem.title : "";
                product.BuyingMode = (objItem.buying_mode != null) ? objItem.buying_mode : "";
                product.Price = (objItem.price != null) ? objItem.price : "";
                // SoldQuantity is the one field passed through as null when it is missing.
                product.SoldQuantity = (objItem.sold_quantity == null) ? null : objItem.sold_quantity;
                product.PermaLink = (objItem.permalink != null) ? objItem.permalink : "";
                product.Status = (objItem.status != null) ? objItem.status : "";
            }
            catch (Exception ex)
            {
                AddException("GetProductByItem", ex, TypeOfThread);
                product = null;
            }

            return product;
        }

        /// <summary>
        /// obj must be a List&lt;ThreadJSON&gt;. A null or any other type throws inside the try,
        /// and the method then returns an empty string without logging. The list is copied to a new
        /// array before it is serialized.
        /// </summary>
        public string ConvertListToJson1(object obj)//ThreadJSON
        {
            try
            {
                lock (ConsoleApplication1.Program.IsLockConvertToJsonItem1)
                {
                    // The 200 ms pause happens while the lock is held, so calls sharing this lock
                    // complete at most about five per second.
                    System.Threading.Thread.Sleep(200);
                    var javaScriptSerializer = new JavaScriptSerializer();
                    string jsonString = javaScriptSerializer.Serialize(((List<ThreadJSON>)obj).Select(x => x).ToArray());
                    javaScriptSerializer = null;
                    return jsonString;
                }
            }
            catch (Exception)
            {
            }
            return "";
        }
        /// <summary>
        /// Same as ConvertListToJson1, but it locks on Program's IsLockConvertToJsonItem3 field.
        /// </summary>
        public string ConvertListToJson3(object obj)//ThreadJSON
        {
            try
            {
                lock (ConsoleApplication1.Program.IsLockConvertToJsonItem3)
                {
                    System.Threading.Thread.Sleep(200);
                    var javaScriptSerializer = new JavaScriptSerializer();
                    string jsonString = javaScriptSerializer.Serialize(((List<ThreadJSON>)obj).Select(x => x).ToArray());
                    javaScriptSerializer = null;
                    return jsonString;
                }
            }
            catch (Exception)
            {
            }
            return "";
        }
        /// <summary>
        /// Same as ConvertListToJson1, but it locks on Program's IsLockConvertToJsonItem2 field.
        /// </summary>
        public string ConvertListToJson2(object obj)//ThreadJSON
        {
            try
            {
                lock (ConsoleApplication1.Program.IsLockConvertToJsonItem2)
                {
                    System.Threading.Thread.Sleep(200);
                    var javaScriptSerializer = new JavaScriptSerializer();
                    string jsonString = javaScriptSerializer.Serialize(((List<ThreadJSON>)obj).Select(x => x).ToArray());
                    javaScriptSerializer = null;
                    return jsonString;
                }
            }
            catch (Exception)
            {
            }
            return "";
        }
    }
}
