/*
 * Enums for a frame's conversion type and whether a message is a request or a response.
 */
namespace Jalmenex.Common.ModbusConfigurations.Frames
{
    public enum ModbusFrameConversionType
    {
        N,
        A,
        R,
        P
    }

    public enum MessageType {

        Request,
        Response
    }
}
