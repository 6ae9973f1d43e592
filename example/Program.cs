/*
 * Exercises each kind of communication against an in-memory master that answers slave 1. Writable
 * ones are written and then read back, and read-only ones read values put straight into the
 * master's tables. Last, the serial-number description is saved and loaded with
 * DataContractSerializer and reads again.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Jalmenex.Common.ModbusConfigurations.Communications;
using Jalmenex.Common.ModbusConfigurations.Converters;
using Modbus.Device;

namespace Jalmenex.Common.ModbusConfigurations.Example
{
    /// <summary>
    ///     Drives parameter and attribute descriptions through the stand-in master for slave 1.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The master and every call use this address, because the master throws TimeoutException
        /// for any other.
        /// </summary>
        private const byte Slave = 1;

        public static async Task Main()
        {
            var master = new ModbusMaster(Slave);

            var serial = new ModbusHoldingRegistryCommunication("Serial number", 1, 0x100, 2, 11,
                new UnsignedModbusConverter(4), true, isLittlEndianWords: false);
            await serial.WriteData(master, Slave, 0x12345678UL);
            Show(serial, 0x12345678UL, await serial.ReadData(master, Slave, 0UL));

            var relay = new ModbusCoilsCommunication("Relay", 2, 0x20, 1, 12, new UnsignedModbusConverter(1), false);
            await relay.WriteData(master, Slave, 1UL);
            Show(relay, 1UL, await relay.ReadData(master, Slave, 0UL));

            var label = new ModbusAttributeHoldingRegisterCommunication("Label", 3, 0x200, 4, new StringConverter(8), true);
            await label.WriteData(master, Slave, "Pump 1");
            Show(label, "Pump 1", await label.ReadData(master, Slave, string.Empty));

            // Input registers and discrete inputs have no write function, so their device value is
            // put directly into the master's table before reading.
            master.InputRegisters[0x30] = 215;
            var temperature = new ModbusInputRegistersCommunication("Temperature", 4, 0x30, 1, 13, new SignedModbusConverter(2));
            Show(temperature, null, await temperature.ReadData(master, Slave, 0L));

            master.DiscreteInputs[0x40] = true;
            var door = new ModbusDiscreteInputsCommunication("Door closed", 5, 0x40, 1, 14, new UnsignedModbusConverter(1));
            Show(door, null, await door.ReadData(master, Slave, 0UL));

            // The declared type is the base class, so the derived communication and its converter
            // must be listed as known types, or the serializer throws on them.
            var serializer = new DataContractSerializer(typeof(ModbusParameterCommunication),
                new[] { typeof(ModbusHoldingRegistryCommunication), typeof(UnsignedModbusConverter) });
            var stream = new MemoryStream();
            serializer.WriteObject(stream, serial);
            // Rewind after writing, otherwise ReadObject starts at the end of the stream.
            stream.Position = 0;
            var loaded = (ModbusParameterCommunication)serializer.ReadObject(stream);
            // The loaded copy reads the same master, so it prints 12345678 in hex only if its
            // address and converter survived loading.
            Console.WriteLine("Saved {0} bytes, loaded {1}: {2}, reads {3:X}", stream.Length, loaded, loaded.DataType,
                await loaded.ReadData(master, Slave, 0UL));
        }

        /// <summary>
        /// dynamic lets one method print every communication class, binding DataType and both
        /// function names at run time.
        /// </summary>
        private static void Show(dynamic communication, object written, object read)
        {
            Console.WriteLine("{0} ({1}; {2} / {3}): wrote {4}, read {5}", communication, communication.DataType,
                communication.ReadFunctionName, communication.WriteFunctionName, written ?? "nothing", read);
        }
    }
}
