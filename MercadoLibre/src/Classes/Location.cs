/*
 * Composes an address from address_line and zip_code strings plus Neighborhood, City, State and
 * Country objects, each an id-and-name pair declared in SellerAddress.cs. Unlike SellerAddress it
 * holds the neighborhood directly and has no coordinates, comment or search location.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MercadoLibre.Classes
{
    public class Location
    {
        private string _address_line;
        private string _zip_code;
        /// <summary>
        /// The nested objects are never created by this class, so each reference is null until
        /// assigned, and a chain such as city.name throws NullReferenceException when city is
        /// unset.
        /// </summary>
        private Neighborhood _neighborhood;
        private City _city;
        private State _state;
        private Country _country;

        public string address_line
        {
            get
            {
                return _address_line;
            }
            set
            {
                _address_line = value;
            }
        }

        public string zip_code
        {
            get
            {
                return _zip_code;
            }
            set
            {
                _zip_code = value;
            }
        }

        public Neighborhood neighborhood
        {
            get
            {
                return _neighborhood;
            }
            set
            {
                _neighborhood = value;
            }
        }

        public City city
        {
            get
            {
                return _city;
            }
            set
            {
                _city = value;
            }
        }

        public State state
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }

        public Country country
        {
            get
            {
                return _country;
            }
            set
            {
                _country = value;
            }
        }

    }
}
