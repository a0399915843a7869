/*
 * Client proxy of the admin site's MercadoLibre.asmx (the web reference MercadoLibreSevice), with the
 * web methods that the service and the console call. Its Url is the appSetting MercadoLibreServiceUrl.
 */
using System.Configuration;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace MercadoLibre.MercadoLibreSevice
{
    /// <summary>
    /// Every method below is bound to this SOAP binding as a document-style call, with the request
    /// and response namespaces both set to Ns, so each action URI is Ns followed by the operation
    /// name.
    /// </summary>
    [WebServiceBinding(Name = "MercadoLibreSoap", Namespace = Ns)]
    public class MercadoLibre : SoapHttpClientProtocol
    {
        private const string Ns = "http://tempuri.org/";

        public MercadoLibre()
        {
            // The endpoint comes from appSettings each time a proxy is constructed; changing Url
            // afterwards redirects only that instance.
            this.Url = ConfigurationManager.AppSettings["MercadoLibreServiceUrl"];
        }

        [SoapDocumentMethod(Ns + "GetCategories", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public string GetCategories()
        {
            // Invoke returns the response's out values as an object array whose element 0 is the
            // return value, cast here to string; the empty array sends a request with no
            // parameters.
            return (string)this.Invoke("GetCategories", new object[0])[0];
        }

        [SoapDocumentMethod(Ns + "GetProductCodes", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public string GetProductCodes(string _StartIndex, string _EndIndex)
        {
            // Both bounds travel as strings; in a document-style call the parameter names become
            // the request element names, so renaming them changes the message the service
            // receives.
            return (string)this.Invoke("GetProductCodes", new object[] { _StartIndex, _EndIndex })[0];
        }

        [SoapDocumentMethod(Ns + "GetSellerCodes", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public string GetSellerCodes(string _StartIndex, string _EndIndex)
        {
            return (string)this.Invoke("GetSellerCodes", new object[] { _StartIndex, _EndIndex })[0];
        }

        [SoapDocumentMethod(Ns + "GetSystemFlags", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public string GetSystemFlags()
        {
            return (string)this.Invoke("GetSystemFlags", new object[0])[0];
        }

        [SoapDocumentMethod(Ns + "AddProductDetails", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public string AddProductDetails(string XmlData)
        {
            return (string)this.Invoke("AddProductDetails", new object[] { XmlData })[0];
        }

        [SoapDocumentMethod(Ns + "AddItemDetails", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public bool AddItemDetails(string XmlData)
        {
            // This call and the ones after it unbox element 0 as bool, so the service's declared
            // return type must be bool or the cast throws InvalidCastException.
            return (bool)this.Invoke("AddItemDetails", new object[] { XmlData })[0];
        }

        [SoapDocumentMethod(Ns + "AddSellertDetails", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public bool AddSellertDetails(string XmlData)
        {
            // The action string, the Invoke name and the method name must all match the service's
            // operation name character for character.
            return (bool)this.Invoke("AddSellertDetails", new object[] { XmlData })[0];
        }

        [SoapDocumentMethod(Ns + "UpdateSystemFlag", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public bool UpdateSystemFlag(int _ID, string _SystemFlagName, string _Title, int _FlagGroupID, string _Value, string _DefaultValue, int _DisplayOrder, bool _IsActive, bool _IsDelete)
        {
            // The nine values are sent in the order of this array, which must stay aligned with
            // the method signature and the service's parameters.
            return (bool)this.Invoke("UpdateSystemFlag", new object[] { _ID, _SystemFlagName, _Title, _FlagGroupID, _Value, _DefaultValue, _DisplayOrder, _IsActive, _IsDelete })[0];
        }

        [SoapDocumentMethod(Ns + "CheckProductExistsByProductCode", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public bool CheckProductExistsByProductCode(string ProductCode)
        {
            return (bool)this.Invoke("CheckProductExistsByProductCode", new object[] { ProductCode })[0];
        }

        [SoapDocumentMethod(Ns + "CheckNewItemFound", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public bool CheckNewItemFound()
        {
            // Takes no arguments, so the result depends only on the service's state at call time.
            return (bool)this.Invoke("CheckNewItemFound", new object[0])[0];
        }

        [SoapDocumentMethod(Ns + "CheckNewSellerFound", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public bool CheckNewSellerFound()
        {
            return (bool)this.Invoke("CheckNewSellerFound", new object[0])[0];
        }
    }
}
