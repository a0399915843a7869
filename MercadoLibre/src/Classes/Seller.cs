/*
 * Holds the tool's own seller record with name, address and coordinates.
 */
using System;

namespace MercadoLibre.Classes
{
    public class Seller
    {
        public int? id { get; set; }
        public String SellerName { get; set; }
        public string NickName { get; set; }
        public string address_line { get; set; }
        public string zip_code { get; set; }
        /// <summary>
        /// Coordinates are kept as strings, so any numeric use needs parsing.
        /// </summary>
        public string latitude { get; set; }
        public string longitude { get; set; }
        public string comment { get; set; }
        public string Status { get; set; }
    }
}
