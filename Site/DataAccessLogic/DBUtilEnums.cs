/*
 * Declares the parameter type and direction codes that BusinessClass passes to
 * DBUtility.AddParameters; every member has an explicit value, so reordering members leaves the
 * codes unchanged.
 */
using System;
using System.Web;
using System.Data.Odbc;
using MySql.Data.MySqlClient;

namespace DataAccessLogic
{
    public enum DBUtilDBType
    {
        Boolean = 16,
        Byte = 1,
        Date = 10,
        DateTime = 12,
        Varchar = 253,
        Decimal = 0,
        Float = 4,
        Integer = 3,
        SmallInteger = 2,
        Guid = 800,
        Text = 752,
        VarBinary = 601,
        LongText = 751
    }
    public enum DBUtilDirection
    {
        In = 1,
        Out = 2
    }
}
