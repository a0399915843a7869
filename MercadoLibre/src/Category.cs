/*
 * Holds one category record as a plain mutable object in which each public property reads and
 * writes its own private backing field. No setter validates or converts, so whatever code loads,
 * fills or saves the record decides which values are acceptable.
 */
using System;

namespace MercadoLibre
{
    /// <summary>
    /// Declared without an access modifier, so the class is internal and can be used only from
    /// within this assembly.
    /// </summary>
    class Category
    {
        #region Variables used in the code 

        /// <summary>
        /// Non-nullable, so a new instance starts at 0 until the primary key is assigned, and 0
        /// cannot be told apart from an unsaved record by this type alone.
        /// </summary>
        private int _ID;
        private string _CategoryCode;
        private string _CategoryName;
        /// <summary>
        /// Nullable so that a top-level category can leave the parent unset; the parent's name is
        /// kept separately in _ParentCategoryName and is not kept in step with this ID.
        /// </summary>
        private Nullable<int> _ParentCategoryID;
        private string _ParentCategoryName;
        private string _CategoryURL;
        /// <summary>
        /// Stored as a nullable short, and nothing here enforces the day range given on the XTimes
        /// property, so any short value or null is accepted.
        /// </summary>
        private Nullable<short> _XTimes;
        /// <summary>
        /// A short caps the item count at 32767, and a larger value would have to be handled before
        /// assignment because this field cannot hold it.
        /// </summary>
        private Nullable<short> _TotalItems;
        /// <summary>
        /// The maximum and minimum prices are independent nullable decimals, and no check keeps
        /// _MinimumPrice at or below _MaximumPrice or requires both to be set together.
        /// </summary>
        private Nullable<decimal> _MaximumPrice;
        private Nullable<decimal> _MinimumPrice;
        private string _ImageFile;
        private string _Description;
        /// <summary>
        /// Both timestamps start as null on a new instance and are never filled in automatically
        /// here, so the caller must set CreatedDate and ModifiedDate explicitly.
        /// </summary>
        private Nullable<DateTime> _CreatedDate;
        private Nullable<DateTime> _ModifiedDate;

        #endregion

        /// <summary>
        /// Table Name as Category
        /// </summary>
        /// <returns></returns>
        #region cols

        /// <summary>
        /// Unique autonumber. ID is the primary key for the table
        /// </summary>
        /// <returns></returns>
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        /// <summary>
        /// Unique code for category
        /// </summary>
        /// <returns></returns>
        public string CategoryCode
        {
            get { return _CategoryCode; }
            set { _CategoryCode = value; }
        }

        /// <summary>
        /// Nick name of category
        /// </summary>
        /// <returns></returns>
        public string CategoryName
        {
            get { return _CategoryName; }
            set { _CategoryName = value; }
        }

        /// <summary>
        /// ID of the parent category
        /// </summary>
        /// <returns></returns>
        public Nullable<int> ParentCategoryID
        {
            get { return _ParentCategoryID; }
            set { _ParentCategoryID = value; }
        }

        /// <summary>
        /// Name of the parent category
        /// </summary>
        /// <returns></returns>
        public string ParentCategoryName
        {
            get { return _ParentCategoryName; }
            set { _ParentCategoryName = value; }
        }

        /// <summary>
        /// Links to the category pages
        /// </summary>
        /// <returns></returns>
        public string CategoryURL
        {
            get { return _CategoryURL; }
            set { _CategoryURL = value; }
        }

        /// <summary>
        /// Used to determine the crawling frequency (1 day to 15 days) for the category
        /// </summary>
        /// <returns></returns>
        public Nullable<short> XTimes
        {
            get { return _XTimes; }
            set { _XTimes = value; }
        }

        /// <summary>
        /// Total items
        /// </summary>
        /// <returns></returns>
        public Nullable<short> TotalItems
        {
            get { return _TotalItems; }
            set { _TotalItems = value; }
        }

        /// <summary>
        /// Maximum price
        /// </summary>
        /// <returns></returns>
        public Nullable<decimal> MaximumPrice
        {
            get { return _MaximumPrice; }
            set { _MaximumPrice = value; }
        }

        /// <summary>
        /// Minimum price
        /// </summary>
        /// <returns></returns>
        public Nullable<decimal> MinimumPrice
        {
            get { return _MinimumPrice; }
            set { _MinimumPrice = value; }
        }

        /// <summary>
        /// Image file of the category
        /// </summary>
        /// <returns></returns>
        public string ImageFile
        {
            get { return _ImageFile; }
            set { _ImageFile = value; }
        }

        /// <summary>
        /// Description of the category
        /// </summary>
        /// <returns></returns>
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        /// <summary>
        /// Date and Time When the Record was Created
        /// </summary>
        /// <returns></returns>
        public Nullable<DateTime> CreatedDate
        {
            get { return _CreatedDate; }
            set { _CreatedDate = value; }
        }

        /// <summary>
        /// Date and Time When the Record is Last Modified
        /// </summary>
        /// <returns></returns>
        public Nullable<DateTime> ModifiedDate
        {
            get { return _ModifiedDate; }
            set { _ModifiedDate = value; }
        }
        #endregion
    }
}
