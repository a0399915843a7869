/*
 * Describes one configurable flag as plain mutable properties: its identity, name and title,
 * group, current and default values, display position, active and deleted states, and creation and
 * change times. Each property only stores and returns its backing field, so nothing here validates
 * input, fills in defaults or updates timestamps; callers must set every value they need.
 */
using System;

namespace MercadoLibre.Classes
{
    public class SystemFlag
    {
        private int _ID;
        private string _SystemFlagName;
        private string _Title;
        private short _FlagGroupID;
        private string _Value;
        private string _DefaultValue;
        private int _DisplayOrder;
        private bool _IsActive;
        private bool _IsDelete;
        private DateTime _CreatedDate;
        private DateTime _ModifiedDate;

        public int ID
        {
            set { _ID = value; }
            get { return _ID; }
        }
        public string SystemFlagName
        {
            set { _SystemFlagName = value; }
            get { return _SystemFlagName; }
        }
        public string Title
        {
            set { _Title = value; }
            get { return _Title; }
        }
        /// <summary>
        /// Being a short, the group ID ranges from -32768 to 32767.
        /// </summary>
        public short FlagGroupID
        {
            set { _FlagGroupID = value; }
            get { return _FlagGroupID; }
        }
        /// <summary>
        /// Returns the stored value exactly as set, even null or empty; DefaultValue is never
        /// substituted here.
        /// </summary>
        public string Value
        {
            set { _Value = value; }
            get { return _Value; }

        }
        public string DefaultValue
        {
            set { _DefaultValue = value; }
            get { return _DefaultValue; }
        }
        public int DisplayOrder
        {
            set { _DisplayOrder = value; }
            get { return _DisplayOrder; }
        }
        public bool IsActive
        {
            set { _IsActive = value; }
            get { return _IsActive; }
        }
        public bool IsDelete
        {
            set { _IsDelete = value; }
            get { return _IsDelete; }
        }
        /// <summary>
        /// If left unset, this and ModifiedDate hold DateTime.MinValue, the default for DateTime.
        /// </summary>
        public DateTime CreatedDate
        {
            set { _CreatedDate = value; }
            get { return _CreatedDate; }
        }
        public DateTime ModifiedDate
        {
            set { _ModifiedDate = value; }
            get { return _ModifiedDate; }
        }
    }
}
