/*
 * Carries nothing beyond the base header under the PLAYERRESPAWN type. It is sent reliably but
 * marked for unreliable forwarding.
 */
using Microsoft.Xna.Framework.Net;

namespace CymeVan
{
    public class MessagePlayerReset : NetMessage
    {
        public MessagePlayerReset()
        {
            type = (byte)MessageType.PLAYERRESPAWN;
            reliable = (byte)MessageReliability.RELIABLE;
            forward = (byte)MessageReliability.UNRELIABLE;
        }
    }
}
