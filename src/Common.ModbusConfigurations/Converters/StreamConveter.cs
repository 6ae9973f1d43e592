/*
 * Shows raw bytes as hyphen-separated hex text, e.g. {0x0A, 0xFF} becomes "0A-FF"; the reverse
 * direction is unsupported and ValueType is empty.
 */
using System;
using System.Runtime.Serialization;

namespace Jalmenex.Common.ModbusConfigurations.Converters
{
    [DataContract]
    public class StreamConveter : BaseSimpleTypeConverter
    {
        public override object Convert(byte[] rawValue)
        {
            return BitConverter.ToString(rawValue);
        }

        public override byte[] ConvertBack(object value)
        {
            throw new NotSupportedException();
        }

        public override string ValueType { get { return string.Empty; } }
    }
}
