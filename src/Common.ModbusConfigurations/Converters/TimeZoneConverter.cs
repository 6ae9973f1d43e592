/*
 * Stores a time zone as a signed UTC offset in minutes; ValueType comes from the base, e.g.
 * "Signed 16".
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Jalmenex.Common.ModbusConfigurations.Converters
{
    [DataContract]
    public class TimeZoneConverter:SignedModbusConverter
    {
        public TimeZoneConverter(int dataLength)
            : base(dataLength)
        {
        }

        public override object Convert(byte[] rawValue)
        {
            long minutes = ConvertSigned(rawValue);
            // Picks the first system zone whose base offset matches, so zones sharing an offset
            // all read back as that first one; an unmatched offset gives UTC.
            return TimeZoneInfo.GetSystemTimeZones().FirstOrDefault(tz => tz.BaseUtcOffset == TimeSpan.FromMinutes(minutes)) ?? TimeZoneInfo.Utc;
        }


        public override byte[] ConvertBack(object value)
        {
            // BaseUtcOffset leaves out daylight saving, so only the standard offset is written,
            // e.g. 60 for a +01:00 zone.
            var minuteOffset = System.Convert.ToInt64(((TimeZoneInfo)value).BaseUtcOffset.TotalMinutes);
            return ConvertBackSigned(minuteOffset);
        }
    }
}
