/*
 * Describes installments through a quantity, an amount and a currency id string. The number fields
 * are nullable, so a value that was never set reads as null rather than 0.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MercadoLibre.Classes
{
    public class JSON_ITEM_Installments
    {
        private int? _quantity;
        /// <summary>
        /// double? keeps fractional amounts such as 12.5 as given; no rounding or currency check is
        /// applied.
        /// </summary>
        private double? _amount;
        private string _currency_id;

        public int? quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                _quantity = value;
            }
        }

        public double? amount
        {
            get
            {
                return _amount;
            }
            set
            {
                _amount = value;
            }
        }

        public string currency_id
        {
            get
            {
                return _currency_id;
            }
            set
            {
                _currency_id = value;
            }
        }

    }
}
