using System;
using System.Data.SqlTypes;
using System.Runtime.InteropServices;
using System.Security;

namespace GarsaTec.Helper
{
    /// <summary>
    /// Conversions used by the models: passwords to and from SecureString, and the values that
    /// GetSqlValue returns, strings and numbers to numbers. A SQL NULL reads as 0.
    /// </summary>
    public static class ExtensionMethods
    {
        public static SecureString ConvertToSecureString(this string value)
        {
            SecureString secureString = new SecureString();
            foreach (char c in value)
            {
                secureString.AppendChar(c);
            }
            secureString.MakeReadOnly();
            return secureString;
        }

        public static string ConvertToUnsecureString(this SecureString value)
        {
            IntPtr unmanagedString = IntPtr.Zero;
            try
            {
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(value);
                return Marshal.PtrToStringUni(unmanagedString);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }

        public static double ToDouble(this object value)
        {
            return Convert.ToDouble(ToPlainValue(value));
        }

        public static int ToInt(this object value)
        {
            return Convert.ToInt32(ToPlainValue(value));
        }

        public static decimal ToDecimal(this object value)
        {
            return Convert.ToDecimal(ToPlainValue(value));
        }

        /// <summary>
        /// Unwraps a SqlTypes value (SqlDouble, SqlInt64, SqlDecimal, SqlString...) to its .NET
        /// value. A SQL NULL gives 0; any other value is returned as it is.
        /// </summary>
        private static object ToPlainValue(object value)
        {
            INullable sqlValue = value as INullable;
            if (sqlValue == null)
            {
                return value;
            }
            return sqlValue.IsNull ? 0 : value.GetType().GetProperty("Value").GetValue(value);
        }
    }
}
