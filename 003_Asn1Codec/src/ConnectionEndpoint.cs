using System;

namespace Asn1Codec
{
    /// <summary>
    /// Attachment entity whose file name follows its name once a target stream is attached. Every
    /// constructor routes to the four-argument one, where empty strings and a null stream mean
    /// "leave unset". A null string argument throws on its Length check. The two-string constructor
    /// takes the name first and the host file second.
    /// </summary>
    internal sealed class ConnectionEndpoint : MimeEntity
    {
        /// <summary>
        /// Constructs a new instance with no content and no target stream.
        /// </summary>
        public ConnectionEndpoint()
          : this(String.Empty, String.Empty, null, String.Empty)
        { }

        /// <summary>
        /// Constructs a new instance loaded from the specified host file.
        /// </summary>
        public ConnectionEndpoint(string I)
          : this(I, String.Empty, null, String.Empty)
        { }

        /// <summary>
        /// Constructs a new instance with the specified name and host file.
        /// </summary>
        public ConnectionEndpoint(string I, string p)
          : this(p, I, null, String.Empty)
        { }

        /// <summary>
        /// Constructs a new instance with the specified name and target stream.
        /// </summary>
        public ConnectionEndpoint(string I, StreamAdapter p)
          : this(String.Empty,  I, p, String.Empty)
        { }

        /// <summary>
        /// Constructs a new instance with the specified name, target stream
        /// and transfer encoding.
        /// </summary>
        public ConnectionEndpoint(string I, StreamAdapter p, string h)
          : this(String.Empty, I, p, h)
        { }

        /// <summary>
        /// Constructs a new instance with the specified host file, name,
        /// target stream and transfer encoding.
        /// </summary>
        public ConnectionEndpoint(string I, string p, StreamAdapter h, string t)
        {
            // Set specified transfer encoding if not empty
            if (t.Length > 0)
                SetTransferEncoding(t);
            // Load specified host file if not empty
            if (I.Length > 0)
                SetHost(I);
            // Set specified name if not empty
            if (p.Length > 0) 
                SetName(p);
            // Set specified target stream if not empty
            if (h != null)
                SetTarget(h);
            
            // Set last and unconditionally, so every instance, including one from the
            // parameterless constructor, is marked as an attachment.
            SetContentDisposition("attachment");
        }

        /// <summary>
        /// Gets the tag of this entity.
        /// </summary>
        public string GetTag()
        { return (string)GetDnTag(); }

        /// <summary>
        /// Gets the target stream if it exists, else returns null.
        /// </summary>
        public StreamAdapter GetTarget()
        { return GetInputStream() as StreamAdapter; }

        /// <summary>
        /// Sets the name of this entity.
        /// </summary>
        public override void SetName(string p)
        {
            // Base name is stored first so the file name copy below matches it.
            base.SetName(p);
            // Keep the file name in step if a target stream exists
            if (GetTarget() != null)
                SetFileName(p);
        }

        /// <summary>
        /// Loads the content of this entity from the specified file.
        /// </summary>
        public void SetHost(string I)
        { LoadFromFile(I); }

        /// <summary>
        /// Sets the target stream of this entity.
        /// </summary>
        public void SetTarget(StreamAdapter h)
        {
            // The file name is copied from the current name before the stream is attached. A null
            // stream clears the target but leaves the file name as it was.
            if (h != null) SetFileName(GetName());
            
            SetInputStream(h);
        }

        public override object Clone()
        {
            // Shallow copy, so the clone shares the same target stream object with this instance.
            object I = MemberwiseClone();

            return I;
        }
    }
}
