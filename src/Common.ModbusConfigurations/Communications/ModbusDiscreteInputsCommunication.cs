/*
 * Read-only discrete-input point: ReadData reads DataLength inputs, optionally reverses their
 * order, and passes them to Converter.Update as one byte of 1 or 0 per input. It returns oldValue
 * when ModbusAddress is null, and writing is refused.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Modbus.Device;
using Jalmenex.Common.ModbusConfigurations.Converters;
using Jalmenex.Common.ModbusConfigurations.Properties;

namespace Jalmenex.Common.ModbusConfigurations.Communications
{
    [DataContract]
    public class ModbusDiscreteInputsCommunication: ModbusParameterCommunication
    {
        public ModbusDiscreteInputsCommunication(string name, object id, ushort? modbusAddress,
                                             uint dataLength, int identityHash,
                                             IModbusValueConverter converter, bool isLittleEndian = false, bool isLittlEndianWords = true)
            : base(name, id, modbusAddress, dataLength, identityHash, converter, isLittleEndian, isLittlEndianWords)
        {
        }


        public override string ReadFunctionName
        {
            get { return Resources.ReadDiscreteInputsFunction; }
        }

        public override string WriteFunctionName
        {
            get { return Resources.NoName; }
        }

        /// <summary>
        /// The method is not async, so the NotSupportedException reaches the caller at the call
        /// itself rather than as a faulted task.
        /// </summary>
        public override Task WriteData(ModbusMaster master, byte slaveAddress, object value)
        {
            throw new NotSupportedException();
        }

        public override async Task<object> ReadData(ModbusMaster master, byte slaveAddress, object oldValue)
        {
            if (!ModbusAddress.HasValue)
            {
                return oldValue;
            }
            var inputs = await master.ReadInputsAsync(slaveAddress, ModbusAddress.Value, DataLength);
            // The whole input sequence is reversed, e.g. inputs true, false, false become false,
            // false, true.
            if (!IsLittleEndianWords)
            {
                inputs = inputs.Reverse().ToArray();
            }
            return Converter.Update(Array.ConvertAll(inputs, b => b ? (byte) 1 : (byte) 0), oldValue);
        }
    }
}
