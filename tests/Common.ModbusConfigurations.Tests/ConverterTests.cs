/*
 * Checks each converter's byte layout and its round trip between device bytes and values,
 * including numbers, floats, fixed point, strings, IP addresses, times, time zones and
 * enumerations. It also checks that Update returns the old value's type, and that lengths a
 * converter cannot handle throw ArgumentOutOfRangeException.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using Configurer.CommonObjects.ValueTypes;
using Jalmenex.Common.ModbusConfigurations.Converters;
using Xunit;
using Enum = Configurer.CommonObjects.ValueTypes.Enum;

namespace Jalmenex.Common.ModbusConfigurations.Tests
{
    public class ConverterTests
    {
        [Fact]
        public void NumberConvertersTurnBytesIntoNumbersAndBack()
        {
            // Bytes are little-endian: the first byte is the lowest, so 78 56 34 12 reads as
            // 0x12345678.
            Assert.Equal(0x12345678UL, new UnsignedModbusConverter(4).Convert(new byte[] { 0x78, 0x56, 0x34, 0x12 }));
            // A two-byte converter keeps only the low bytes of 0x12345678, which are 78 56.
            Assert.Equal(new byte[] { 0x78, 0x56 }, new UnsignedModbusConverter(2).ConvertBack(0x12345678UL));
            // FE FF as a two's-complement 16-bit value is -2.
            Assert.Equal(-2L, new SignedModbusConverter(2).Convert(new byte[] { 0xFE, 0xFF }));
            // -2 in three bytes is sign-extended with FF up to the converter's length.
            Assert.Equal(new byte[] { 0xFE, 0xFF, 0xFF }, new SignedModbusConverter(3).ConvertBack(-2L));

            // Each float length must give exactly that many bytes and return -1.5 unchanged.
            foreach (var length in new[] { 2, 3, 4 })
            {
                var converter = new FloatModbusConveter(length);
                Assert.Equal(length, converter.ConvertBack(-1.5f).Length);
                Assert.Equal(-1.5f, converter.Convert(converter.ConvertBack(-1.5f)));
            }
            // An eight-byte converter must return 0.1 exactly as a double.
            var doubleConverter = new FloatModbusConveter(8);
            Assert.Equal(0.1, doubleConverter.Convert(doubleConverter.ConvertBack(0.1)));

            var fixPointConverter = new FixPointConverter(2);
            // Update with an old FixPoint must rebuild a FixPoint, keeping both the raw value
            // -1234 and the point position 2.
            var fixPoint = (FixPoint)fixPointConverter.Update(fixPointConverter.ConvertBack(new FixPoint(-1234, 2)), new FixPoint(0, 2));
            Assert.Equal(-1234, fixPoint.Value);
            Assert.Equal(2, fixPoint.PointPosition);
        }

        [Fact]
        public void TextAndOtherConvertersTurnBytesIntoValuesAndBack()
        {
            var stringConverter = new StringConverter(6);
            // ConvertBack pads "Pump" with two zero bytes to fill the converter's six bytes.
            Assert.Equal(Encoding.UTF8.GetBytes("Pump\0\0"), stringConverter.ConvertBack("Pump"));
            // The 0xFF byte is not valid UTF-8, and like the trailing zero it is dropped on
            // reading, as the expected "Pump" shows.
            Assert.Equal("Pump", stringConverter.Convert(new byte[] { 0x50, 0x75, 0x6D, 0xFF, 0x70, 0 }));
            // Raw bytes come out as uppercase hex pairs joined by hyphens.
            Assert.Equal("01-AB", new StreamConveter().Convert(new byte[] { 0x01, 0xAB }));
            // The bytes are stored in reverse, so 1, 0, 168, 192 gives 192.168.0.1.
            Assert.Equal(IPAddress.Parse("192.168.0.1"), new IpAddressConverter().Convert(new byte[] { 1, 0, 168, 192 }));
            Assert.Equal(new byte[] { 1, 0, 168, 192 }, new IpAddressConverter().ConvertBack(IPAddress.Parse("192.168.0.1")));
            // 0x012C is 300, read as seconds.
            Assert.Equal(TimeSpan.FromSeconds(300), new TimeConverter(2).Convert(new byte[] { 0x2C, 0x01 }));
            Assert.Equal(new byte[] { 0x2C, 0x01 }, new TimeConverter(2).ConvertBack(TimeSpan.FromSeconds(300)));

            var timeZoneConverter = new TimeZoneConverter(2);
            var zone = TimeZoneInfo.CreateCustomTimeZone("Plus3", TimeSpan.FromHours(3), "Plus3", "Plus3");
            // The offset is stored in minutes: 3 hours is 180, which is 0xB4.
            Assert.Equal(new byte[] { 0xB4, 0x00 }, timeZoneConverter.ConvertBack(zone));
            Assert.Equal(TimeSpan.FromHours(3), ((TimeZoneInfo)timeZoneConverter.Convert(new byte[] { 0xB4, 0x00 })).BaseUtcOffset);

            // A raw value matching an element returns that same instance. An unknown value such as
            // 7 becomes a new element named "7", which ConvertBack writes back as 7, 0.
            var elements = new List<Enum> { new Enum("Off", 0), new Enum("On", 1) };
            var enumConverter = new EnumConverter(2);
            var known = (EnumValue)enumConverter.Update(new byte[] { 1, 0 }, new EnumValue(elements, elements[0]));
            var unknown = (EnumValue)enumConverter.Update(new byte[] { 7, 0 }, new EnumValue(elements, elements[0]));
            Assert.Same(elements[1], known.SelectedValue);
            Assert.Equal("7", unknown.SelectedValue.Name);
            Assert.Equal(7, unknown.SelectedValue.Value);
            Assert.Equal(new byte[] { 7, 0 }, enumConverter.ConvertBack(unknown));
        }

        /// <summary>
        /// Convert alone gives a ulong, but Update changes it to the old value's type, so bytes 5,
        /// 0 with old value (ushort)1 give (ushort)5.
        /// </summary>
        [Fact]
        public void UpdateKeepsTheOldValuesType()
        {
            Assert.IsType<ushort>(new UnsignedModbusConverter(2).Update(new byte[] { 5, 0 }, (ushort)1));
            Assert.Equal((ushort)5, new UnsignedModbusConverter(2).Update(new byte[] { 5, 0 }, (ushort)1));
        }

        [Fact]
        public void UnsupportedLengthsAreRefused()
        {
            var elements = new List<Enum> { new Enum("Off", 0) };
            // Three bytes is a length the enum converter does not accept, so the call throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => new EnumConverter(3).ConvertBack(new EnumValue(elements, elements[0])));
            // The float converter refuses a length of 5.
            Assert.Throws<ArgumentOutOfRangeException>(() => new FloatModbusConveter(5).Convert(new byte[8]));
        }
    }
}
