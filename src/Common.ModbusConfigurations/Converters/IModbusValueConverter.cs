namespace Jalmenex.Common.ModbusConfigurations.Converters
{
    /// <summary>
    /// The tests expect little-endian bytes: { 0x78, 0x56, 0x34, 0x12 } is 0x12345678 for the
    /// unsigned converter.
    /// </summary>
    public interface IModbusValueConverter
    {
        /// <summary>
        ///     Преобразование из набора байт в значение
        /// </summary>
        /// <param name="rawValue">Набор байт-</param>
        object Convert(byte[] rawValue);

        /// <summary>
        ///     Преобразование из значения в набор байт
        /// </summary>
        /// <param name="value">Значение</param>
        byte[] ConvertBack(object value);

        /// <summary>
        ///     Преобразование из набора байт в значение, но таким образом, чтобы его тип не изменился
        /// </summary>
        /// <param name="rawValue">Набор байт</param>
        /// <param name="oldValue">Старое значение</param>
        object Update(byte[] rawValue,object oldValue);
        /// <summary>
        ///     Возвращаемый тип значения в преобразователе
        /// </summary>
        string ValueType { get; }
    }
}
