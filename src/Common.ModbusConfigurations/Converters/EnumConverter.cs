/*
 * Converts between raw Modbus bytes and an EnumValue that carries the selectable entries. Writing
 * takes the selected entry's number and encodes it in 2 or 4 bytes. Reading needs the previous
 * EnumValue, since only it holds the possible entries, and picks the entry whose number matches
 * the raw bytes. Convert alone is not supported, so reads go through Update.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Configurer.CommonObjects.ValueTypes;
using Enum = Configurer.CommonObjects.ValueTypes.Enum;

namespace Jalmenex.Common.ModbusConfigurations.Converters
{
    [DataContract]
    public class EnumConverter : IModbusValueConverter
    {
        /// <summary>
        /// Byte length of the encoded number; ConvertBack accepts only 2 and 4.
        /// </summary>
        [DataMember]
        private int _dataLength;
        public EnumConverter(int dataLength)
        {
            _dataLength = dataLength;
        }

        
        public object Convert(byte[] rawValue)
        {
            throw new NotSupportedException();
        }

        public byte[] ConvertBack(object value)
        {
            var val = (EnumValue)value;
            switch (_dataLength)
            {
                case 2:
                    // BitConverter uses the machine's byte order; the casts keep only the low 16
                    // or 32 bits.
                    return BitConverter.GetBytes((ushort)val.SelectedValue.Value);
                case 4:
                    return BitConverter.GetBytes((uint)val.SelectedValue.Value);
                default:
                    throw new ArgumentOutOfRangeException("_dataLength");
            }
        }

        public object Update(byte[] rawValue, object oldValue)
        {
            try
            {
                var enumValue = (EnumValue) oldValue;
                // The raw bytes are read least significant first over their whole length,
                // independent of _dataLength.
                var converter = new UnsignedModbusConverter(rawValue.Length);
                // First throws when no entry has the number, which sends control to the catch
                // block.
                Enum val =
                    enumValue.ElementPossibleValues.First(
                        en => (en.Value == System.Convert.ToInt32(converter.Convert(rawValue))));
                return new EnumValue(enumValue.ElementPossibleValues, val);
            }
            catch (Exception)
            {
                // An unlisted number becomes a new entry named by its decimal text, e.g. raw {7,
                // 0} with no entry 7 yields entry "7" with value 7, and the list of possible
                // entries is kept. The conversion runs again here, so a number too large for an
                // int makes Convert.ToInt32 throw out of Update.
                var unknownEnum = (EnumValue)oldValue;
                int unknownBitValue = System.Convert.ToInt32(new UnsignedModbusConverter(rawValue.Length).Convert(rawValue));
                var unknownValueEnum = new Enum(unknownBitValue.ToString(), unknownBitValue);
                return new EnumValue(unknownEnum.ElementPossibleValues, unknownValueEnum);
            }
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Data-contract deserialization does not run the constructor, so a payload without
            // _dataLength leaves it at 0; it then defaults to 2 bytes.
            if (_dataLength == 0)
            {
                _dataLength = 2;
            }
        }

        public string ValueType { get { return "EnumValue"; } }
    }
}
