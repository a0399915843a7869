/*
 * Plain data holder that pairs a product code and a category code with a reason string. Each
 * property reads and writes its backing field with no checks, so all three start as null.
 */
namespace MercadoLibre.Classes
{
    public class ErrorLogResult
    {

        private string _ProductCode;
        private string _CategoryCode;
        private string _Reason;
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
        public string Reason
        {
            get { return _Reason; }
            set { _Reason = value; }
        }
    }
}
