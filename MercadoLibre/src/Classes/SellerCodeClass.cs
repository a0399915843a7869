/*
 * Holds one seller code string in ID, with no checks applied.
 */
namespace MercadoLibre.Classes
{
    public class SellerCodeClass
    {
        private string _ID;
        public string ID
        {
            set { _ID = value; }
            get { return _ID; }
        }
    }
}
