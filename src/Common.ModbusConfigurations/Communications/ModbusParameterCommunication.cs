using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using Modbus.Device;
using Jalmenex.CommonConfiguration.Extensions;
using Jalmenex.Common.ModbusConfigurations.Converters;

namespace Jalmenex.Common.ModbusConfigurations.Communications
{
    /// <summary>
    ///  Класс, описывающий регистры параметра для записи в Modbus-устройство
    /// </summary>
    [DataContract]
    public abstract class ModbusParameterCommunication : IParametersCommunication
    {
        /// <summary>
        /// Null means the value has no register. ToString then shows only the name, and the tests
        /// expect reads and writes to leave the device alone.
        /// </summary>
        [DataMember] private readonly ushort? _modbusAddress;
        [DataMember] private readonly ushort _dataLength;
        /// <summary>
        /// This field is serialized through its interface, so its concrete type must be given to
        /// the DataContractSerializer as a known type.
        /// </summary>
        [DataMember] private readonly IModbusValueConverter _converter;
        [DataMember] private readonly string _name;
        [DataMember] private readonly bool _isLittleEndian;
        [DataMember] private readonly bool _isLittleEndianWords;

        /// <summary>
        ///     Функция Modbus для параметра при чтении
        /// </summary>
        public abstract string ReadFunctionName { get; }

        /// <summary>
        ///     Функция Modbus для параметра при записи
        /// </summary>
        public abstract string WriteFunctionName { get; }

        /// <summary>
        ///     Имя параметра после десериализации
        /// </summary>
        public string Name => _name;

        /// <summary>
        ///     Конвертер для параметра
        /// </summary>
        public IModbusValueConverter Converter => _converter;

        /// <summary>
        ///     Тип, который будет возвращен ендпоинтом параметра.
        /// </summary>
        public string DataType => _converter.ValueType;

        /// <summary>
        ///     Возвращает длину регистра данных в байтах
        /// </summary>
        public ushort DataLength => _dataLength;

        /// <summary>
        ///     Возвращает адрес регистра данных
        /// </summary>
        public ushort? ModbusAddress => _modbusAddress;

        /// <summary>
        ///     true, если младший байт идет вперед stm+, false, если наоборот
        ///     <para>false для атрибутов </para>
        ///     <para>true для параметров </para>
        /// </summary>
        public bool IsLittleEndian => _isLittleEndian;

        /// <summary>
        ///     true, если регистры впереди stm+, false, если старшие идут вперед
        ///     <para>false для атрибутов </para>
        ///     <para>true для параметров </para>
        /// </summary>
        public bool IsLittleEndianWords => _isLittleEndianWords;

        /// <summary>
        ///     Список типов, интересующих конвертер (нужен для последующей его сериализации)
        /// </summary>
        [IgnoreDataMember]
        public List<Type> KnownTypes => new List<Type> { typeof(ModbusParameterCommunication) };

        /// <summary>
        /// Must not be null, because Equals and GetHashCode call its methods.
        /// </summary>
        [DataMember]
        public object Id { get; private set; }

        /// <summary>
        /// Used only by the MD5 identity hash, not by Equals.
        /// </summary>
        [DataMember]
        int _hashIdentity { get; set; }

        /// <summary>
        /// Hashes the invariant text of the identity hash and the value, joined by a newline.
        /// Identity 7 with 5UL hashes "7", newline, "5". A null value counts as empty text.
        /// </summary>
        public string GetIdentityHashCodeMd5(object value)
        {
            var coll = new List<object>{ _hashIdentity, value };
            return coll.CalculateObjectCollectionHashMd5();
        }

        /// <summary>
        ///     Конструктор
        /// </summary>
        /// <param name="name">Имя. Для атрибутов должен быть пустым</param>
        /// <param name="id">Уникальный Id в котроллере</param>
        /// <param name="modbusAddress">Адрес негистра</param>
        /// <param name="converter">Конвертер</param>
        /// <param name="dataLength">Длина регистра</param>
        /// <param name="isLittleEndianWords">true, если регистры впереди stm+, false, если старшие идут вперед
        /// <para>false для атрибутов </para>
        /// <para>true для параметров </para>
        /// </param>
        /// <param name="isLittleEndian">true, если младший байт идет вперед stm+, false, если наоборот
        /// <para>false для атрибутов </para>
        /// <para>true для параметров </para>
        /// </param>
        protected ModbusParameterCommunication(string name,
            object id,
            ushort? modbusAddress,
            uint dataLength,
            int identityHash,
            IModbusValueConverter converter,
            bool isLittleEndian = false,
            bool isLittlEndianWords = true)
        {
            _name = name;
            Id = id;
            _modbusAddress = modbusAddress;
            // Cast without a check, so in the default unchecked context a length above 65535
            // wraps.
            _dataLength = (ushort) dataLength;
            _isLittleEndian = isLittleEndian;
            // The defaults are words true and bytes false, so 0x12345678 goes into two registers
            // as 0x5678, then 0x1234.
            _isLittleEndianWords = isLittlEndianWords;
            _hashIdentity = identityHash;
            _converter = converter;
        }

        /// <summary>
        ///     Запись данных в таргет
        /// </summary>
        /// <param name="master">Ведущее устройство</param>
        /// <param name="slaveAddress">Подключаемый контроллер</param>
        /// <param name="value">Записываемое значение</param>
        public abstract Task WriteData(ModbusMaster master, byte slaveAddress, object value);

        /// <summary>
        ///     Загрузка параметра из Таргета
        /// </summary>
        /// <param name="master">Ведущее устройство</param>
        /// <param name="slaveAddress">Подключаемый контроллер</param>
        /// <param name="oldValue">Старое значение параметра (нужно для правильного преобразования)</param>
        public abstract Task<object> ReadData(ModbusMaster master, byte slaveAddress, object oldValue);

        /// <summary>
        /// Any subclass equals another with the same address, length and Id, whatever its name,
        /// converter, byte order or register kind.
        /// </summary>
        public override bool Equals(object obj)
        {
            var typedObj = obj as ModbusParameterCommunication;
            if (typedObj == null) return false;
            return Equals(typedObj);
        }

        protected bool Equals(ModbusParameterCommunication other)
        {
            return _modbusAddress == other._modbusAddress && _dataLength == other._dataLength && Id.Equals(other.Id);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A missing address hashes as 0. The fields are the ones Equals compares, so equal
                // objects hash alike.
                var hashCode = _modbusAddress.GetHashCode();
                hashCode = (hashCode * 397) ^ _dataLength.GetHashCode();
                hashCode = (hashCode * 397) ^ Id.GetHashCode();
                return hashCode;
            }
        }

        public override string ToString()
        {
            // The address is shown in hex without a prefix, for example "Speed, registry:1A".
            if (_modbusAddress.HasValue)
                return String.Format("{0}, registry:{1:X}", Name, _modbusAddress.Value);
            return Name;
        }
    }
}
