using System;

using MelmeTro;

namespace Ciphers {

   internal sealed class TableItemFormatter: MIRORELItemFormatter {
		
     public string FormatItem(MIRORELItem item, string[] parameters) {
       string fhtml = "<table>";
       AnnotationSource fitem = ((ItemAccessor)(item)).GetSource();
       ObjectList fattrs = ((ObjectList)(fitem.ListValues("*", false)));
       string[] fnames = new string[fattrs.GetCount()];
       int i = 0;
       while ((i < fattrs.GetCount())) {
         fnames[i] = ((string)(fattrs.ItemAt(i)));
         i = (i + 1);
       }
       Array.Sort(fnames);
       i = 0;
       while ((i < fnames.Length)) {
         string fivalue = "";
         object fsub = fitem.GetValue(fnames[i], false);
         if (((fsub is ObjectList) 
                   && (((ObjectList)(fsub)).GetCount() > 1))) {
           fivalue = (fivalue + "<table>");
           int j = 0;
           while ((j < ((ObjectList)(fsub)).GetCount())) {
             fivalue = string.Concat(fivalue, "<tr><td>", StringUtil.EscapeXml(((string)(((ObjectList)(fsub)).ItemAt(j)))), "</td></tr>");
             j = (j + 1);
           }
           fivalue = (fivalue + "</table>");
         }
         else {
           fivalue = StringUtil.EscapeXml(item.GetAttr(fnames[i]));
         }
         fhtml = string.Concat(fhtml, "<tr><td>", StringUtil.EscapeXml(fnames[i]), "</td><td>", fivalue, "</td></tr>");
         i = (i + 1);
       }
       fhtml = (fhtml + "</table>");
       return fhtml;
     }

     public string Info() {
       return "<mirorel:info title='[item.*]' descr='Formats the attributes of an item as a HTML table.'/>";
     }
   }
}
