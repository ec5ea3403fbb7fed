/*
 * Defines scalar functions and collations that System.Data.SQLite registers through its
 * SQLiteFunction attribute, so that SQL run on the opened device databases can call these names.
 * Every scalar function takes exactly one argument. All of them except ML3Section give the same
 * result whatever the argument. ML3Section maps the first character of a string to a number. Only
 * Invoke is overridden, so the two collations compare with whatever the SQLiteFunction base class
 * provides.
 */
using System;
using System.Data.SQLite;

namespace GarviVo.Parsers.PlayCounts.Sqlite
{
    /// <summary>
    /// icu_data_for_string() stand-in for the ICU collation key function; returns null.
    /// </summary>

    [SQLiteFunction(Name = "icu_data_for_string", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class IcuDataForString : SQLiteFunction
    {
        #region SQLiteFunction Members

        /// <summary>
        /// Gives SQL NULL for every input.
        /// </summary>
        public override object Invoke(object[] args)
        {
            return null;
        }

        #endregion
    }

    [SQLiteFunction(Name = "icu_section_data_for_string", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class IcuSectionDataForString : SQLiteFunction
    {
        #region SQLiteFunction Members

        /// <summary>
        /// Also gives SQL NULL for every input.
        /// </summary>
        public override object Invoke(object[] args)
        {
            return null;
        }

        #endregion
    }

    /// <summary>
    /// iPhoneSortKey() Returns a fixed sort key.
    /// </summary>
    [SQLiteFunction(Name = "iPhoneSortKey", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class IPhoneSortKey : SQLiteFunction
    {
        #region SQLiteFunction Members

        /// <summary>
        /// Each call builds a new two-byte array with the same contents, whatever the argument, so
        /// all rows get an equal key.
        /// </summary>
        public override object Invoke(object[] args)
        {
            byte[] b = new byte[] { 0x31, 0x2d };

            return b;
        }

        #endregion
    }

    [SQLiteFunction(Name = "iPhoneSortSection", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class IPhoneSortSection : SQLiteFunction
    {
        #region SQLiteFunction Members

        public override object Invoke(object[] args)
        {
            // Gives the constant 12 for every argument.
            return 12;
        }

        #endregion
    }

    /// <summary>
    /// ML3Section() Returns the sort "section" for the given string.
    /// </summary>
    [SQLiteFunction(Name = "ML3Section", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class ML3Section : SQLiteFunction
    {
        #region SQLiteFunction Members

        public override object Invoke(object[] args)
        {
            // A NULL argument maps to section 0.
            if (args[0] is DBNull)
            {
                return 0;
            }

            // Any non-NULL argument is cast to string; a numeric or blob argument makes this cast
            // throw.
            string str = (string)args[0];
            // An empty string also maps to section 0.
            if (str.Length == 0)
            {
                return 0;
            }

            // Uppercasing makes "b" and "B" fall into the same section.
            str = str.ToUpperInvariant();
            // The section comes from the first character's code: "beta" becomes 'B' (66), which
            // gives 66 - 64 = 2.
            int c = str[0];
            // Codes below 65 are returned as they are, so "1999" gives 49; codes from 65 up are
            // shifted down, so "[x" gives 91 - 64 = 27.
            if (c >= 65)
            {
                c -= 64;
            }
            return c;
        }

        #endregion
    }

    /// <summary>
    /// ML3SortCollation() stand-in collation registered for the device database.
    /// </summary>
    [SQLiteFunction(Name = "ML3SortCollation", FuncType = FunctionType.Collation)]
    public class ML3SortCollation : SQLiteFunction
    {
        #region SQLiteFunction Members

        /// <summary>
        /// Only Invoke is overridden, and it gives null.
        /// </summary>
        public override object Invoke(object[] args)
        {
            return null;
        }

        #endregion
    }

    /// <summary>
    /// ML3SearchCollation() stand-in collation registered for the device database.
    /// </summary>
    [SQLiteFunction(Name = "ML3SearchCollation", FuncType = FunctionType.Collation)]
    public class ML3SearchCollation : SQLiteFunction
    {
        #region SQLiteFunction Members

        /// <summary>
        /// Only Invoke is overridden here too, and it gives null.
        /// </summary>
        public override object Invoke(object[] args)
        {
            return null;
        }

        #endregion
    }
}
