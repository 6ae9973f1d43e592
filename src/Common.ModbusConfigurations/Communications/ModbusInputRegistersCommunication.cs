/*
 * Read-only input-register point: ReadData reads DataLength input registers, word-swaps them when
 * IsLittleEndianWords is false and unpacks them to bytes. It byte-swaps when IsLittleEndian is set
 * and hands the bytes and oldValue to Converter.Update. Without a ModbusAddress it returns
 * oldValue, and writes are refused.
 */
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Modbus.Device;
using Jalmenex.Common.ModbusConfigurations.Extensions;
using Jalmenex.Common.ModbusConfigurations.Converters;
using Jalmenex.Common.ModbusConfigurations.Properties;

namespace Jalmenex.Common.ModbusConfigurations.Communications
{
    [DataContract]
    public class ModbusInputRegistersCommunication : ModbusParameterCommunication
    {
        public ModbusInputRegistersCommunication(string name, object id, ushort? modbusAddress,
                                             uint dataLength, int identityHash,
                                             IModbusValueConverter converter, bool isLittleEndian = false, bool isLittlEndianWords = true)
            : base(name, id, modbusAddress, dataLength, identityHash, converter, isLittleEndian, isLittlEndianWords)
        {
        }


        public override string ReadFunctionName
        {
            get { return Resources.ReadInputRegistersFunction; }
        }

        public override string WriteFunctionName
        {
            get { return Resources.NoName; }
        }

        /// <summary>
        /// Throws synchronously, since the method is not async, so a caller sees the exception at
        /// the call rather than when awaiting.
        /// </summary>
        public override Task WriteData(ModbusMaster master, byte slaveAddress, object value)
        {
            throw new System.NotSupportedException();
        }

        public override async Task<object> ReadData(ModbusMaster master, byte slaveAddress, object oldValue)
        {
            if (!ModbusAddress.HasValue)
            {
                return oldValue;
            }
            // DataLength is the number of registers asked for.
            var registers = await master.ReadInputRegistersAsync(slaveAddress, ModbusAddress.Value, DataLength);
            if (!IsLittleEndianWords)
            {
                registers.WordSwap();
            }
            var bytes = registers.FromModbusUshorts();
            if (IsLittleEndian)
            {
                bytes = bytes.ModbusByteSwapping();
            }
            return Converter.Update(bytes, oldValue);
        }
    }
}
