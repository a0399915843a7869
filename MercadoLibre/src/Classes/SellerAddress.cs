/*
 * Defines the address model: small id-and-name classes for city, state, country and neighborhood,
 * a SearchLocation that nests three of them, and SellerAddress, which ties them together with
 * address text and coordinates. SellerAddress.city and state use City and State, while its
 * search_location uses City2 and State2, which have the same two fields but are distinct types, so
 * a City cannot be assigned where a City2 is expected without copying. Neighborhood is shared by
 * SearchLocation and Location. Every property is a plain stored field, and no nested object is
 * created automatically.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MercadoLibre.Classes
{
    /// <summary>
    /// City, State and Country are structurally identical: an id string plus a name string, set and
    /// returned unchanged.
    /// </summary>
    public class City 
    {
        private string _id;
        private string _name;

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

        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

    }

    public class State 
    {
        private string _id;
        private string _name;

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

        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

    }

    public class Country 
    {
        private string _id;
        private string _name;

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

        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

    }

    /// <summary>
    /// Used both in SearchLocation here and directly in Location, so a change to its fields affects
    /// both shapes.
    /// </summary>
    public class Neighborhood
    {
        private string _id;
        private string _name;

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

        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

    }

    /// <summary>
    /// Same fields as City but a separate type; code copying between SellerAddress.city and
    /// search_location.city must move id and name by hand.
    /// </summary>
    public class City2
    {
        private string _id;
        private string _name;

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

        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

    }

    /// <summary>
    /// Mirrors State field for field, but is a distinct type, so SearchLocation's state cannot be
    /// assigned a State instance.
    /// </summary>
    public class State2
    {
        private string _id;
        private string _name;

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

        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

    }

    /// <summary>
    /// Nests a neighborhood, a City2 and a State2; all three start null, so callers must check each
    /// level before reading a name.
    /// </summary>
    public class SearchLocation
    {
        private Neighborhood _neighborhood;
        private City2 _city;
        private State2 _state;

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

        public City2 city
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

        public State2 state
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

    }

    /// <summary>
    /// Combines address text, City, State and Country references, string coordinates and a
    /// SearchLocation; the two city values live in different types and are not kept in sync.
    /// </summary>
    public class SellerAddress
    {
        /// <summary>
        /// id is a string, unlike the nullable int id in JSON_ITEM_Seller, so any text, including
        /// non-numeric values, is accepted.
        /// </summary>
        private string _id;
        private string _comment;
        private string _address_line;
        private string _zip_code;
        /// <summary>
        /// city and search_location.city can hold different names because nothing links them;
        /// setting city.name leaves search_location.city.name untouched.
        /// </summary>
        private City _city;
        private State _state;
        private Country _country;
        /// <summary>
        /// Coordinates are strings here, as in Geolocation, so no numeric parsing or range check
        /// happens on set.
        /// </summary>
        private string _latitude;
        private string _longitude;
        /// <summary>
        /// Null until assigned; reading search_location.city.id on a fresh instance throws
        /// NullReferenceException.
        /// </summary>
        private SearchLocation _search_location;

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

        public string comment
        {
            get
            {
                return _comment;
            }
            set
            {
                _comment = value;
            }
        }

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

        public SearchLocation search_location
        {
            get
            {
                return _search_location;
            }
            set
            {
                _search_location = value;
            }
        }

    }
}
