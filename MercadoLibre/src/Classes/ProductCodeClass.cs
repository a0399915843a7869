/*
 * Plain holder of a product code and its category code; the item worker deserializes lists of it
 * from product-code JSON and queues them.
 */
namespace MercadoLibre.Classes
{
    public class ProductCodeClass
    {

        private string _ProductCode;
        private string _CategoryCode;
        public string ProductCode
        {
            get { return _ProductCode; }
            set { _ProductCode = value; }
        }
        public string CategoryCode
        {
            get { return _CategoryCode; }
            set { _CategoryCode = value; }
        }
    }
}
