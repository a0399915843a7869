/*
 * Holds the API base URL shared by the request classes, plus two JavaScriptSerializer helpers that
 * turn objects into JSON and back.
 */
using System;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;

namespace MercadoLibre.Classes
{
    class Common
    {
        /// <summary>
        /// Read once from the MercadoLibreApiUrl app setting, with a built-in default when the key
        /// is missing.
        /// </summary>
        public static string ApiUrl = System.Configuration.ConfigurationManager.AppSettings["MercadoLibreApiUrl"] ?? "https://api.mercadolibre.com";
        /// <summary>
        /// Calls on one instance run one at a time because the method locks on that instance. Any
        /// serializer error is logged and gives an empty string.
        /// </summary>
        public string ConvertListToJson(object obj)
        {
            try
            {
                lock (this)
                {
                    var javaScriptSerializer = new JavaScriptSerializer();
                    return javaScriptSerializer.Serialize(obj);
                }
            }
            catch (Exception ex)
            {
                ConsoleApplication1.Program.AddException("Common ConvertListToJson", ex, "Item");
            }
            return "";
        }
        /// <summary>
        /// Deserialize errors are not caught here and reach the caller.
        /// </summary>
        public object JsonToObject<T>(string JSONString)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            object obj = serializer.Deserialize<T>(JSONString);
            serializer = null;
            return obj;
        }
    }
}
