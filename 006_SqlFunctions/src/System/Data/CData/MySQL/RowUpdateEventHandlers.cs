namespace System.Data.CData.MySQL {
    /// <summary>The data adapter's RowUpdating event: raised before a row's command runs.</summary>
    public delegate void RowUpdatingEventHandler(object sender, System.Data.Common.RowUpdatingEventArgs e);

    /// <summary>The data adapter's RowUpdated event: raised after a row's command ran.</summary>
    public delegate void RowUpdatedEventHandler(object sender, System.Data.Common.RowUpdatedEventArgs e);
}
