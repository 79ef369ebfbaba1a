/*
 * Supplies empty virtual message and packet handlers, so a subclass overrides only the callbacks
 * it needs.
 */
namespace Asn1Codec{
public abstract class MessageListenerBase2:EventSinkBase2 {

  
    public virtual void OnMessage(int messageType, string message){ }


    public virtual void OnPacket(int messageType, string messageId, int ttl, string value, string source, string address, string port, bool resolved, byte[] data, string status, int reserved){ }
  
	}

}
