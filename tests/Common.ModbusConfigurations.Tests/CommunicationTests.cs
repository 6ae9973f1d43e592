/*
 * Checks the communication classes against the in-memory master. The tests cover write-and-read
 * round trips for each Modbus table, rejected writes to read-only tables, and ToString, equality
 * and function names. They also cover the identity hash, DataContract save and load, and the cases
 * where a missing address or value must leave the device untouched. Every test but the theory uses
 * the _master field, and xUnit builds a new class instance per test, so each test starts with
 * zeroed tables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Configurer.CommonObjects.ValueTypes;
using Jalmenex.Common.ModbusConfigurations.Communications;
using Jalmenex.Common.ModbusConfigurations.Converters;
using Modbus.Device;
using Xunit;
using Enum = Configurer.CommonObjects.ValueTypes.Enum;

namespace Jalmenex.Common.ModbusConfigurations.Tests
{
    public class CommunicationTests
    {
        private const byte Slave = 1;

        /// <summary>
        /// This is new for each test because xUnit creates a fresh instance per test, so values set
        /// by one test never leak into another.
        /// </summary>
        private readonly ModbusMaster _master = new ModbusMaster(Slave);

        /// <summary>
        /// UnsignedModbusConverter(4) turns 0x12345678 into bytes 78 56 34 12. With isLittleEndian
        /// false and isLittleEndianWords true, these land as 0x5678, 0x1234. Setting
        /// isLittleEndianWords false reverses the register order, giving 0x1234, 0x5678. Setting
        /// isLittleEndian true exchanges the two bytes inside each register, giving 0x7856, 0x3412.
        /// </summary>
        [Theory]
        [InlineData(false, true, new ushort[] { 0x5678, 0x1234 })]
        [InlineData(false, false, new ushort[] { 0x1234, 0x5678 })]
        [InlineData(true, true, new ushort[] { 0x7856, 0x3412 })]
        public async Task HoldingRegisterParameterIsWrittenInTheDeviceOrderAndReadBack(bool isLittleEndian, bool isLittleEndianWords, ushort[] registers)
        {
            // Both the single-write and multiple-write variants must leave the same registers.
            // Each gets its own master, so the second cannot pass on the first one's data.
            foreach (var canWriteMultiple in new[] { false, true })
            {
                var master = new ModbusMaster(Slave);
                var parameter = new ModbusHoldingRegistryCommunication("Speed", 1, 0x10, 2, 7,
                    new UnsignedModbusConverter(4), canWriteMultiple, isLittleEndian, isLittleEndianWords);

                await parameter.WriteData(master, Slave, 0x12345678UL);

                // The range 0x10..0x12 takes exactly the two registers at the start address and
                // excludes its end.
                Assert.Equal(registers, master.HoldingRegisters[0x10..0x12]);
                Assert.Equal(0x12345678UL, await parameter.ReadData(master, Slave, 0UL));
            }
        }

        [Fact]
        public async Task InputRegisterParameterReadsWhatTheDeviceHolds()
        {
            // The lower address holds the low word. With the endianness left at its defaults, this
            // reads back as 0x12345678.
            _master.InputRegisters[0x30] = 0x5678;
            _master.InputRegisters[0x31] = 0x1234;
            var parameter = new ModbusInputRegistersCommunication("Counter", 2, 0x30, 2, 7, new UnsignedModbusConverter(4));

            Assert.Equal(0x12345678UL, await parameter.ReadData(_master, Slave, 0UL));
        }

        [Fact]
        public async Task CoilParameterIsWrittenAndReadBack()
        {
            // A one-byte converter over a single coil, so the value 1 must switch the coil on.
            var parameter = new ModbusCoilsCommunication("Relay", 3, 0x20, 1, 7, new UnsignedModbusConverter(1), true);

            await parameter.WriteData(_master, Slave, 1UL);

            Assert.True(_master.Coils[0x20]);
            Assert.Equal(1UL, await parameter.ReadData(_master, Slave, 0UL));
        }

        [Fact]
        public async Task DiscreteInputParameterReadsWhatTheDeviceHoldsAndCannotBeWritten()
        {
            _master.DiscreteInputs[0x40] = true;
            var parameter = new ModbusDiscreteInputsCommunication("Door", 4, 0x40, 1, 7, new UnsignedModbusConverter(1));
            var inputRegister = new ModbusInputRegistersCommunication("Counter", 2, 0x30, 2, 7, new UnsignedModbusConverter(4));

            Assert.Equal(1UL, await parameter.ReadData(_master, Slave, 0UL));
            // Discrete inputs and input registers are read-only, so a write throws
            // NotSupportedException rather than being ignored; their WriteFunctionName is "None".
            await Assert.ThrowsAsync<NotSupportedException>(() => parameter.WriteData(_master, Slave, 1UL));
            await Assert.ThrowsAsync<NotSupportedException>(() => inputRegister.WriteData(_master, Slave, 1UL));
        }

        [Fact]
        public async Task AttributeInHoldingRegistersIsWrittenAndReadBack()
        {
            // Four registers hold the converter's eight bytes. "Pump" is padded with zero bytes on
            // writing, and reading must return it without the padding.
            var attribute = new ModbusAttributeHoldingRegisterCommunication("Label", 5, 0x200, 4, new StringConverter(8), false);

            await attribute.WriteData(_master, Slave, "Pump");

            Assert.Equal("Pump", await attribute.ReadData(_master, Slave, string.Empty));
        }

        /// <summary>
        /// ToString gives the name plus the hex address, or the name alone when the address is
        /// null. Holding-register equality ignores the write-multiple flag but not the second
        /// argument or a missing address. Attribute equality holds across different names and flags
        /// but not across addresses.
        /// </summary>
        [Fact]
        public void CommunicationDescribesItself()
        {
            var converter = new UnsignedModbusConverter(2);
            var single = new ModbusHoldingRegistryCommunication("Speed", 1, 0x1A, 1, 7, converter, false);
            var multiple = new ModbusHoldingRegistryCommunication("Speed", 1, 0x1A, 1, 7, converter, true);
            var noAddress = new ModbusHoldingRegistryCommunication("Speed", 1, null, 1, 7, converter, true);
            var attribute = new ModbusAttributeHoldingRegisterCommunication("Label", 5, 0x2B, 4, converter, true);

            Assert.Equal("Speed, registry:1A", single.ToString());
            Assert.Equal("Speed", noAddress.ToString());
            Assert.Equal("Label, registry:2B", attribute.ToString());
            Assert.Equal("Unsigned 16", single.DataType);
            Assert.Equal("Unsigned 16", attribute.DataType);
            Assert.Equal(single, multiple);
            Assert.NotEqual(single, new ModbusHoldingRegistryCommunication("Speed", 2, 0x1A, 1, 7, converter, false));
            Assert.NotEqual(single, noAddress);
            Assert.Equal(attribute, new ModbusAttributeHoldingRegisterCommunication("Other", 5, 0x2B, 4, converter, false));
            Assert.NotEqual(attribute, new ModbusAttributeHoldingRegisterCommunication("Label", 5, 0x2C, 4, converter, true));

            // The flag chooses between the single and multiple write function for holding
            // registers, attributes and coils. The two read-only kinds report "None" for writing.
            var functionNames = new List<string>
            {
                single.ReadFunctionName, single.WriteFunctionName, multiple.WriteFunctionName,
                new ModbusAttributeHoldingRegisterCommunication("Label", 5, 0x2B, 4, converter, false).WriteFunctionName,
                attribute.ReadFunctionName, attribute.WriteFunctionName,
                new ModbusCoilsCommunication("Relay", 3, 0x20, 1, 7, converter, false).ReadFunctionName,
                new ModbusCoilsCommunication("Relay", 3, 0x20, 1, 7, converter, false).WriteFunctionName,
                new ModbusCoilsCommunication("Relay", 3, 0x20, 1, 7, converter, true).WriteFunctionName,
                new ModbusDiscreteInputsCommunication("Door", 4, 0x40, 1, 7, converter).ReadFunctionName,
                new ModbusDiscreteInputsCommunication("Door", 4, 0x40, 1, 7, converter).WriteFunctionName,
                new ModbusInputRegistersCommunication("Counter", 2, 0x30, 1, 7, converter).ReadFunctionName,
                new ModbusInputRegistersCommunication("Counter", 2, 0x30, 1, 7, converter).WriteFunctionName,
            };
            Assert.Equal(new List<string>
            {
                "Read Holding Registers", "Write Single Register", "Write Multiple Registers",
                "Write Single Register", "Read Holding Registers", "Write Multiple Registers",
                "Read Coils", "Write Single Coil", "Write Multiple Coils",
                "Read Discrete Inputs", "None", "Read Input Registers", "None",
            }, functionNames);
        }

        /// <summary>
        /// Changing only the fifth constructor argument, 7 to 8, must change the hash, and so must
        /// a different value. FixPoint(1234, 2) prints as 12.34 and FixPoint(1234, 1) as 123.4, so
        /// the hash must tell apart values whose Value is equal.
        /// </summary>
        [Fact]
        public void IdentityHashFollowsIdentityAndValue()
        {
            var converter = new UnsignedModbusConverter(2);
            var parameter = new ModbusHoldingRegistryCommunication("Speed", 1, 0x10, 1, 7, converter, true);
            var otherIdentity = new ModbusHoldingRegistryCommunication("Speed", 1, 0x10, 1, 8, converter, true);
            var elements = new List<Enum> { new Enum("Off", 0), new Enum("On", 1) };

            Assert.Equal(parameter.GetIdentityHashCodeMd5(5UL), parameter.GetIdentityHashCodeMd5(5UL));
            Assert.NotEqual(parameter.GetIdentityHashCodeMd5(5UL), otherIdentity.GetIdentityHashCodeMd5(5UL));
            Assert.NotEqual(parameter.GetIdentityHashCodeMd5(5UL), parameter.GetIdentityHashCodeMd5(6UL));
            Assert.NotEqual(parameter.GetIdentityHashCodeMd5(new EnumValue(elements, elements[0])),
                parameter.GetIdentityHashCodeMd5(new EnumValue(elements, elements[1])));
            Assert.NotEqual(parameter.GetIdentityHashCodeMd5(new FixPoint(1234, 2)),
                parameter.GetIdentityHashCodeMd5(new FixPoint(1234, 1)));
        }

        /// <summary>
        /// The loaded copies write through the shared master and the originals read it back. This
        /// shows that address, length and converter survived serialization, not only the fields
        /// compared by Equals.
        /// </summary>
        [Fact]
        public async Task CommunicationsAreSavedAndLoadedWithTheirConverter()
        {
            var parameter = new ModbusHoldingRegistryCommunication("Speed", 1, 0x10, 2, 7, new UnsignedModbusConverter(4), true);
            var attribute = new ModbusAttributeHoldingRegisterCommunication("Label", 5, 0x200, 4, new StringConverter(8), true);

            var loadedParameter = SaveAndLoad(parameter, typeof(ModbusHoldingRegistryCommunication), typeof(UnsignedModbusConverter));
            var loadedAttribute = SaveAndLoad(attribute, typeof(ModbusAttributeHoldingRegisterCommunication), typeof(StringConverter));

            Assert.Equal(parameter, loadedParameter);
            Assert.Equal(parameter.DataType, loadedParameter.DataType);
            Assert.Equal(attribute, loadedAttribute);
            Assert.Equal(attribute.DataType, loadedAttribute.DataType);
            await loadedParameter.WriteData(_master, Slave, 0x12345678UL);
            Assert.Equal(0x12345678UL, await parameter.ReadData(_master, Slave, 0UL));
            await loadedAttribute.WriteData(_master, Slave, "Pump");
            Assert.Equal("Pump", await attribute.ReadData(_master, Slave, string.Empty));
        }

        /// <summary>
        /// The holding register and coil at address 0 are preset to 3 and true, so any stray write
        /// would show. Reads with a null address must return the passed-in value 9 untouched.
        /// </summary>
        [Fact]
        public async Task NoAddressOrNoValueLeavesTheDeviceAlone()
        {
            var converter = new UnsignedModbusConverter(2);
            var holding = new ModbusHoldingRegistryCommunication("Speed", 1, null, 1, 7, converter, true);
            var coils = new ModbusCoilsCommunication("Relay", 3, null, 1, 7, converter, true);
            var attribute = new ModbusAttributeHoldingRegisterCommunication("Label", 5, null, 1, converter, true);
            _master.HoldingRegisters[0] = 3;
            _master.Coils[0] = true;

            await holding.WriteData(_master, Slave, 5UL);
            await coils.WriteData(_master, Slave, 0UL);
            await attribute.WriteData(_master, Slave, 5UL);
            // Here the address is set but the value is null, so the write must again be skipped.
            await new ModbusHoldingRegistryCommunication("Speed", 1, 0, 1, 7, converter, true).WriteData(_master, Slave, null);
            await new ModbusCoilsCommunication("Relay", 3, 0, 1, 7, converter, true).WriteData(_master, Slave, null);
            await new ModbusAttributeHoldingRegisterCommunication("Label", 5, 0, 1, converter, true).WriteData(_master, Slave, null);

            Assert.Equal(3, _master.HoldingRegisters[0]);
            Assert.True(_master.Coils[0]);
            Assert.Equal(9UL, await holding.ReadData(_master, Slave, 9UL));
            Assert.Equal(9UL, await coils.ReadData(_master, Slave, 9UL));
            Assert.Equal(9UL, await attribute.ReadData(_master, Slave, 9UL));
            Assert.Equal(9UL, await new ModbusInputRegistersCommunication("Counter", 2, null, 1, 7, converter).ReadData(_master, Slave, 9UL));
            Assert.Equal(9UL, await new ModbusDiscreteInputsCommunication("Door", 4, null, 1, 7, converter).ReadData(_master, Slave, 9UL));
        }

        [Fact]
        public async Task OddLengthValueSurvivesSwappedBytes()
        {
            // Three float bytes fill one and a half of the two registers. With isLittleEndian set,
            // the bytes are exchanged inside each register, and the value must still come back
            // intact.
            var parameter = new ModbusHoldingRegistryCommunication("Level", 1, 0x10, 2, 7, new FloatModbusConveter(3), true, true);

            await parameter.WriteData(_master, Slave, 1.5f);

            Assert.Equal(1.5f, await parameter.ReadData(_master, Slave, 0f));
        }

        /// <summary>
        /// This is a DataContractSerializer round trip through memory. The known types supply the
        /// converter class stored inside the communication.
        /// </summary>
        private static T SaveAndLoad<T>(T communication, params Type[] knownTypes)
        {
            var serializer = new DataContractSerializer(typeof(T), knownTypes);
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, communication);
                // Rewind the stream before reading, otherwise ReadObject starts at the end of what
                // was just written.
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }
    }
}
