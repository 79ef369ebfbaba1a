/*
 * Turns a comma-separated list of paths into HTML tags for one resource type. It writes script
 * tags for "javascript", stylesheet links for "css", and fixed snippets for "clearbody" and
 * "jquery". For javascript and css, each path is appended to a base address that includes a
 * version.
 */
namespace SqlFunctions {
using System;
using System.Data.CData.MySQL;
    using System.Transactions;

    internal class YuiResources {
        public static string BuildResourceTags(string resources, string resourceType) {
            string[] paths = StringUtil.Split(resources, ",");
            string tags = "";
            string version = "2.8.0r4";
            int index;
            for (index = 0; index < paths.Length; index++) {
                string path = paths[index];
                // The type is lowercased, so "clearBody" matches "clearbody". An unknown type adds
                // nothing, and the method returns "".
                resourceType = resourceType.ToLower();
                if (resourceType.Equals("javascript")) {
                    tags = tags + "<script type='text/javascript' src='http://yui.yahooapis.com/" + version + path + "'></script>\r\n";
                } else {
                    if (resourceType.Equals("css")) {
                        tags = tags + "<link rel='stylesheet' type='text/css' href='http://yui.yahooapis.com/" + version + path + "'/>\r\n";
                    } else {
                        if (resourceType.Equals("clearbody")) {
                            // The clearbody and jquery snippets ignore the path, and one copy is
                            // added for each path in the list.
                            tags = tags + "<script>YAHOO.util.Event.onDOMReady(function(){  document.body.className = 'yui-skin-sam';});</script><style type='text/css'>   body {    margin:0;    padding:0;  }  .yui-dt table { width:100%;}</style>";
                        } else {
                            if (resourceType.Equals("jquery")) {
                                tags = tags + "<script type='text/javascript' src='http://ajax.googleapis.com/ajax/libs/jquery/1.4/jquery.min.js'></script>";
                            }
                        }
                    }
                }
            }
            return tags;
        }

    }
}
