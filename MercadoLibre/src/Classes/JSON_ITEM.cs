/*
 * Holds one page of listing search results: JSON_ITEM pairs a JSON_ITEM_Paging value with a list
 * of JSON_ITEM_Result entries, and each entry nests its seller and address objects.
 */
using System;
using System.Collections.Generic;
namespace MercadoLibre.Classes {
    public class JSON_ITEM_Result {
        /// <summary>
        ///    Gets or sets the item id.
        /// </summary>
        public String id { get; set; }
        /// <summary>
        ///     Gets or sets the Title.
        /// </summary>
        public String title { get; set; }

        public JSON_ITEM_Seller seller { get; set; }

        /// <summary>
        ///     Gets or sets the price.
        /// </summary>
        public Double? price { get; set; }
        public String currency_id { get; set; }
        /// <summary>
        /// Quantities are nullable, so an unset count stays null rather than reading as zero.
        /// </summary>
        public int? available_quantity { get; set; }
        public int? sold_quantity { get; set; }
        public String buying_mode { get; set; }
        public String permalink { get; set; }
        public JSON_ITEM_Address address { get; set; }
        /// <summary>
        /// Held as decimal while price is Double, so comparing the two needs an explicit cast.
        /// </summary>
        public decimal? original_price { get; set; }
        public String category_id { get; set; }
    }

    public class JSON_ITEM {
        public JSON_ITEM_Paging paging { get; set; }
        public List<JSON_ITEM_Result> results { get; set; }
    }
}
