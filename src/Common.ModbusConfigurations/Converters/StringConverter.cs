/*
 * Converts between raw bytes and text in the code page chosen by _table. Reading drops every
 * character in Config.InvalidCharachters through ReplaceAll. Writing pads short results with zero
 * bytes up to _dataLength.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Jalmenex.Common.Tools.Extensions;
using Jalmenex.Configuration;

namespace Jalmenex.Common.ModbusConfigurations.Converters 
{
    [DataContract]
    public class StringConverter: BaseSimpleTypeConverter
    {
        [DataMember]
        private readonly int _dataLength;
        /// <summary>
        /// Code page number given to Encoding.GetEncoding in both directions; only deserialization
        /// assigns it.
        /// </summary>
        [DataMember]
        private readonly int _table;
        public StringConverter(int dataLength)
        {
            _dataLength = dataLength;
        }

        public override object Convert(byte[] rawValue)
        {
            return Encoding.GetEncoding(_table).GetString(rawValue).ReplaceAll(Config.InvalidCharachters, string.Empty);
        }

        public override byte[] ConvertBack(object value)
        {
            var res = Encoding.GetEncoding(_table).GetBytes((string) value);
            // Only shorter results are padded, e.g. 3 encoded bytes with _dataLength 8 get 5 zero
            // bytes; longer results are returned at full length.
            if (res.Length < _dataLength)
            {
                var pad = new byte[_dataLength - res.Length];
                for (int i = 0; i < pad.Length; i++)
                {
                    pad[i] = 0;
                }
                res = res.Concat(pad).ToArray();
            }
            return res;
        }

        public override string ValueType { get { return string.Format("String {0}",_dataLength); } }
    }
}
