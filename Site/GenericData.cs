/*
 * Maps DataTable rows to objects by property name and supplies a list wrapper with a total count.
 * DataTableToList creates one T per row and copies each column whose name matches a public
 * property, converting the value to the property's type or its nullable underlying type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

public static class Helper
{
    public static List<T> DataTableToList<T>(this DataTable table) where T : class, new()
    {
        try
        {
            List<T> list = new List<T>();

            foreach (var row in table.AsEnumerable())
            {
                T obj = new T();

                foreach (var prop in obj.GetType().GetProperties())
                {
                    try
                    {
                        PropertyInfo propertyInfo = obj.GetType().GetProperty(prop.Name);
                        propertyInfo.SetValue(obj, Convert.ChangeType(row[prop.Name], Nullable.GetUnderlyingType(propertyInfo.PropertyType) ?? propertyInfo.PropertyType), null);
                    }
                    catch
                    {
                        // A property with no matching column, a failed conversion, or a failed set
                        // keeps its default without failing the row.
                        continue;
                    }
                }

                list.Add(obj);
            }

            return list;
        }
        catch
        {
            // A null table or any failure outside the per-property step returns null instead of a
            // list.
            return null;
        }
    }
}

/// <summary>
/// Base of the generic record lists
/// </summary>
public class GenericClass
{
}

/// <summary>
/// Summary description for GenericRecordList
/// </summary>
public class GenericRecordList<T> : GenericClass
{
    public List<T> RecordList { set; get; }
    /// <summary>
    /// TotalRecords is separate from RecordList.Count and is not updated when the list changes.
    /// </summary>
    public int TotalRecords { set; get; }
    public GenericRecordList()
    {
        RecordList = new List<T>();
    }
}
