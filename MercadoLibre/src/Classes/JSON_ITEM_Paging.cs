/*
 * Holds paging figures (total, offset and limit) as nullable ints, each stored and returned
 * unchanged and null until assigned.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MercadoLibre.Classes
{
    public class JSON_ITEM_Paging
    {
        /// <summary>
        /// Nothing ties the three values together: offset 50 with limit 50 and total 120 is stored
        /// as given, and so is an offset larger than total.
        /// </summary>
        private int? _total;
        private int? _offset;
        private int? _limit;

        public int? total
        {
            get
            {
                return _total;
            }
            set
            {
                _total = value;
            }
        }

        public int? offset
        {
            get
            {
                return _offset;
            }
            set
            {
                _offset = value;
            }
        }

        public int? limit
        {
            get
            {
                return _limit;
            }
            set
            {
                _limit = value;
            }
        }

    }
}
