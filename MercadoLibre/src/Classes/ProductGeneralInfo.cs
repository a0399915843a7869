/*
 * Holds one marketplace listing's general details as a plain data object, keeping every value
 * except the location as text and passing each property straight to its backing field with no
 * parsing, checks or defaults.
 */
using System;

namespace MercadoLibre.Classes {
    /// <summary>
    /// Only the implicit parameterless constructor exists, so a new instance has every field null
    /// and is filled one property at a time.
    /// </summary>
    public class ProductGeneralInfo {

        #region Atributos
        private String _codigoProductoMeli;
        private String _nombreProducto;
        /// <summary>
        /// Prices are kept as strings, so a value such as "1500.50" is never checked as a number,
        /// and comparing Price with OriginalPrice requires parsing both first.
        /// </summary>
        private String _precioActual;
        private String _precioAnterior;
        private String _currencyID;
        /// <summary>
        /// Quantities are also text, and nothing here relates SoldQuantity to AvailableQuantity or
        /// rejects negative or empty values.
        /// </summary>
        private String _cantidadDisponible;
        private String _cantidadVendida;
        private String _buyingMode;
        private String _condicion;
        private String _permaLink;
        private String _thumbNail;
        private JSON_ITEM_Address _ubicacionItem;
        private String _idVendedor;
        private String _idCategoria;
        #endregion

        #region Propiedades

        public String ProductCode {
            get { return this._codigoProductoMeli; }
            set { this._codigoProductoMeli = value; }
        }

        public String ProductName {
            get { return this._nombreProducto; }
            set { this._nombreProducto = value; }
        }

        public String Price {
            get { return this._precioActual; }
            set { this._precioActual = value; }
        }
        
        public String OriginalPrice {
            get { return this._precioAnterior; }
            set { this._precioAnterior = value; }
        }
        
        public String CurrencyID {
            get { return this._currencyID; }
            set { this._currencyID = value; }
        }
        
        public String AvailableQuantity {
            get { return this._cantidadDisponible; }
            set { this._cantidadDisponible = value; }
        }
        
        public String SoldQuantity {
            get { return this._cantidadVendida; }
            set { this._cantidadVendida = value; }
        }
        
        public String BuyingMode {
            get { return this._buyingMode; }
            set { this._buyingMode = value; }
        }
        
        public String Condition {
            get { return this._condicion; }
            set { this._condicion = value; }
        }
        
        public String PermaLink {
            get { return this._permaLink; }
            set { this._permaLink = value; }
        }
        
        public String Thumbnail {
            get { return this._thumbNail; }
            set { this._thumbNail = value; }
        }

        /// <summary>
        /// The location is the only member that is not a string, and it is stored without
        /// inspection.
        /// </summary>
        public JSON_ITEM_Address Address {
            get { return this._ubicacionItem; }
            set { this._ubicacionItem = value; }
        }
        /// <summary>
        /// Seller and category identifiers are stored as given, with no lookup or format check.
        /// </summary>
        public String SellerID {
            get { return this._idVendedor; }
            set { this._idVendedor = value; }
        }
        public String CategoryID {
            get { return this._idCategoria; }
            set { this._idCategoria = value; }
        }
        #endregion
    }
}
