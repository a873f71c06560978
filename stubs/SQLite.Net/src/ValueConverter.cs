// Stand-in for SQLite.Net-PCL's value handling (namespace SQLite.Net, internal): the column types a .NET
// type is declared with, how values are bound as parameters and how values read back are turned into the
// property's type (bool/enum/int/uint from integers, float from doubles, DateTime from ticks or text).
using System;
using System.Globalization;

namespace SQLite.Net
{
    internal static class ValueConverter
    {
        const string DateTimeTextFormat = "yyyy-MM-ddTHH:mm:ss.fffffff";

        public static string SqlType(Type type, int? maxLength, bool storeDateTimeAsTicks)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;

            if (t == typeof(bool) || t == typeof(byte) || t == typeof(sbyte) || t == typeof(short)
                || t == typeof(ushort) || t == typeof(int) || t == typeof(uint) || t == typeof(long)
                || t.IsEnum)
                return "integer";
            if (t == typeof(ulong))
                return "bigint";
            if (t == typeof(float) || t == typeof(double) || t == typeof(decimal))
                return "float";
            if (t == typeof(string) || t == typeof(char))
                return maxLength.HasValue ? "varchar(" + maxLength.Value + ")" : "varchar";
            if (t == typeof(DateTime))
                return storeDateTimeAsTicks ? "bigint" : "text";
            if (t == typeof(TimeSpan))
                return "bigint";
            // Guid columns are declared as plain varchar here, while SQLite.Net declares them
            // varchar(36).
            if (t == typeof(Guid))
                return "varchar";
            if (t == typeof(byte[]))
                return "blob";

            throw new NotSupportedException("Don't know about " + type);
        }

        /// <summary>The value as bound to a "?" parameter: long, double, string, byte[] or DBNull.</summary>
        public static object ToDb(object value, bool storeDateTimeAsTicks)
        {
            if (value == null)
                return DBNull.Value;

            Type t = value.GetType();
            if (value is string || value is byte[])
                return value;
            if (value is bool)
                return (bool)value ? 1L : 0L;
            if (t.IsEnum)
                return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            if (value is int || value is long || value is short || value is byte || value is sbyte
                || value is ushort || value is uint)
                return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            if (value is ulong)
                return unchecked((long)(ulong)value);
            if (value is float || value is double || value is decimal)
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            if (value is char)
                return value.ToString();
            if (value is DateTime)
            {
                var dt = (DateTime)value;
                return storeDateTimeAsTicks ? (object)dt.Ticks : dt.ToString(DateTimeTextFormat, CultureInfo.InvariantCulture);
            }
            if (value is TimeSpan)
                return ((TimeSpan)value).Ticks;
            if (value is Guid)
                return value.ToString();

            throw new NotSupportedException("Cannot store type: " + t);
        }

        /// <summary>A value read from the database turned into the given property type.</summary>
        public static object FromDb(object value, Type type, bool storeDateTimeAsTicks)
        {
            Type t = Nullable.GetUnderlyingType(type);
            bool nullable = t != null || !type.IsValueType;
            if (t == null)
                t = type;

            if (value == null || value is DBNull)
                return nullable ? null : Activator.CreateInstance(type);

            if (t == typeof(object))
                return value;
            if (t == typeof(string))
                return value is byte[] ? System.Text.Encoding.UTF8.GetString((byte[])value)
                                       : Convert.ToString(value, CultureInfo.InvariantCulture);
            if (t.IsEnum)
            {
                var s = value as string;
                if (s != null)
                {
                    long number;
                    if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                        return Enum.ToObject(t, number);
                    return Enum.Parse(t, s, true);
                }
                return Enum.ToObject(t, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (t == typeof(bool))
            {
                var s = value as string;
                if (s != null)
                {
                    long number;
                    if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                        return number != 0;
                    return bool.Parse(s);
                }
                return Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
            }
            if (t == typeof(DateTime))
            {
                if (value is DateTime)
                    return value;
                var s = value as string;
                if (s != null)
                {
                    long ticks;
                    if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks))
                        return new DateTime(ticks);
                    return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                }
                return new DateTime(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (t == typeof(TimeSpan))
            {
                if (value is TimeSpan)
                    return value;
                return new TimeSpan(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (t == typeof(Guid))
            {
                if (value is Guid)
                    return value;
                var bytes = value as byte[];
                if (bytes != null)
                    return new Guid(bytes);
                return new Guid(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            if (t == typeof(byte[]))
            {
                var s = value as string;
                return s != null ? System.Text.Encoding.UTF8.GetBytes(s) : value;
            }
            if (t == typeof(char))
            {
                var s = Convert.ToString(value, CultureInfo.InvariantCulture);
                return s.Length > 0 ? s[0] : '\0';
            }
            if (t == typeof(ulong) && value is long)
                return unchecked((ulong)(long)value);
            if (t == typeof(uint) && value is long)
                return unchecked((uint)(long)value);

            if (t.IsInstanceOfType(value))
                return value;
            return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
        }
    }
}
