using System;
using System.Data;

namespace Net2ParkingClient.Model
{
    /// <summary>
    /// Reads fields of query results; a value that is missing, DBNull or not a number gives the
    /// default. Integers from the database may come as Int64.
    /// </summary>
    internal static class DataSetReader
    {
        public static bool IsValid(DataSet dataSet)
        {
            return dataSet != null && dataSet.Tables.Count > 0;
        }

        public static int GetIntField(DataRow row, int column, int defaultValue)
        {
            // An index at or past the column count gives the default, as an absent column name
            // does below. A negative index still throws.
            return ToInt(column < row.Table.Columns.Count ? row[column] : null, defaultValue);
        }

        public static int GetIntField(DataRow row, string column, int defaultValue)
        {
            return ToInt(row.Table.Columns.Contains(column) ? row[column] : null, defaultValue);
        }

        public static string GetStringField(DataRow row, int column)
        {
            return GetStringField(row, column, "");
        }

        public static string GetStringField(DataRow row, int column, string defaultValue)
        {
            if (column >= row.Table.Columns.Count || row[column] is DBNull)
            {
                return defaultValue;
            }
            // An empty string is returned as it is. Only DBNull or a missing column gives the
            // default.
            return row[column].ToString();
        }

        private static int ToInt(object value, int defaultValue)
        {
            try
            {
                // Convert.ToInt32 rounds a fraction and throws for text that is not a number or
                // for a value beyond Int32. The catch turns those into the default, so an Int64 of
                // 5000000000 gives the default.
                return (value == null || value is DBNull) ? defaultValue : Convert.ToInt32(value);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    } //End class DataSetReader
} //End namespace Net2ParkingClient.Model
