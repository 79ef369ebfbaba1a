/*
 * A PacketHeader subtype that adds no fields and whose constructor does nothing.
 */
namespace SqlFunctions
{
    internal class EmptyPacket : PacketHeader
    {
        public EmptyPacket()
        {
        }
    }
}
