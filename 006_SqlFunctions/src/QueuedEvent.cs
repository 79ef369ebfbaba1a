/*
 * Carries one event's name, sender and three attribute sets from EventQueue to EventDispatcher.
 * Any of the sets may be null; the dispatcher wraps only those that are non-null.
 */
using System;

namespace SqlFunctions
{
	/// <summary> Script jobs </summary>
    internal sealed class QueuedEvent
	{
		public AttributeItem Payload;
		public AttributeItem Details;
		public AttributeItem Options;
		public EventSender Sender;
		public String EventName = "";

		public QueuedEvent(String eventName, AttributeItem payload, EventSender sender, AttributeItem details, AttributeItem options)
		{
			this.Payload = payload;
			this.EventName = eventName;
			this.Sender = sender;
			this.Details = details;
			this.Options = options;
		}
	}
}
