/*
 * Implements the mirorel:map step, which copies values read under a source item into numbered
 * entries of a target item. The constructor reads the from, to and map attributes. Execute opens a
 * scope and calls Execute2, which parses the map text into a table of pairs and copies each pair
 * through expandMaps. Prepare emits the same step as VB .NET code.
 */
using System;
using System.Collections;

namespace kwo170n
{
  /// <summary>
  /// Runs a mirorel:map step: copies values found under the "from" item into the "to" item,
  /// following the pairs listed in the "map" text.
  /// </summary>
  internal sealed class MIRORELMapKeyWord : ContainerKeyWord
  {
    private DataKeyWord m_dataFrom = null;
    private DataKeyWord m_dataTo = null;
    private DataKeyWord m_dataMap = null;
    private Vector m_parent;
    internal Hashtable m_map = null;
    internal string m_mapsXPath = null;
    public MIRORELMapKeyWord(Vector parent)
    {
      // parse the attributes
      m_parent=parent;
      // "from" and "to" are matched case-sensitively, but their aliases "in" and "out" ignore
      // case; a repeated attribute replaces the earlier one, and any other name throws.
      foreach (VectorAttribute attribute in parent.Attributes)
      {
        string attribName = attribute.GetName();
        object value = attribute.GetValue();

        if (String.Equals(attribName, "from", StringComparison.Ordinal) || String.Equals(attribName, "in", StringComparison.OrdinalIgnoreCase))
        {
          m_dataFrom = new DataKeyWord((string)value, parent);
        }
        else if (String.Equals(attribName, "to", StringComparison.Ordinal) || String.Equals(attribName, "out", StringComparison.OrdinalIgnoreCase))
        {
          m_dataTo   = new DataKeyWord((string)value, parent);
        }
        else if (String.Equals(attribName, "map", StringComparison.Ordinal))
        {
          m_dataMap = new DataKeyWord((string)value, parent);
        }
        else
          throw new ExpressionEvalException("mirorel:map", String.Concat("Unknown attribute \"", attribName, "\"."), parent);
      }

      // check for required attributes
      if (m_dataFrom == null || m_dataTo == null || m_dataMap == null)
        throw new ExpressionEvalException("mirorel:map", "The \"from\", \"to\" and \"map\" attributes must be specified.", parent);

    }
    /// <summary>
    /// Writes each value found at path from, in order, to path to with a 1-based suffix: three
    /// values read at "b" go to "a#1", "a#2" and "a#3". A null result writes nothing.
    /// </summary>
    private static void expandMaps(string from, string to, ZValue fromNode, ZValue toNode)
    {
      ArrayList fromNodes = fromNode.parsePath(from, true); // parsePath returns all the nodes found at the 'from' XPath
      if(fromNodes==null)
        return;
      for(int nodeIdx=0; nodeIdx<fromNodes.Count; nodeIdx++)
      {
        toNode.writeStringToPath(String.Concat(to, "#", nodeIdx+1), (string)fromNodes[nodeIdx]);
      }
    }
    public void Execute(RuleStream stream)
    {
      stream.createNewScope();
      stream.setScopeMarker(m_parent.MarkID);
      Execute2(this, stream);
    }
    public static void Execute2(MIRORELMapKeyWord pThis, RuleStream stream)
    {
      ZValue from = stream.getValueAt(pThis.m_dataFrom.Evaluate(stream));
      if(from==null)
        throw new ExpressionEvalException("mirorel:map", String.Concat("The input item ", pThis.m_dataFrom.Evaluate(stream), " could not be found."), pThis.m_parent);
      ZValue to = stream.createValueAt(pThis.m_dataTo.Evaluate(stream));
      // The pair table is rebuilt on the first run or whenever the map expression is dynamic;
      // otherwise the cached table is reused.
      if(pThis.m_mapsXPath==null || pThis.m_dataMap.IsDynamic)
      {
        // need to load the maps key only now since the key could be dynamic
        pThis.m_mapsXPath = pThis.m_dataMap.Evaluate(stream);
        pThis.m_map = new Hashtable();
        string mapString="";
        string mapDest=null;
        const int STATE_SOURCE_KEY = 1;
        const int STATE_DEST = 2;
        int state=STATE_SOURCE_KEY;
        int strIdx=0;
        for(; strIdx < pThis.m_mapsXPath.Length; strIdx++)
        {
          char c = pThis.m_mapsXPath[strIdx];
          // Letters, digits and @ _ : * # build a token; any other character ends it. Tokens
          // alternate between the first and second of a pair, so "a b, c d" gives pairs a,b and
          // c,d, and a run of separators counts once.
          if((c>='A' && c<='Z') || (c>='a' && c<='z') || (c>='0' && c<='9') ||
            c=='@' || c=='_' || c==':' || c=='*' || c=='#')
            mapString = String.Concat(mapString, c);
          else if(mapString!="")
          {
            if(state==STATE_SOURCE_KEY)
            {
              state=STATE_DEST;
              mapDest = mapString;
              mapString="";
            }
            else
            {
              state=STATE_SOURCE_KEY;
              pThis.m_map.Add(mapDest, mapString);
              mapString="";
            }
          }
        }
        // A trailing token must complete a pair, and the text may not stop after the first of a
        // pair, so an odd token count throws. Hashtable.Add also throws if the same first token
        // appears twice.
        if(mapString!=null && mapString!="")
        {
          if(state!=STATE_DEST)
            throw new ExpressionEvalException("mirorel:map", "Invalid map string.", pThis.m_parent);
          pThis.m_map.Add((string)mapDest, (string)mapString);
        }
        else
        {
          if(state==STATE_DEST)
            throw new ExpressionEvalException("mirorel:map", "Invalid map string.", pThis.m_parent);
        }
      }
      bool expandOnlyOneMapping=false;
      // In each pair the first token is the key (mapSrc) and the second the value (mapDest);
      // expandMaps reads at the value path in from and writes at the key path in to.
      foreach(string mapSrc in pThis.m_map.Keys)
      {
        // Once a pair with * in its value has run, any further pair throws.
        if(expandOnlyOneMapping)
          throw new ExpressionEvalException("mirorel:map", "The map can have only one mapping if an aggregate map (foo:* -> bar:*) is used.", pThis.m_parent);
        string mapDest=(string)pThis.m_map[mapSrc];
        int srcAsterixIdx = mapSrc.IndexOf('*');
        int destAsterixIdx = mapDest.IndexOf('*');
        if(destAsterixIdx!=-1) // aggregated if destination contains *
        {
          expandOnlyOneMapping=true;
          if(srcAsterixIdx==-1)
            throw new ExpressionEvalException("mirorel:map", "If the source maps to more than one attribute, the destination cannot be a single attribute.", pThis.m_parent);
          // For key "bar:*" and value "foo:*", each name found such as "foo:name" keeps its text
          // after the value's * and takes the key's text before its *, giving "bar:name".
          ArrayList srcNames = from.parsePath(mapDest);
          for(int srcIdx=0; srcIdx<srcNames.Count; srcIdx++)
          {
            string newSrc = "";
            newSrc = (string)((string)newSrc + mapSrc.Substring(0, srcAsterixIdx));
            string repStr = (string)srcNames[srcIdx];
            newSrc = (string)((string)newSrc + repStr.Substring(destAsterixIdx));
            MIRORELMapKeyWord.expandMaps(repStr, newSrc, from, to);
          }
        }
        else
        {
          MIRORELMapKeyWord.expandMaps(mapDest, mapSrc, from, to);
        }
      }
    }
    public MIRORELMapKeyWord(String from, String to, String map)
    {
      if(from!=null)
        m_dataFrom = new DataKeyWord(from, null);
      if(to!=null)
        m_dataTo = new DataKeyWord(to, null);
      if(map!=null)
        m_dataMap = new DataKeyWord(map, null);
    }
    public void Prepare(CodeGen pGen)
    {
      if(pGen is CGVBDotNET)
        Prepare((CGVBDotNET) pGen);
      else
        pGen.UnsupportedCmd("mirorel:map");
    }
    private void Prepare(CGVBDotNET pGen)
    {
      if(m_parent!=null)
      {
        pGen.WriteLocation(m_parent).NewLine();
      }
      // Emits a call that passes a new instance built from the three data keywords, together with
      // the stream.
      pGen.Write("MIRORELMapKeyWord.Exec(");
      pGen.WriteNew("MIRORELMapKeyWord", new object[] { m_dataFrom, m_dataTo, m_dataMap }).Write(", ");
      pGen.WriteStream().Write(")").EndStatement();
    }
  }
}
