/*
 * Stores one listing as a plain mutable record: every private field backs exactly one public
 * property, and each property's getter returns its field while the setter overwrites it with no
 * check, conversion or side effect. No method runs on its own, no state is shared between
 * instances, and no call order is needed. A new Item has every field null, so code reading it must
 * expect null until the matching property has been assigned.
 */
using System;
using System.Collections.Generic;

namespace MercadoLibre.Classes
{
    public class Item
    {
        /// <summary>
        /// Identifiers are free strings, and nothing here checks their form, so empty or duplicate
        /// values are kept exactly as given.
        /// </summary>
        private string _id;
        private string _site_id;
        private string _title;
        private string _subtitle;
        /// <summary>
        /// Counts and ids use nullable int so an unset value stays null instead of reading as 0; a
        /// caller must test HasValue before reading Value, which otherwise throws
        /// InvalidOperationException.
        /// </summary>
        private int? _seller_id;
        private string _category_id;
        /// <summary>
        /// Fields typed object accept any value, so a reader must cast or inspect the runtime type
        /// itself before using the contents.
        /// </summary>
        private object _official_store_id;
        /// <summary>
        /// Prices are held as text, not numbers, so any sum, comparison or rounding needs a parse
        /// first, and a string that cannot be parsed is stored without complaint. As strings,
        /// "10.5" sorts before "9" because '1' comes before '9'.
        /// </summary>
        private string _price;
        private string _base_price;
        private string _original_price;
        private string _currency_id;
        /// <summary>
        /// Nothing ties the three quantities together, so initial 10, available 3 and sold 9 can
        /// all be stored at once.
        /// </summary>
        private int? _initial_quantity;
        private int? _available_quantity;
        private int? _sold_quantity;
        private string _buying_mode;
        private string _listing_type_id;
        /// <summary>
        /// Unlike date_created and last_updated, these two are DateTime values, and nothing
        /// requires start_time to come before stop_time.
        /// </summary>
        private DateTime? _start_time;
        private DateTime? _stop_time;
        private string _condition;
        private string _permalink;
        private string _thumbnail;
        private string _secure_thumbnail;
        /// <summary>
        /// Lists start null, not empty, and the setter keeps the reference it is given, so later
        /// changes the caller makes to that list also show through this property.
        /// </summary>
        private List<Picture> _pictures;
        private string _video_id;
        private List<Description> _descriptions;
        /// <summary>
        /// A nullable bool has three states: true, false and null for unknown, so using it in an if
        /// needs == true or GetValueOrDefault.
        /// </summary>
        private bool? _accepts_mercadopago;
        private List<NonMercadoPagoPaymentMethod> _non_mercado_pago_payment_methods;
        private Shipping _shipping;
        private string _international_delivery_mode;
        private SellerAddress _seller_address;
        private object _seller_contact;
        private Location _location;
        private Geolocation _geolocation;
        private List<object> _coverage_areas;
        private List<object> _attributes;
        private string _listing_source;
        private List<object> _variations;
        private string _status;
        private List<object> _sub_status;
        private List<string> _tags;
        private string _warranty;
        private object _catalog_product_id;
        private string _parent_item_id;
        private object _differential_pricing;
        private List<string> _deal_ids;
        private bool? _automatic_relist;
        /// <summary>
        /// These timestamps are returned exactly as stored; sorting them as text gives time order
        /// only if every value uses the same fixed-width format.
        /// </summary>
        private string _date_created;
        private string _last_updated;
        public string id { get => _id; set => _id = value; }
        public string site_id { get => _site_id; set => _site_id = value; }
        public string title { get => _title; set => _title = value; }
        public string subtitle { get => _subtitle; set => _subtitle = value; }
        public int? seller_id { get => _seller_id; set => _seller_id = value; }
        public string category_id { get => _category_id; set => _category_id = value; }
        public object official_store_id { get => _official_store_id; set => _official_store_id = value; }
        public string price { get => _price; set => _price = value; }
        public string base_price { get => _base_price; set => _base_price = value; }
        public string original_price { get => _original_price; set => _original_price = value; }
        public string currency_id { get => _currency_id; set => _currency_id = value; }
        public int? initial_quantity { get => _initial_quantity; set => _initial_quantity = value; }
        public int? available_quantity { get => _available_quantity; set => _available_quantity = value; }
        public int? sold_quantity { get => _sold_quantity; set => _sold_quantity = value; }
        public string buying_mode { get => _buying_mode; set => _buying_mode = value; }
        public string listing_type_id { get => _listing_type_id; set => _listing_type_id = value; }
        public DateTime? start_time { get => _start_time; set => _start_time = value; }
        public DateTime? stop_time { get => _stop_time; set => _stop_time = value; }
        public string condition { get => _condition; set => _condition = value; }
        public string permalink { get => _permalink; set => _permalink = value; }
        public string thumbnail { get => _thumbnail; set => _thumbnail = value; }
        public string secure_thumbnail { get => _secure_thumbnail; set => _secure_thumbnail = value; }
        public List<Picture> pictures { get => _pictures; set => _pictures = value; }
        public string video_id { get => _video_id; set => _video_id = value; }
        public List<Description> descriptions { get => _descriptions; set => _descriptions = value; }
        public bool? accepts_mercadopago { get => _accepts_mercadopago; set => _accepts_mercadopago = value; }
        public List<NonMercadoPagoPaymentMethod> non_mercado_pago_payment_methods { get => _non_mercado_pago_payment_methods; set => _non_mercado_pago_payment_methods = value; }
        public Shipping shipping { get => _shipping; set => _shipping = value; }
        public string international_delivery_mode { get => _international_delivery_mode; set => _international_delivery_mode = value; }
        public SellerAddress seller_address { get => _seller_address; set => _seller_address = value; }
        public object seller_contact { get => _seller_contact; set => _seller_contact = value; }
        public Location location { get => _location; set => _location = value; }
        public Geolocation geolocation { get => _geolocation; set => _geolocation = value; }
        public List<object> coverage_areas { get => _coverage_areas; set => _coverage_areas = value; }
        public List<object> attributes { get => _attributes; set => _attributes = value; }
        public string listing_source { get => _listing_source; set => _listing_source = value; }
        public List<object> variations { get => _variations; set => _variations = value; }
        public string status { get => _status; set => _status = value; }
        public List<object> sub_status { get => _sub_status; set => _sub_status = value; }
        public List<string> tags { get => _tags; set => _tags = value; }
        public string warranty { get => _warranty; set => _warranty = value; }
        public object catalog_product_id { get => _catalog_product_id; set => _catalog_product_id = value; }
        public string parent_item_id { get => _parent_item_id; set => _parent_item_id = value; }
        public object differential_pricing { get => _differential_pricing; set => _differential_pricing = value; }
        public List<string> deal_ids { get => _deal_ids; set => _deal_ids = value; }
        public bool? automatic_relist { get => _automatic_relist; set => _automatic_relist = value; }
        public string date_created { get => _date_created; set => _date_created = value; }
        public string last_updated { get => _last_updated; set => _last_updated = value; }
        /// <summary>
        /// This field and its property sit after the others but behave the same way, as a plain
        /// stored reference that is null until set.
        /// </summary>
        private JSON_ITEM_Address _address;
        public JSON_ITEM_Address address { get => _address; set => _address = value; }
    }
}
