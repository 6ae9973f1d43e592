/*
 * A frame pairs a Modbus message with a settable integer size.
 */
using Modbus.Message;

namespace Jalmenex.Common.ModbusConfigurations.Interfaces
{
    public interface IModbusFrame
    {

        IModbusMessage ModbusMessage { get; set; }
        int Size { get; set; }
    }
}
