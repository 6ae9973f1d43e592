using System.Globalization;

namespace Configurer.CommonObjects.ValueTypes
{
    /// <summary>
    ///     A fixed-point value: the whole number as the device holds it and where its decimal point stands
    /// </summary>
    public class FixPoint
    {
        public FixPoint(long value, int pointPosition)
        {
            Value = value;
            PointPosition = pointPosition;
        }

        public long Value { get; }

        public int PointPosition { get; }

        public override string ToString()
        {
            // The scale is 10 to the power -PointPosition, allowed from 0 to 28. Value 1234 at
            // position 2 prints 12.34.
            var scale = new decimal(1, 0, 0, false, (byte)PointPosition);
            return (Value * scale).ToString(CultureInfo.InvariantCulture);
        }
    }
}
