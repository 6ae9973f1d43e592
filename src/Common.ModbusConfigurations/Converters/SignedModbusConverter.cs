/*
 * Converts two's-complement integers of DataLength bytes, least significant byte first, and widens
 * them to long by sign extension. Subclasses reuse ConvertSigned and ConvertBackSigned for their
 * own value types.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Jalmenex.Common.ModbusConfigurations.Converters
{
    [DataContract]
    public class SignedModbusConverter:BaseSimpleTypeConverter
    {
        [DataMember]
        protected readonly int DataLength;
        public SignedModbusConverter(int dataLength)
        {
            DataLength = dataLength;
        }

        protected long ConvertSigned(byte[] rawValue)
        {
            // The sign is the top bit of the last of the first DataLength bytes, so rawValue must
            // hold at least DataLength bytes; e.g. DataLength 2 and {0xFE, 0xFF} fill the upper
            // six bytes with 0xFF and give -2.
            bool isNegative = (rawValue.Take(DataLength).Last()&0x80) == 0x80;
            var res = new byte[8];
            if (isNegative)
            {
                for (int i = 7; i >= DataLength; i--)
                {
                    res[i] = 0xFF;
                }
            }
            for (int i = 0; i < DataLength; i++)
            {
                res[i] = rawValue[i];
            }
            return BitConverter.ToInt64(res, 0);
        }
        public override object Convert(byte[] rawValue)
        {
            return ConvertSigned(rawValue);
        }


        protected byte[] ConvertBackSigned(long value)
        {
            // Keeps the low DataLength bytes, so upper bytes of wider values are dropped;
            // ConvertBack needs a boxed long.
            return BitConverter.GetBytes(value).Take(DataLength).ToArray();
        }

        public override byte[] ConvertBack(object value)
        {
            return ConvertBackSigned((long) value);
        }

        public override string ValueType
        {
            get {return string.Format("Signed {0}",DataLength * 8);} 
        }
    }
}
