using System.Runtime.Serialization;

namespace Jalmenex.Common.ModbusConfigurations.Converters
{
    /// <summary>
    ///     Base of the converters whose value is a plain type: Update gives the value in the old value's type.
    /// </summary>
    [DataContract]
    public abstract class BaseSimpleTypeConverter : IModbusValueConverter
    {
        public abstract object Convert(byte[] rawValue);

        public abstract byte[] ConvertBack(object value);

        public object Update(byte[] rawValue, object oldValue)
        {
            var value = Convert(rawValue);
            if (oldValue == null)
            {
                return value;
            }
            // Needs an IConvertible value. A result that does not fit, such as 70000 into a
            // ushort, throws OverflowException.
            return System.Convert.ChangeType(value, oldValue.GetType());
        }

        public abstract string ValueType { get; }
    }
}
