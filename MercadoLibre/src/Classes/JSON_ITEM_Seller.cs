/*
 * Describes a seller through a nullable int id, a status string, two nullable flags and a list of
 * tags. The nullable bools give three states: true, false, or null when never assigned. tags is
 * typed as List<object>, so its elements carry no fixed type and callers must cast or inspect each
 * one.
 */
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MercadoLibre.Classes
{
    public class JSON_ITEM_Seller
    {
        private int? _id;
        private string _power_seller_status;
        private bool? _car_dealer;
        private bool? _real_estate_agency;
        /// <summary>
        /// No list is created here; tags stays null until a list is assigned, so callers should
        /// check it before iterating.
        /// </summary>
        private List<object> _tags;

        public int? id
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

        public string power_seller_status
        {
            get
            {
                return _power_seller_status;
            }
            set
            {
                _power_seller_status = value;
            }
        }

        public bool? car_dealer
        {
            get
            {
                return _car_dealer;
            }
            set
            {
                _car_dealer = value;
            }
        }

        public bool? real_estate_agency
        {
            get
            {
                return _real_estate_agency;
            }
            set
            {
                _real_estate_agency = value;
            }
        }

        public List<object> tags
        {
            get
            {
                return _tags;
            }
            set
            {
                _tags = value;
            }
        }

    }
}
