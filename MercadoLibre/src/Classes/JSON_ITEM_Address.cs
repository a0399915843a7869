/*
 * Groups a state and a city, each given as an id string paired with a name string. Every property
 * is a plain pass-through with no validation, so an id and its name are never checked against each
 * other and either may be null.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MercadoLibre.Classes
{
    public class JSON_ITEM_Address
    {
        /// <summary>
        /// Ids and names are independent fields; setting one leaves the other unchanged.
        /// </summary>
        private string _state_id;
        private string _state_name;
        private string _city_id;
        private string _city_name;

        public string state_id
        {
            get
            {
                return _state_id;
            }
            set
            {
                _state_id = value;
            }
        }

        public string state_name
        {
            get
            {
                return _state_name;
            }
            set
            {
                _state_name = value;
            }
        }

        public string city_id
        {
            get
            {
                return _city_id;
            }
            set
            {
                _city_id = value;
            }
        }

        public string city_name
        {
            get
            {
                return _city_name;
            }
            set
            {
                _city_name = value;
            }
        }

    }
}
