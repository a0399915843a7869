/*
 * Holds the tool's own record of a product, linked to its seller and category by string ids.
 */
using System;

namespace MercadoLibre.Classes {
    public class Product {
        public string ProductCode { get; set; }
        public string ParentProductID { get; set; }
        public string CategoryID { get; set; }
        public string SellerID { get; set; }
        public string ProductName { get; set; }
        public string BuyingMode { get; set; }
        /// <summary>
        /// Price is held as text, unlike the numeric price in listing results.
        /// </summary>
        public String Price { get; set; }
        public int? SoldQuantity { get; set; }
        public string PermaLink { get; set; }
        public string Status { get; set; }
    }
}
