/*
 * Stand-in for the MercadoLibre REST API (https://api.mercadolibre.com), which cannot be reached from here.
 * It answers the four calls the crawler and the admin site make, from a data file of categories, items
 * and users (data.json beside it is a small one):
 *   GET /sites/{site}/search?category=&limit=&offset=  the category's items, paged (CategoryApi, JSON_ITEM)
 *   GET /items/{id}                                    one item (ItemApi, Item)
 *   GET /users/{id}                                    one user (SellerApi, Json_Seller)
 *   GET /categories/{code}                             one category with its permalink (ImportCategory)
 * An unknown id, category or path answers 404.
 * Start: mono MercadoLibreApiStub.exe DATAFILE [PREFIX]   (PREFIX defaults to http://127.0.0.1:8090/)
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

class Program
{
    static readonly JavaScriptSerializer Json = new JavaScriptSerializer();
    static Dictionary<string, Dictionary<string, object>> Categories, Items, Users;

    static void Main(string[] args)
    {
        var data = (Dictionary<string, object>)Json.DeserializeObject(File.ReadAllText(args[0]));
        Categories = ById(data, "categories");
        Items = ById(data, "items");
        Users = ById(data, "users");
        var listener = new HttpListener();
        listener.Prefixes.Add(args.Length > 1 ? args[1] : "http://127.0.0.1:8090/");
        listener.Start();
        Console.WriteLine("MercadoLibre API stand-in on " + listener.Prefixes.First());
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            object body = Answer(context.Request);
            context.Response.StatusCode = body == null ? 404 : 200;
            byte[] bytes = Encoding.UTF8.GetBytes(Json.Serialize(body ?? new Dictionary<string, object> { { "message", "not_found" }, { "status", 404 } }));
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    static Dictionary<string, Dictionary<string, object>> ById(Dictionary<string, object> data, string name)
    {
        return ((object[])data[name]).Cast<Dictionary<string, object>>().ToDictionary(x => x["id"].ToString());
    }

    static object Answer(HttpListenerRequest request)
    {
        string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
        Dictionary<string, object> found;
        if (path.Length == 3 && path[0] == "sites" && path[2] == "search")
            return Search(request.QueryString["category"], request.QueryString["limit"], request.QueryString["offset"]);
        if (path.Length != 2)
            return null;
        if (path[0] == "items" && Items.TryGetValue(path[1], out found)) return found;
        if (path[0] == "users" && Users.TryGetValue(path[1], out found)) return found;
        if (path[0] == "categories" && Categories.TryGetValue(path[1], out found)) return found;
        return null;
    }

    static object Search(string category, string limitText, string offsetText)
    {
        if (category == null || !Categories.ContainsKey(category))
            return null;
        int limit = limitText == null ? 50 : int.Parse(limitText), offset = offsetText == null ? 0 : int.Parse(offsetText);
        List<Dictionary<string, object>> items = Items.Values.Where(x => (string)x["category_id"] == category).ToList();
        string[] fields = { "id", "title", "price", "currency_id", "available_quantity", "sold_quantity", "buying_mode", "permalink", "category_id", "address" };
        var results = items.Skip(offset).Take(limit).Select(item =>
        {
            Dictionary<string, object> result = fields.Where(item.ContainsKey).ToDictionary(f => f, f => item[f]);
            result["seller"] = new Dictionary<string, object> { { "id", item["seller_id"] } };
            return result;
        });
        return new Dictionary<string, object>
        {
            { "site_id", "MLM" },
            { "paging", new Dictionary<string, object> { { "total", items.Count }, { "offset", offset }, { "limit", limit } } },
            { "results", results.ToList() }
        };
    }
}
