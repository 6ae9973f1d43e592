using System.Threading.Tasks;
using Jalmenex.Common.ModbusConfigurations.Communications;
using Jalmenex.Common.ModbusConfigurations.Converters;
using Modbus.Device;
using Xunit;

namespace Jalmenex.Common.ModbusConfigurations.Tests
{
    public class CommunicationTests
    {
        private const byte Slave = 1;

        private readonly ModbusMaster _master = new ModbusMaster(Slave);

        [Fact]
        public async Task HoldingRegisterParameterIsWrittenAndReadBack()
        {
            var parameter = new ModbusHoldingRegistryCommunication("Speed", 1, 0x10, 2, 7, new UnsignedModbusConverter(4), true);

            await parameter.WriteData(_master, Slave, 0x12345678UL);

            Assert.Equal(new ushort[] { 0x5678, 0x1234 }, _master.HoldingRegisters[0x10..0x12]);
            Assert.Equal(0x12345678UL, await parameter.ReadData(_master, Slave, 0UL));
        }
    }
}
