/*
 * Carries a latitude and longitude pair as raw strings that nothing here parses or range-checks,
 * so a consumer must convert them to numbers itself.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MercadoLibre.Classes
{
    public class Geolocation
    {
        /// <summary>
        /// Kept as text, so a value like "-34.6" stays a string until parsed elsewhere.
        /// </summary>
        private string _latitude;
        private string _longitude;

        public string latitude
        {
            get
            {
                return _latitude;
            }
            set
            {
                _latitude = value;
            }
        }

        public string longitude
        {
            get
            {
                return _longitude;
            }
            set
            {
                _longitude = value;
            }
        }

    }
}
