// Stand-in for NModbus4 (not served here): the message type that IModbusFrame names.
namespace Modbus.Message
{
    /// <summary>
    /// Empty here; NModbus4's interface carries members such as FunctionCode and SlaveAddress.
    /// </summary>
    public interface IModbusMessage
    {
    }
}
