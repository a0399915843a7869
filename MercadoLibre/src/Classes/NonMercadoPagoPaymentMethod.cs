/*
 * Holds a payment method as three independent strings: an id, a description and a type. No
 * property validates its value or links it to the others, so any combination, nulls included, is
 * kept as set.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MercadoLibre.Classes
{
    public class NonMercadoPagoPaymentMethod
    {
        private string _id;
        private string _description;
        /// <summary>
        /// type is free text; no set of allowed values is enforced.
        /// </summary>
        private string _type;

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

        public string description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        public string type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

    }
}
