/*
 * An empty marker interface: it declares no members to implement.
 */
namespace Configurer.CommonObjects.CommunicationClasses
{
    public interface IParametersCommunication
    {
    }
}
