using System;

namespace Jalmenex.Common.ModbusConfigurations.Extensions
{
    /// <summary>
    ///     Turns the converters' little-endian bytes into Modbus registers and back.
    /// </summary>
    public static class ModbusExtensions
    {
        /// <summary>
        ///     Exchanges the two bytes of each register; an odd length gets a 0 byte appended first
        /// </summary>
        public static byte[] ModbusByteSwapping(this byte[] bytes)
        {
            // An odd length gains a trailing 0 so every register has two bytes: { a, b, c }
            // becomes { b, a, 0, c }.
            var swapped = new byte[bytes.Length + bytes.Length % 2];
            Array.Copy(bytes, swapped, bytes.Length);
            for (int i = 0; i < swapped.Length; i += 2)
            {
                (swapped[i], swapped[i + 1]) = (swapped[i + 1], swapped[i]);
            }
            return swapped;
        }

        /// <summary>
        ///     Packs the bytes two to a register, the first byte the low one
        /// </summary>
        public static ushort[] ToModbusUshorts(this byte[] bytes)
        {
            // An odd last byte fills only the low half: { 0x78, 0x56, 0x34 } gives { 0x5678,
            // 0x0034 }.
            var registers = new ushort[(bytes.Length + 1) / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                registers[i / 2] |= (ushort)(bytes[i] << (i % 2 * 8));
            }
            return registers;
        }

        /// <summary>
        ///     Unpacks the registers into bytes, the low byte of each first
        /// </summary>
        public static byte[] FromModbusUshorts(this ushort[] registers)
        {
            // The result always has an even length, so a value of odd length comes back with a
            // trailing 0 byte.
            var bytes = new byte[registers.Length * 2];
            for (int i = 0; i < registers.Length; i++)
            {
                bytes[2 * i] = (byte)registers[i];
                bytes[2 * i + 1] = (byte)(registers[i] >> 8);
            }
            return bytes;
        }

        /// <summary>
        ///     Reverses the order of the registers in place
        /// </summary>
        public static void WordSwap(this ushort[] registers)
        {
            // Changes the caller's array and returns nothing.
            Array.Reverse(registers);
        }
    }
}
