using System;
using System.Data;
using MySql.Data.MySqlClient;
namespace DataAccessLogic
{
    /// <summary>
    /// This class holds the implementation for individual SP parameter
    /// </summary>
    [Serializable]
    public class UtilParams
    {
        /// <summary>
        /// Private variables for each parameter
        /// </summary>
        private string sParamName;
        private MySqlDbType oParamType;
        private ParameterDirection oDirection;
        private Int32 iParamSize;
        private object oParamValue;

        /// <summary>
        /// Parameter Name property
        /// </summary>
        public string ParamName
        {
            get { return sParamName; }
            set { sParamName = value; }
        }

        /// <summary>
        /// Parameter Type property
        /// </summary>
        public MySqlDbType ParamType
        {
            get { return oParamType; }
            set { oParamType = value; }
        }

        /// <summary>
        /// Parameter Direction property
        /// </summary>
        public ParameterDirection Direction
        {
            get { return oDirection; }
            set { oDirection = value; }
        }

        /// <summary>
        /// Parameter Size property
        /// </summary>
        public Int32 ParamSize
        {
            get { return iParamSize; }
            set { iParamSize = value; }
        }

        /// <summary>
        /// Parameter Value property
        /// </summary>
        public object ParamValue
        {
            get { return oParamValue; }
            set { oParamValue = value; }
        }

    }
}
