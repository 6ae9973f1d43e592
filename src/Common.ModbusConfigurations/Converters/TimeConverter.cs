/*
 * Stores a TimeSpan as an unsigned count of whole seconds in DataLength bytes, reusing the
 * unsigned encoding of its base.
 */
using System;
using System.Runtime.Serialization;

namespace Jalmenex.Common.ModbusConfigurations.Converters
{
    /// <summary>
    /// Basic modbus time converter. 
    /// </summary>
    [DataContract]
    public class TimeConverter: UnsignedModbusConverter
    {
        public TimeConverter(int dataLength)
            : base(dataLength)
        {
        }

        public override object Convert(byte[] rawValue)
        {
            return TimeSpan.FromSeconds(ConvertUnsigned(rawValue));
        }

        public override byte[] ConvertBack(object value)
        {
            var time = (TimeSpan)value;
            // The cast drops fractional seconds, e.g. 90.7 s is written as 90.
            ulong sec = (ulong)time.TotalSeconds;
            return ConvertBackUnsigned(sec);
        }

        /// <summary>
        /// DataLength is in bytes, so 4 gives "Time 32".
        /// </summary>
        public override string ValueType { get { return string.Format("Time {0}", DataLength * 8); } }
    }
}
