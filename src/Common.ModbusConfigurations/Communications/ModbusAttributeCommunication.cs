/*
 * Abstract base for one Modbus data point: it holds the point's name, Id, optional start address,
 * length, value converter and two byte-order flags. It leaves the Modbus function names and the
 * ReadData/WriteData exchange with the device to subclasses. The private readonly fields are
 * data-contract members, so the point is serialized by its fields and rebuilt without its
 * constructor running. Subclasses read the flags and Converter through the public getters when
 * they move bytes to and from the device. Two points compare equal on address, length and Id
 * alone.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using Modbus.Device;
using Jalmenex.Common.ModbusConfigurations.Extensions;
using Jalmenex.Common.ModbusConfigurations.Converters;
using Jalmenex.Common.ModbusConfigurations.Properties;

namespace Jalmenex.Common.ModbusConfigurations.Communications
{
    [DataContract]
    public abstract class ModbusAttributeCommunication: IAttributesCommunication
    {
        /// <summary>
        /// Null means the point has no device address; the subclasses' ReadData then returns the
        /// old value unchanged and WriteData sends nothing.
        /// </summary>
        [DataMember] private readonly ushort? _modbusAddress;
        /// <summary>
        /// Passed by the subclasses as the number of registers, coils or inputs to request, not as
        /// a byte count.
        /// </summary>
        [DataMember] private readonly ushort _dataLength;
        [DataMember] private readonly IModbusValueConverter _converter;
        [DataMember] private readonly string _name;
        [DataMember] private readonly bool _isLittleEndian;
        [DataMember] private readonly bool _isLittleEndianWords;
        
        public string Name
        {
            get { return _name; }
        }

        public  IModbusValueConverter Converter { get { return _converter; } }

        public string DataType
        {
            get { return _converter.ValueType; }
        }

        public ushort DataLength
        {
            get { return _dataLength; }
        }


        public ushort? ModbusAddress
        {
            get { return _modbusAddress; }
        }

        public bool IsLittleEndian
        {
            get { return _isLittleEndian; }
        }

        public bool IsLittleEndianWords
        {
            get { return _isLittleEndianWords; }
        }

        /// <summary>
        /// Kept out of serialization; each call builds a new list whose only entry is this base
        /// type.
        /// </summary>
        [IgnoreDataMember]
        public List<System.Type> KnownTypes {
            get
            {
                return new List<System.Type>
                {
                    typeof(ModbusAttributeCommunication), 
                };
            }
        }

        /// <summary>
        /// Serialized through its private setter. Equals calls Id.Equals, so Id must not be null
        /// when two points are compared.
        /// </summary>
        [DataMember]
        public object Id { get; private set; }

        protected ModbusAttributeCommunication(string name, object id, ushort? modbusAddress,
                                             uint dataLength, IModbusValueConverter converter, bool isLittleEndian = false, bool isLittlEndianWords = true)
        {
            _name = name;
            Id = id;
            _modbusAddress = modbusAddress;
            // The uint is narrowed in the default unchecked context, keeping only its low 16 bits,
            // e.g. 65537 becomes 1.
            _dataLength = (ushort) dataLength;
            _isLittleEndian = isLittleEndian;
            _isLittleEndianWords = isLittlEndianWords;
            _converter = converter;
        }

        public override bool Equals(object obj)
        {
            var other = obj as ModbusAttributeCommunication;
            if (other == null)
            {
                return false;
            }
            return Equals(other);
        }

        protected bool Equals(ModbusAttributeCommunication other)
        {
            // Name, converter and the byte-order flags take no part here, so points that differ
            // only in those compare equal; two null addresses count as equal.
            return _modbusAddress == other._modbusAddress && _dataLength == other._dataLength && Id.Equals(other.Id);
        }

        public override string ToString()
        {
            if (_modbusAddress != null)
            {
                // The address is printed in hex, e.g. name "Speed" with address 16 gives "Speed,
                // registry:10".
                return string.Format("{0}, registry:{1:X}", Name, _modbusAddress.Value);
            }
            return Name;

        }

        public abstract string ReadFunctionName { get; }
        public abstract string WriteFunctionName { get; }

        public abstract Task WriteData(ModbusMaster master, byte slaveAddress, object value);

        public abstract Task<object> ReadData(ModbusMaster master, byte slaveAddress, object oldValue);
    }
}
