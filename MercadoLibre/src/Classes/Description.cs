/*
 * Holds a single string id and nothing else; the property stores and returns whatever value it is
 * given, null included.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MercadoLibre.Classes
{
    public class Description
    {
        private string _id;

        public string id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

    }
}
