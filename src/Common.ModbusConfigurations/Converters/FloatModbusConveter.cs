/*
 * Converts between raw bytes and floating-point numbers of 2, 3, 4 or 8 bytes. The short forms are
 * the high-order bytes of a single-precision float, so they keep sign and exponent and lose low
 * mantissa bits.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Jalmenex.Common.ModbusConfigurations.Converters
{
    [DataContract]
    public class FloatModbusConveter: BaseSimpleTypeConverter
    {
        [DataMember]
        private readonly int _dataLength;
        public FloatModbusConveter(int dataLength)
        {
            _dataLength = dataLength;
        }

        public override object Convert(byte[] rawValue)
        {
            switch (_dataLength)
            {
               case 2:
                    // Raw bytes fill the top of a float in machine order; e.g. 1.0f is {00, 00,
                    // 80, 3F} on a little-endian machine, so the 2-byte form {80, 3F} converts
                    // back to 1.0.
                    return BitConverter.ToSingle(new byte[] { 0, 0, rawValue[0], rawValue[1] }, 0);
               case 3:
                    return BitConverter.ToSingle(new byte[] {0, rawValue[0], rawValue[1], rawValue[2]}, 0);
                case 4:
                    return BitConverter.ToSingle(rawValue, 0);
               case 8:
                    return BitConverter.ToDouble(rawValue, 0);
                default:
                    throw new ArgumentOutOfRangeException("_dataLength");
            }
        }

        public override byte[] ConvertBack(object value)
        {
            if (_dataLength < 5)
            {
                // Skipping the first 4 - _dataLength bytes keeps the high-order ones, mirroring
                // Convert; value must be a boxed float here and a boxed double when _dataLength is
                // above 4.
                return BitConverter.GetBytes((float) value).Skip(4-_dataLength).ToArray();
            }
            return BitConverter.GetBytes((double)value);
        }


        public override string ValueType { get { return string.Format("Float {0}", _dataLength * 8); } }
    }
}
