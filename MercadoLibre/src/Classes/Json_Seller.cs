/*
 * Describes a seller profile: Json_Seller carries identity, site, tag and reputation data and
 * nests an Address with state, city, street and zip code.
 */
using System;
using System.Collections.Generic;

namespace MercadoLibre.Classes
{
    public class Address
    {
        public String state { get; set; }
        public String city { get; set; }
        public String address { get; set; }
        public String zip_code { get; set; }
    }
   
    public class SellerReputation
    {
    }

    public class BuyerReputation
    {
    }

    public class Status
    {
        public string site_status { get; set; }
    }

    public class Json_Seller
    {
        /// <summary>
        /// Unlike the nullable numbers elsewhere, id and points are plain ints, so an unset value
        /// reads as 0.
        /// </summary>
        public int id { get; set; }
        public string nickname { get; set; }
        public string registration_date { get; set; }
        public string country_id { get; set; }
        public Address address { get; set; }
        public string user_type { get; set; }
        public List<string> tags { get; set; }
        /// <summary>
        /// Typed as object, so it accepts a value of any shape.
        /// </summary>
        public object logo { get; set; }
        public int points { get; set; }
        public string site_id { get; set; }
        public string permalink { get; set; }
        public SellerReputation seller_reputation { get; set; }
        public BuyerReputation buyer_reputation { get; set; }
        public Status status { get; set; }
    }
}
