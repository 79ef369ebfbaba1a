namespace Asn1Codec {
    using System;

    /// <summary>
    /// The connection's properties by name.
    /// </summary>
    public abstract partial class ApiServerConnectionBase {

        private TypedHashtable<string, object> properties;
        private string connectionId;

        public TypedList<string> ListConnectionPropertyNames() {
            TypedList<string> names = new TypedList<string>();
            ArrayListEnumerator keys = properties.GetKeyList();
            while (keys.HasNext()) {
                string name = (string)keys.Next();
                names.Add(name);
            }
            return names;
        }

        public string GetConnectionProperty(string name) {
            object value = GetRawConnectionProperty(name);
            string text;
            if (value is string) {
                text = (string)value;
            }
            else {
                text = null;
            }
            return text;
        }

        public object GetRawConnectionProperty(string name) {
            // A stored property always wins. "_userconnection" and "_defaultlocation" are computed
            // only when no property of that name exists.
            string key = StringUtil.RD(name);
            if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(properties, key, 683, 660)) {
                return properties.Get2(key);
            }
            if (StringUtil.rP("_userconnection", name)) {
                return connectionId;
            }
            if (StringUtil.rP("_defaultlocation", name)) {
                // "_defaultlocation" falls back to a path built from the connection id when
                // Location is empty. If building it fails, the empty or null Location is returned.
                string location = GetConnectionProperty("Location");
                if (!(location != null && location.Length > 0)) {
                    try {
                        location = new FileItem(GetConnectionId()).GetFullName();
                    }
                    catch (Exception) {
                    }
                }
                return location;
            }
            return null;
        }

        public string GetConnectionId() {
            return connectionId;
        }
    }
}
