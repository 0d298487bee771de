/*
 * Empty marker command; ExecCommand recognizes it by type and disconnects.
 */
namespace CommunicationsWM
{
    public class CommandForServer_Disconnect : CommandForServer
    {
    }
}
