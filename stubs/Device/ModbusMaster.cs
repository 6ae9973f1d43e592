// Stand-in for NModbus4's ModbusMaster and the device behind it (NModbus4 is not served here).
// In place of a line it serves one simulated slave held in memory; a call for another slave
// address fails as a silent device does.
using System;
using System.Threading.Tasks;

namespace Modbus.Device
{
    public class ModbusMaster
    {
        private const int TableSize = 65536;

        private readonly byte _slaveAddress;

        public ModbusMaster(byte slaveAddress)
        {
            _slaveAddress = slaveAddress;
        }

        /// <summary>
        /// These tables stand for the slave's memory, which the real master does not expose. Tests
        /// and the example set and inspect them directly.
        /// </summary>
        public bool[] Coils { get; } = new bool[TableSize];

        public bool[] DiscreteInputs { get; } = new bool[TableSize];

        public ushort[] HoldingRegisters { get; } = new ushort[TableSize];

        public ushort[] InputRegisters { get; } = new ushort[TableSize];

        public Task<bool[]> ReadCoilsAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return Task.FromResult(Read(Coils, slaveAddress, startAddress, numberOfPoints));
        }

        public Task<bool[]> ReadInputsAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return Task.FromResult(Read(DiscreteInputs, slaveAddress, startAddress, numberOfPoints));
        }

        public Task<ushort[]> ReadHoldingRegistersAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return Task.FromResult(Read(HoldingRegisters, slaveAddress, startAddress, numberOfPoints));
        }

        public Task<ushort[]> ReadInputRegistersAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return Task.FromResult(Read(InputRegisters, slaveAddress, startAddress, numberOfPoints));
        }

        /// <summary>
        /// The real master sends a separate single-write request, but this only forwards to the
        /// multiple write, so both leave identical table state.
        /// </summary>
        public Task WriteSingleCoilAsync(byte slaveAddress, ushort coilAddress, bool value)
        {
            return WriteMultipleCoilsAsync(slaveAddress, coilAddress, new[] { value });
        }

        public Task WriteMultipleCoilsAsync(byte slaveAddress, ushort startAddress, bool[] data)
        {
            Write(Coils, slaveAddress, startAddress, data);
            return Task.CompletedTask;
        }

        public Task WriteSingleRegisterAsync(byte slaveAddress, ushort registerAddress, ushort value)
        {
            return WriteMultipleRegistersAsync(slaveAddress, registerAddress, new[] { value });
        }

        public Task WriteMultipleRegistersAsync(byte slaveAddress, ushort startAddress, ushort[] data)
        {
            Write(HoldingRegisters, slaveAddress, startAddress, data);
            return Task.CompletedTask;
        }

        private T[] Read<T>(T[] table, byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            CheckSlave(slaveAddress);
            var points = new T[numberOfPoints];
            Array.Copy(table, startAddress, points, 0, numberOfPoints);
            return points;
        }

        private void Write<T>(T[] table, byte slaveAddress, ushort startAddress, T[] data)
        {
            CheckSlave(slaveAddress);
            Array.Copy(data, 0, table, startAddress, data.Length);
        }

        private void CheckSlave(byte slaveAddress)
        {
            if (slaveAddress != _slaveAddress)
            {
                throw new TimeoutException(string.Format("Slave {0} does not answer.", slaveAddress));
            }
        }
    }
}
