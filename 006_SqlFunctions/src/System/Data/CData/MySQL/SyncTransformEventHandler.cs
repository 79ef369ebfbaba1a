namespace System.Data.CData.MySQL {
    /// <summary>
    /// Handles the SyncTransformSchema and SyncTransformRow events of a MySQLConnection.
    /// </summary>
    public delegate void SyncTransformEventHandler(object sender, global::EvdeFen.Sql.TransformEventArgs e);
}
