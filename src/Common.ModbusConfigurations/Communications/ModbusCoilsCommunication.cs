/*
 * Coil point: WriteData expands the converter's bytes into single bits and writes them as coils,
 * either in one multiple-coil request or one single-coil request per bit. ReadData reads
 * DataLength coils and passes them to Converter.Update as one byte per coil. Both return without
 * touching the device when ModbusAddress is null. _canWriteMultiple picks the write path and the
 * function name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Modbus.Device;
using Jalmenex.Common.ModbusConfigurations.Converters;
using Jalmenex.Common.ModbusConfigurations.Properties;

namespace Jalmenex.Common.ModbusConfigurations.Communications
{
    [DataContract]
    public class ModbusCoilsCommunication: ModbusParameterCommunication
    {
        [DataMember]
        private readonly bool _canWriteMultiple;
        public ModbusCoilsCommunication(string name, object id, ushort? modbusAddress,
                                             uint dataLength, int identityHash,
                                             IModbusValueConverter converter, bool canWriteMultiple, bool isLittleEndian = false, bool isLittlEndianWords = true)
            : base(name, id, modbusAddress, dataLength, identityHash, converter, isLittleEndian, isLittlEndianWords)
        {
            _canWriteMultiple = canWriteMultiple;
        }

        public override string ReadFunctionName
        {
            get { return Resources.ReadCoilsFunction; }
        }

        public override string WriteFunctionName
        {
            get
            {
                if (!_canWriteMultiple)
                {
                    return Resources.WriteSingleCoilFunction;
                }
                return Resources.WriteMultipleCoilsFunction;
            }
        }

        public override async Task WriteData(ModbusMaster master, byte slaveAddress, object value)
        {
            if (value == null || !ModbusAddress.HasValue)
            {
                return;
            }
            // BitArray takes the bits of each byte least significant first, so every converter
            // byte yields eight coils; e.g. ConvertBack returning {0x05} writes true, false, true
            // and then five false values starting at the address.
            var convertedresult = new BitArray(Converter.ConvertBack(value));
            var result = new List<bool>();
            foreach (bool b in convertedresult)
            {
                result.Add(b);
            }
            if (_canWriteMultiple)
            {
                await WriteMultipleCoils(master, slaveAddress, ModbusAddress.Value, result.ToArray());
            }
            else
            {
                await WriteBySingleCoil(master, slaveAddress, ModbusAddress.Value, result.ToArray());
            }
        }

        /// <summary>
        /// Sends one awaited request per bit at consecutive addresses; earlier coils stay written
        /// if a later request throws, and the ushort cast wraps addresses past 65535.
        /// </summary>
        private async Task WriteBySingleCoil(ModbusMaster master, byte slaveAddress, ushort address, bool[] value)
        {
            for (int i = 0; i < value.Length; i++)
            {
                await master.WriteSingleCoilAsync(slaveAddress, (ushort)(address + i), value[i]);
            }
        }

        private async Task WriteMultipleCoils(ModbusMaster master, byte slaveAddress, ushort address, bool[] value)
        {
            await master.WriteMultipleCoilsAsync(slaveAddress, address, value);
        }

        public override async Task<object> ReadData(ModbusMaster master, byte slaveAddress, object oldValue)
        {
            if (!ModbusAddress.HasValue)
            {
                return oldValue;
            }
            var coils = await master.ReadCoilsAsync(slaveAddress, ModbusAddress.Value, DataLength);
            // With IsLittleEndianWords false the whole coil sequence is reversed before
            // conversion; no byte swapping is done for coils.
            if (!IsLittleEndianWords)
            {
                coils = coils.Reverse().ToArray();
            }
            // Each coil becomes a byte of 1 or 0, so reading coils true, false, true gives {1, 0,
            // 1} to the converter.
            return Converter.Update(Array.ConvertAll(coils, b => b ? (byte) 1 : (byte) 0), oldValue);
        }
    }
}
