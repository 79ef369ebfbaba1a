namespace SqlFunctions
{
    /// <summary>
    /// The host's file access, got as the "file.service" service; the MelmeTro file service role.
    /// </summary>
    internal interface FileService : MelmeTro.MIRORELFileService
    {
    }
}
