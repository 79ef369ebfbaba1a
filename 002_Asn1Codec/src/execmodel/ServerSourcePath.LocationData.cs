namespace execmodel
{
    public partial class ServerSourcePath
    {
        /// <summary>Where a storage location points: path, port, account key, share component and content type.</summary>
        internal sealed class LocationData
        {
            internal string Path;
            internal int Port;
            internal string AccountKey;
            internal string Component;
            internal string ContentType;
        }
    }
}
