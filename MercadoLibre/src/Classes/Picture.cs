/*
 * Holds six string properties named after snake_case JSON keys, each backed by a private field
 * with no checks.
 */
namespace MercadoLibre.Classes
{
    /// <summary>
    /// The property names match the keys exactly, so JavaScriptSerializer can fill and emit this
    /// type by name. size and max_size are typed as strings, so their values are kept as text.
    /// </summary>
    public class Picture
    {
        private string _id;
        private string _url;
        private string _secure_url;
        private string _size;
        private string _max_size;
        private string _quality;
        public string id
        {
            get { return _id; }
            set { _id = value; }
        }
        public string url
        {
            get { return _url; }
            set { _url = value; }
        }
        public string secure_url
        {
            get { return _secure_url; }
            set { _secure_url = value; }
        }
        public string size
        {
            get { return _size; }
            set { _size = value; }
        }
        public string max_size
        {
            get { return _max_size; }
            set { _max_size = value; }
        }
        public string quality
        {
            get { return _quality; }
            set { _quality = value; }
        }
    }
}
