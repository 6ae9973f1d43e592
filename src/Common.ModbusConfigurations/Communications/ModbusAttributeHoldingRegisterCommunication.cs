/*
 * Holding-register point: WriteData turns a value into bytes through the converter, applies the
 * configured byte and word order, and sends the words either in one multiple-register request or
 * as one single-register request per word. ReadData reads DataLength registers and undoes the same
 * steps in reverse before handing the bytes to Converter.Update. Both skip the device when
 * ModbusAddress is null. _canWriteMultiple chooses both the write path and the name
 * WriteFunctionName reports.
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
    public class ModbusAttributeHoldingRegisterCommunication: ModbusAttributeCommunication
    {
        /// <summary>
        /// Set once in the constructor and serialized with the point; true selects the single
        /// multiple-register request.
        /// </summary>
        [DataMember]
        private readonly bool _canWriteMultiple;
        public ModbusAttributeHoldingRegisterCommunication(string name, object id, ushort? modbusAddress,
                                             uint dataLength,
                                             IModbusValueConverter converter, bool canWriteMultiple,
                                             bool isLittleEndian = false, bool isLittlEndianWords = true)
            : base(name, id, modbusAddress, dataLength, converter, isLittleEndian, isLittlEndianWords)
        {
            _canWriteMultiple = canWriteMultiple;
        }


        public override string ReadFunctionName
        {
            get { return Resources.ReadHoldingRegisterFunction; }
        }

        public override string WriteFunctionName
        {
            get
            {
                if (!_canWriteMultiple)
                {
                    return Resources.WriteSingleRegisterFunction;
                }
                return Resources.WriteMultipleRegistersFunction;
            }
        }

        public override async Task WriteData(ModbusMaster master, byte slaveAddress, object value)
        {
            // A null value or a missing address ends the write with no request sent.
            if (value == null || !ModbusAddress.HasValue)
            {
                return;
            }
            var convertedresult = Converter.ConvertBack(value);
            // Byte swapping runs on the byte array before it is packed into 16-bit words, and word
            // swapping runs afterwards; ReadData applies them in the opposite order, so a write
            // followed by a read of the same point undo each other.
            if (IsLittleEndian)
            {
                convertedresult = convertedresult.ModbusByteSwapping();
            }

            var result = convertedresult.ToModbusUshorts();
            if (!IsLittleEndianWords)
            {
                result.WordSwap();
            }

            if (_canWriteMultiple)
            {
                await WriteMultipleRegisters(master, slaveAddress, ModbusAddress.Value, result);
            }
            else
            {
                await WriteBySingleRegister(master, slaveAddress, ModbusAddress.Value, result);
            }
        }

        /// <summary>
        /// Writes the words one at a time to consecutive addresses, awaiting each before the next;
        /// if a request throws, the words before it are already written. The sum is cast back to
        /// ushort, so addresses wrap past 65535.
        /// </summary>
        private async Task WriteBySingleRegister(ModbusMaster master, byte slaveAddress, ushort address, ushort[] value)
        {
            for (int i = 0; i < value.Length; i++)
            {
                await master.WriteSingleRegisterAsync(slaveAddress, (ushort)(address + i), value[i]);
            }
        }

        private async Task WriteMultipleRegisters(ModbusMaster master, byte slaveAddress, ushort address, ushort[] value)
        {
            await master.WriteMultipleRegistersAsync(slaveAddress, address, value);
        }

        /// <summary>
        /// Returns oldValue untouched when there is no address, so callers keep their current
        /// value; otherwise the converter builds the new value from the bytes and oldValue.
        /// </summary>
        public override async Task<object> ReadData(ModbusMaster master, byte slaveAddress, object oldValue)
        {
            if (!ModbusAddress.HasValue)
            {
                return oldValue;
            }
            // DataLength is the number of 16-bit registers requested.
            var registers = await master.ReadHoldingRegistersAsync(slaveAddress, ModbusAddress.Value, DataLength);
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
