using System;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;


namespace Jalmenex.Common.ModbusConfigurations.Converters
{
    [DataContract]
    public class IpAddressConverter : BaseSimpleTypeConverter
    {
        /// <summary>
        /// The raw bytes are reversed, so {4, 3, 2, 1} becomes 1.2.3.4. ConvertBack reverses them
        /// again.
        /// </summary>
        public override object Convert(byte[] rawValue)
        {
            return new IPAddress(rawValue.Reverse().ToArray());
        }

        public override byte[] ConvertBack(object value)
        {
            return ((IPAddress) value).GetAddressBytes().Reverse().ToArray();
        }

        public override string ValueType
        {
            get { return "Unsigned 32"; }
        }
    }
}
