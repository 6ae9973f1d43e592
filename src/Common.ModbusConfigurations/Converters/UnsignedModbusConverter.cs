/*
 * Converts unsigned integers stored least significant byte first and returns them as ulong.
 * TimeConverter inherits this encoding and EnumConverter uses it to read numbers.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;


namespace Jalmenex.Common.ModbusConfigurations.Converters
{
    [DataContract]
    public class UnsignedModbusConverter:BaseSimpleTypeConverter
    {
        [DataMember]
        protected readonly int DataLength;
        public UnsignedModbusConverter(int dataLength)
        {
            DataLength = dataLength;
        }

        protected ulong ConvertUnsigned(byte[] rawValue)
        {
            int shift = 0;
            ulong res = 0;
            // Every byte of rawValue is used, not just DataLength of them; e.g. {0x34, 0x12} gives
            // 0x1234 (4660).
            foreach (byte b in rawValue)
            {
                ulong val = b;
                res = res | val << shift;
                shift += 8;
            }
            return res;
        }
 
        public override object Convert(byte[] rawValue)
        {
            return ConvertUnsigned(rawValue);
        }

        protected byte[] ConvertBackUnsigned(ulong value)
        {
            // Keeps the low DataLength bytes of the machine-order encoding, so wider values are
            // cut; ConvertBack needs a boxed ulong.
            return BitConverter.GetBytes(value).Take(DataLength).ToArray();
        }

        public override byte[] ConvertBack(object value)
        {
            return ConvertBackUnsigned((ulong)value);
        }

        public override string ValueType
        {
            get {return string.Format("Unsigned {0}",DataLength * 8);} 
        }
    }
}
