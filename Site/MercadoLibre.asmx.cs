/*
 * Exposes database stored procedures as ASMX web methods that return JSON strings or booleans.
 * Read methods run a procedure through a new DBUtility and pass its first result table to GetJson,
 * which turns each row into a name-to-value map and serializes the list as a JSON array. Write
 * methods take JSON text and deserialize it into PGI, Product or Seller objects. They reserialize
 * those objects as XML under a fixed root element and send that XML as a single procedure
 * parameter. Check methods and the two sync writers register a Boolean output parameter, run the
 * procedure, then read that parameter back as a string.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using System.Xml.Serialization;
using DataAccessLogic;
using System.IO;
using System.Data;
using System.Web.Script.Serialization;

/// <summary>
/// Summary description for MercadoLibre
/// </summary>
[WebService(Namespace = "http://tempuri.org/")]
[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
public class MercadoLibre : System.Web.Services.WebService
{
    /// <summary>
    /// No state is set up here; each web method creates its own DBUtility, so calls share nothing
    /// through this instance.
    /// </summary>
    public MercadoLibre()
    {
    }

    /// <summary>
    /// Get Category
    /// </summary>
    [WebMethod]
    public string GetCategories()
    {
        // Stays empty when the procedure returns no DataSet or no tables; a table with no rows
        // still yields "[]" from GetJson.
        string result = "";
        try
        {
            DataSet dsCategory;

            DBUtility dbUtility = new DBUtility();

            // Only the first table of the DataSet is used; any further result sets are ignored.
            dsCategory = dbUtility.Execute_StoreProc_DataSet("GetCategoryData");

            if (dsCategory != null && dsCategory.Tables.Count > 0)
            {
                result = GetJson(dsCategory.Tables[0]);
            }
        }
        catch (Exception)
        { throw; }
        return result;
    }

    /// <summary>
    /// Get Product Code
    /// </summary>
    [WebMethod]
    public string GetProductCodes(string _StartIndex, string _EndIndex)
    {
        string result = "";
        try
        {
            // A null argument throws at Trim, and non-numeric text throws FormatException; the
            // catch below only rethrows, so either error reaches the caller. Convert.ToInt32
            // always returns a value, so these nullable ints are never null.
            int? StartIndex = Convert.ToInt32(_StartIndex.Trim());
            int? EndIndex = Convert.ToInt32(_EndIndex.Trim());

            DataSet dsProductCode;

            DBUtility dbUtility = new DBUtility();
            // The size argument is the character count of the parsed value. For example, " 120 "
            // trims and parses to 120, whose text "120" gives size 3; a negative value also counts
            // its minus sign.
            dbUtility.AddParameters("StartIndex", DBUtilDBType.Varchar, DBUtilDirection.In, StartIndex.ToString().Trim().Length, StartIndex);
            dbUtility.AddParameters("EndIndex", DBUtilDBType.Varchar, DBUtilDirection.In, EndIndex.ToString().Trim().Length, EndIndex);
            dsProductCode = dbUtility.Execute_StoreProc_DataSet("GetProductCodes");

            if (dsProductCode != null && dsProductCode.Tables.Count > 0)
            {
                result = GetJson(dsProductCode.Tables[0]);
            }
        }
        catch (Exception)
        { throw; }
        return result;
    }
     
    /// <summary>
    /// Get Seller Code
    /// </summary>
    [WebMethod]
    public string GetSellerCodes(string _StartIndex, string _EndIndex)
    {
        string result = "";
        try
        {
            // Same parsing and parameter sizing as GetProductCodes, but sent to the GetSellerCodes
            // procedure.
            int? StartIndex = Convert.ToInt32(_StartIndex.Trim());
            int? EndIndex = Convert.ToInt32(_EndIndex.Trim());

            DataSet dsSellerCode;

            DBUtility dbUtility = new DBUtility();
            dbUtility.AddParameters("StartIndex", DBUtilDBType.Varchar, DBUtilDirection.In, StartIndex.ToString().Trim().Length, StartIndex);
            dbUtility.AddParameters("EndIndex", DBUtilDBType.Varchar, DBUtilDirection.In, EndIndex.ToString().Trim().Length, EndIndex);
            dsSellerCode = dbUtility.Execute_StoreProc_DataSet("GetSellerCodes");

            if (dsSellerCode != null && dsSellerCode.Tables.Count > 0)
            {
                result = GetJson(dsSellerCode.Tables[0]);
            }
        }
        catch (Exception)
        { throw; }
        return result;
    }

    /// <summary>
    /// Datatable to JSON
    /// </summary>
    public string GetJson(DataTable dt)
    {
        var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();

        // Builds one dictionary per row, so the serializer emits one JSON object per row. For
        // example, columns Id and Name with a row (1, "A") become [{"Id":1,"Name":"A"}], and a
        // table with no rows gives [].
        List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
        Dictionary<string, object> row = null;
        foreach (DataRow dr in dt.Rows)
        {
            row = new Dictionary<string, object>();
            foreach (DataColumn col in dt.Columns)
            {
                // Column names are trimmed before use as keys. Two columns that differ only by
                // surrounding spaces, such as "Name" and "Name ", collide here, and Dictionary.Add
                // throws ArgumentException.
                row.Add(col.ColumnName.Trim(), dr[col]);
            }
            rows.Add(row);
        }
        return serializer.Serialize(rows);
        
    }


    /// <summary>
    /// Get System Flags
    /// </summary>
    [WebMethod]
    public string GetSystemFlags()
    {
        string result = "";
        try
        {
            DataSet dsSystemFlag;

            DBUtility dbUtility = new DBUtility();

            // Like GetCategories, this sends no parameters and converts only the first returned
            // table.
            dsSystemFlag = dbUtility.Execute_StoreProc_DataSet("GetSystemFlags");

            if (dsSystemFlag != null && dsSystemFlag.Tables.Count > 0)
            {
                result = GetJson(dsSystemFlag.Tables[0]);
            }
        }

        catch (Exception)
        { throw; }

        return result;
    }

    /// <summary>
    /// Add Product Details
    /// </summary>
    [WebMethod]
    public string AddProductDetails(string XmlData)
    {
        // Returns "" for null or empty input, and also when the procedure returns no rows.
        // GetCategories differs here: it returns "[]" for an empty table.
        string result = "";
        try
        {
            if (!string.IsNullOrEmpty(XmlData))
            {
                List<PGI> _PGI = null;

                var serializer = new JavaScriptSerializer();

                // Despite its name, XmlData must hold a JSON array of PGI objects; the parsed list
                // then becomes the XML the procedure receives.
                _PGI = serializer.Deserialize<List<PGI>>(XmlData);

                // Each PGI becomes a PGI element inside a ProductDetail root, with one child
                // element per property named exactly as the property, so renaming a PGI property
                // changes the XML sent.
                XmlSerializer serializerXML = new XmlSerializer(typeof(List<PGI>), new XmlRootAttribute("ProductDetail"));

                using (StringWriter textWriter = new StringWriter())
                {
                    serializerXML.Serialize(textWriter, _PGI);
                    // The XML text replaces the incoming JSON in XmlData, and it is read before
                    // the writer is closed.
                    XmlData = textWriter.ToString();
                    textWriter.Close();
                    textWriter.Dispose();
                }

                if (!string.IsNullOrEmpty(XmlData))
                {
                    DataSet dsAddProductDetail;

                    DBUtility dbUtility = new DBUtility();
                    // The XML is sent as LongText, with its character count as the size.
                    dbUtility.AddParameters("xmldata", DBUtilDBType.LongText, DBUtilDirection.In, XmlData.Length, XmlData);
                    dsAddProductDetail = dbUtility.Execute_StoreProc_DataSet("AddProductDetails");

                    if (dsAddProductDetail != null && dsAddProductDetail.Tables.Count > 0 && dsAddProductDetail.Tables[0].Rows.Count > 0)
                    {
                        result = GetJson(dsAddProductDetail.Tables[0]);
                    }
                }
            }
        }

        catch (Exception)
        { throw; }

        return result;
    }

    /// <summary>
    /// Add Item Details
    /// </summary>
    [WebMethod]
    public bool AddItemDetails(string XmlData)
    {
        // The JSON must be an array of Product objects. As in AddProductDetails, it is rewritten
        // as XML under a ProductDetail root, but here it is sent as Text and the answer comes back
        // through an output parameter rather than a result table.
        bool result = false;
        try
        {
            if (!string.IsNullOrEmpty(XmlData))
            {
                List<Product> _Product = null;

                var serializer = new JavaScriptSerializer();

                _Product = serializer.Deserialize<List<Product>>(XmlData);

                XmlSerializer serializerXML = new XmlSerializer(typeof(List<Product>), new XmlRootAttribute("ProductDetail"));

                using (StringWriter textWriter = new StringWriter())
                {
                    serializerXML.Serialize(textWriter, _Product);
                    XmlData = textWriter.ToString();
                    textWriter.Close();
                    textWriter.Dispose();
                }


                if (!string.IsNullOrEmpty(XmlData))
                {

                    DBUtility dbUtility = new DBUtility();
                    dbUtility.AddParameters("xmldata", DBUtilDBType.Text, DBUtilDirection.In, XmlData.Length, XmlData);
                    // The output parameter is registered before Execute_StoreProc and read only
                    // after it; size 5 matches the length of "False".
                    dbUtility.AddParameters("Result", DBUtilDBType.Boolean, DBUtilDirection.Out, 5, result);
                    dbUtility.Execute_StoreProc("SYNC_ITEM_DETAILS");
                    string _result = dbUtility.getOutputParameterValue("Result");
                    // Only the exact string "1" counts as success; any other returned text gives
                    // false, as does empty input, which skips the database entirely.
                    if (_result == "1")
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
        }

        catch (Exception)
        { throw; }

        return result;
    }


    /// <summary>
    /// Add Seller Details
    /// </summary>
    [WebMethod]
    public bool AddSellertDetails(string XmlData)
    {
        // Unlike the other writers, this one expects a single JSON object, not an array. It wraps
        // that object in a one-element list, so the XML has a SellerDetail root holding one Seller
        // element.
        bool result = false;
        try
        {
            if (!string.IsNullOrEmpty(XmlData))
            {
                List<Seller> _Seller = null;

                var serializer = new JavaScriptSerializer();
                Seller deserializedSeller = serializer.Deserialize<Seller>(XmlData);
                // If the JSON deserializes to null, _Seller stays null, and that null is what gets
                // passed to the XML serializer.
                if (deserializedSeller != null)
                {
                    _Seller = new List<Seller>();
                    _Seller.Add(deserializedSeller);
                }
                XmlSerializer serializerXML = new XmlSerializer(typeof(List<Seller>), new XmlRootAttribute("SellerDetail"));

                using (StringWriter textWriter = new StringWriter())
                {
                    serializerXML.Serialize(textWriter, _Seller);
                    XmlData = textWriter.ToString();
                    textWriter.Close();
                    textWriter.Dispose();
                }


                if (!string.IsNullOrEmpty(XmlData))
                {

                    DBUtility dbUtility = new DBUtility();
                    dbUtility.AddParameters("xmldata", DBUtilDBType.Text, DBUtilDirection.In, XmlData.Length, XmlData);
                    dbUtility.AddParameters("Result", DBUtilDBType.Boolean, DBUtilDirection.Out, 5, result);
                    // Uses the same output-parameter handshake as AddItemDetails, against
                    // SYNC_SellerDetails.
                    dbUtility.Execute_StoreProc("SYNC_SellerDetails");
                    string _result = dbUtility.getOutputParameterValue("Result");
                    if (_result == "1")
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
        }

        catch (Exception)
        { throw; }

        return result;
    }

    /// <summary>
    /// Update SystemFlag
    /// </summary>
    [WebMethod]
    public bool UpdateSystemFlag(int _ID, string _SystemFlagName, string _Title, int _FlagGroupID, string _Value, string _DefaultValue,
                                    int _DisplayOrder, bool _IsActive, bool _IsDelete)
    {
        // Each argument maps to a procedure parameter of the same name. The result is whatever
        // Execute_StoreProc returns, since no output parameter is read.
        bool result = false;
        try
        {

            DBUtility dbUtility = new DBUtility();
            // Integer and Boolean sizes come from their text length: _ID 42 gives size 2, and
            // _IsActive true gives "True", size 4.
            dbUtility.AddParameters("_ID", DBUtilDBType.Integer, DBUtilDirection.In, _ID.ToString().Length, _ID);
            // _SystemFlagName, _Title and _Value are read with .Length directly, so a null in any
            // of them throws NullReferenceException before the procedure runs.
            dbUtility.AddParameters("_SystemFlagName", DBUtilDBType.Varchar, DBUtilDirection.In, _SystemFlagName.Length, _SystemFlagName);
            dbUtility.AddParameters("_Title", DBUtilDBType.Varchar, DBUtilDirection.In, _Title.Length, _Title);
            dbUtility.AddParameters("_FlagGroupID", DBUtilDBType.Integer, DBUtilDirection.In, _FlagGroupID.ToString().Length, _FlagGroupID);
            dbUtility.AddParameters("_Value", DBUtilDBType.LongText, DBUtilDirection.In, _Value.Length, _Value);
            // Only _DefaultValue tolerates null or empty input; both cases are sent as "" with
            // size 0.
            dbUtility.AddParameters("_DefaultValue", DBUtilDBType.LongText, DBUtilDirection.In, !string.IsNullOrEmpty(_DefaultValue) ? _DefaultValue.Length : 0, !string.IsNullOrEmpty(_DefaultValue) ? _DefaultValue : "");
            dbUtility.AddParameters("_DisplayOrder", DBUtilDBType.Integer, DBUtilDirection.In, _DisplayOrder.ToString().Length, _DisplayOrder);
            dbUtility.AddParameters("_IsActive", DBUtilDBType.Boolean, DBUtilDirection.In, _IsActive.ToString().Length, _IsActive);
            dbUtility.AddParameters("_IsDelete", DBUtilDBType.Boolean, DBUtilDirection.In, _IsDelete.ToString().Length, _IsDelete);

            result = dbUtility.Execute_StoreProc("UpdateSystemFlag");
        }

        catch (Exception)
        { throw; }

        return result;
    }

    /// <summary>
    /// Check whether Product is exist or not
    /// </summary>
    [WebMethod]
    public bool CheckProductExistsByProductCode(string ProductCode)
    {
        // result starts as false, so the output parameter's size, result.ToString().Length, is 5,
        // the length of "False".
        bool result = false;
        try
        {

            DBUtility dbUtility = new DBUtility();
            // A null ProductCode throws at .Length before anything is sent.
            dbUtility.AddParameters("_ProductCode", DBUtilDBType.Varchar, DBUtilDirection.In, ProductCode.Length, ProductCode);
            dbUtility.AddParameters("Result", DBUtilDBType.Boolean, DBUtilDirection.Out, result.ToString().Length, result);
            dbUtility.Execute_StoreProc("CheckProductExistsByProductCode");
            string _result = dbUtility.getOutputParameterValue("Result");
            // Only the exact string "1" means the product exists; any other output value returns
            // false.
            if (_result == "1")
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }

        catch (Exception)
        { throw; }

        return result;
    }

    /// <summary>
    /// Check whether Category exists or not
    /// </summary>
    [WebMethod]
    public bool CheckCategoryExistsByCategoryCode(string CategoryCode)
    {
        bool result = false;
        try
        {
            DBUtility dbUtility = new DBUtility();
            // Same pattern as the product check, keyed on _CategoryCode and run against
            // CheckCategoryExistsByCategoryCode.
            dbUtility.AddParameters("_CategoryCode", DBUtilDBType.Varchar, DBUtilDirection.In, CategoryCode.Length, CategoryCode);
            dbUtility.AddParameters("Result", DBUtilDBType.Boolean, DBUtilDirection.Out, result.ToString().Length, result);
            dbUtility.Execute_StoreProc("CheckCategoryExistsByCategoryCode");
            string _result = dbUtility.getOutputParameterValue("Result");
            if (_result == "1")
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }

        catch (Exception)
        { throw; }

        return result;
    }

    /// <summary>
    /// Check whether New Item found or Not
    /// </summary>
    [WebMethod]
    public bool CheckNewItemFound()
    {
        bool result = false;
        try
        {
            DBUtility dbUtility = new DBUtility();
            // Takes no inputs; the answer comes entirely from the procedure's output parameter,
            // and only "1" means true.
            dbUtility.AddParameters("Result", DBUtilDBType.Boolean, DBUtilDirection.Out, result.ToString().Length, result);
            dbUtility.Execute_StoreProc("CheckNewItemFound");
            string _result = dbUtility.getOutputParameterValue("Result");
            if (_result == "1")
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }

        catch (Exception)
        { throw; }

        return result;
    }

    /// <summary>
    /// Check whether New Seller found or Not
    /// </summary>
    [WebMethod]
    public bool CheckNewSellerFound()
    {
        bool result = false;
        try
        {
            DBUtility dbUtility = new DBUtility();
            // Same output-only pattern as CheckNewItemFound, against the CheckNewSellerFound
            // procedure.
            dbUtility.AddParameters("Result", DBUtilDBType.Boolean, DBUtilDirection.Out, result.ToString().Length, result);
            dbUtility.Execute_StoreProc("CheckNewSellerFound");
            string _result = dbUtility.getOutputParameterValue("Result");
            if (_result == "1")
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }

        catch (Exception)
        { throw; }

        return result;
    }

}

#region Class
/// <summary>
/// These short property names are the JSON keys AddProductDetails reads and also the XML element
/// names it writes, so changing one name changes both formats.
/// </summary>
public class PGI
{
    public string PC { get; set; } //Product Code

    public string PN { get; set; } //Product Name

    public string P { get; set; } //Price

    public string SQ { get; set; } //Sold Quantity
    
    public string BM { get; set; } //Buying Mode

    public string PL { get; set; } //Product Link

    public string SN { get; set; } //Seller Name

    public string CN { get; set; } //Category Name

    public string SID { get; set; } //Seller ID

    public string CID { get; set; } //Category ID
}

/// <summary>
/// AddItemDetails reads these objects from a JSON array and writes them to XML. SoldQuantity is
/// nullable, so a missing value stays null rather than becoming 0.
/// </summary>
public class Product
{
    public string ProductCode { get; set; }
    public string ParentProductID { get; set; }
    public string CategoryID { get; set; }
    public string SellerID { get; set; }
    public string ProductName { get; set; }
    public string BuyingMode { get; set; }
    public string Price { get; set; }
    public int? SoldQuantity { get; set; }
    public string PermaLink { get; set; }
    public string Status { get; set; }

}

/// <summary>
/// AddSellertDetails reads this from a single JSON object, and the property names are also the XML
/// element names under each Seller element. id is nullable, so a missing id stays null.
/// </summary>
public class Seller
{
    public int? id { get; set; }
    public string SellerName { get; set; }
    public string NickName { get; set; }
    public string address_line { get; set; }
    public string zip_code { get; set; }
    public string latitude { get; set; }
    public string longitude { get; set; }
    public string comment { get; set; }
    public string Status { get; set; }
}

/// <summary>
/// Holds a state and a city, each as an id and a name, all kept as strings.
/// </summary>
public class JSON_ITEM_Address
{
    public string state_id { get; set; }
    public string state_name { get; set; }
    public string city_id { get; set; }
    public string city_name { get; set; }
}
#endregion
