/*
 * Converts FixPoint values: the raw value is a signed integer of _dataLength bytes, read and
 * written through SignedModbusConverter. The point position is not stored on the device and
 * carries over from the previous value.
 */
using System;
using System.Runtime.Serialization;
using Configurer.CommonObjects.ValueTypes;

namespace Jalmenex.Common.ModbusConfigurations.Converters
{
    [DataContract]
    public class FixPointConverter: IModbusValueConverter
    {
        [DataMember]
        private int _dataLength;
        public FixPointConverter(int dataLength)
        {
            _dataLength = dataLength;
        }
     
        public object Convert(byte[] rawValue)
        {
            throw new NotSupportedException();
        }

        public byte[] ConvertBack(object value)
        {
            var fixPoint = (FixPoint)value;
            return new SignedModbusConverter(_dataLength).ConvertBack(fixPoint.Value);
        }

        public object Update(byte[] rawValue, object oldValue)
        {
            var fixPoint = (FixPoint) oldValue;
            // For example, 2 bytes {0x9C, 0xFF} become the integer -100 with oldValue's
            // PointPosition.
            return new FixPoint((long)new SignedModbusConverter(_dataLength).Convert(rawValue), fixPoint.PointPosition);
        }

        public string ValueType { get { return string.Format("FixPoint {0}", _dataLength * 8); } }
    }
}
