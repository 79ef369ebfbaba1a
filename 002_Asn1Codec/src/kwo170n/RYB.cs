/*
 * Parses a WebDAV multistatus reply through SAX-style callbacks, using a state that walks
 * multistatus, response, propstat and prop, and a depth counter that skips or measures elements it
 * does not recognise. ld picks the Riw that following text goes into (context.Y), and lj hands
 * collected values to the owner in context.V. When V.W is set, five known properties and a
 * collection flag are reported per propstat through V.L. Otherwise each direct child of prop
 * becomes an Rva item, and each response's raw markup is passed to V.i. Namespace declarations
 * arrive through kI and hp.
 */
using System;
using System.Collections.Generic;

namespace kwo170n
{
internal sealed class RYB :
         RYQ
   {
     /// <summary>
     /// The states follow the nesting multistatus, response, propstat, prop; ld moves one level
     /// inward on a recognised child and lj moves one level back out on its end tag.
     /// </summary>
     private const int StateNone = 0;
     private const int StateMultiStatus = 1;
     private const int StateResponse = 2;
     private const int StatePropStat = 3;
     private const int StateProp = 4;
     /// <summary>
     /// Per-propstat buffers: statusText takes the DAV:status text, and contentLanguage and
     /// contentType take property values in V.W mode; lj replaces all three when a propstat ends.
     /// </summary>
     private Riw statusText, contentLanguage, contentType;
     /// <summary>
     /// depth counts open elements that changed no state; outside prop a nonzero depth means a
     /// subtree is being skipped, while inside prop depth 0 marks a direct property element and
     /// depth 1 after an end tag marks a closed grandchild.
     /// </summary>
     private int state, depth;
     /// <summary>
     /// Declaration values, kept at the same indexes as their names in context.E so BuildAttributes
     /// can pair them.
     /// </summary>
     private ObjectVector attributeValues;
     /// <summary>
     /// Shared parse state: t holds the href, f the response description, P, W and D the display
     /// name, length and last-modified values, h the collection flag, Y the current text target, o
     /// the property markup, b the response markup, x the current element's attributes and V the
     /// owner.
     /// </summary>
     private RjH.R context;

  internal RYB(Rdu owner, object config) : 
          base(null, config)
   {
     this.context = new RjH.R();
     this.context.t = new Riw();
     this.statusText = new Riw();
     this.context.f = new Riw();
     this.context.P = new Riw();
     this.contentLanguage = new Riw();
     this.context.W = new Riw();
     this.contentType = new Riw();
     this.context.D = new Riw();
     this.context.h = false;
     this.state = 0;
     // -1 means no propstat is open; ld replaces it with the owner's item count when a propstat
     // starts.
     this.ici = -1;
     this.context.E = new ObjectVector();
     this.attributeValues = new ObjectVector();
     this.context.x = new ObjectVector();
     // The owner is kept here; the base constructor receives null instead.
     this.context.V = owner;
     DK(false);
     Dv(true);
   }
   /// <summary>
   /// Each character is mirrored into whichever markup builders are open (o for a property element,
   /// b for the whole response) and then forwarded to the base class as a one-character string.
   /// </summary>
   public override void hU(string text)
    {
      if (text != null && aR.h(text, 'r', '\u0017') != 0)
         for (int index = 0; index < text.Length; index++)
          {
            char ch = RBg.m(text, index, '˃', 'ˏ');
            if (this.context.o != null)
               this.context.o.Fz(ch);
            if (this.context.b != null)
               this.context.b.a((int)ch);
            base.hU(TextByteUtil.Sk(text, index, index + 1));
          }
    }
/// <summary>
/// Builds a start tag's attribute text: first each declaration from context.E with its value as a
/// space then name="value", then each elementAttributes entry from y() and C(). A failing
/// declaration entry is ignored; a CodedException on an element attribute goes to B and the loop
/// goes on.
/// </summary>
private string BuildAttributes()
{
Riw builder = new Riw();
for (int index = 0; index < this.context.E.v(); index++)
 try
  { builder.Fz(" ");
     builder.Fz((string)this.context.E.i(index));
     builder.Fz("=\"");
     builder.Fz((string)this.attributeValues.i(index));
     builder.Fz("\"");
  }
  catch (Exception)
   {}

for (int index = 0; index < this.elementAttributes.v(); index++)
   {
     Rak attribute = (Rak)this.elementAttributes.i(index);
     try
      {
          builder.Fz(attribute.y());
          builder.Fz("=\"");
          builder.Fz(attribute.C());
          builder.Fz("\"");
      }
      catch (CodedException ex)
      {
        B(ex);
      }
   }
// lj reads context.x when a property element ends, so this keeps the attributes seen at its start
// tag.
this.context.x = (ObjectVector)gM.u(this.elementAttributes, 775, 820);
object result = builder.B();
return (string)result;
} // end of kwo170n_RYB.BuildAttributes()


  public override void ld(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
  {
    // Clearing Y first means text is captured only between the start tag that chose a target and
    // the next start tag.
    this.context.Y = null;
    // Inside a skipped subtree each start tag deepens the skip, and lj's matching decrement brings
    // depth back to 0 at the subtree's end.
    if (this.depth > 0 && this.state != StateProp)
      {
        this.depth++;
        return;
      }
    // The name joins namespace URI and local name, which is why it is compared with strings such
    // as DAV:multistatus.
    System.IEquatable<string> name = (System.IEquatable<string>)
   TwoPartConcatProxy.B(namespaceUri, localName, 'ˌ', 732);
    switch (this.state)
  {
    // Anything other than multistatus at the top level starts a skipped subtree.
    case StateNone:
      if (StringEqualsProxy.Q((string)(object)name, "DAV:multistatus", 438, 396))
        {
          this.state = StateMultiStatus;
          return;
        }
      this.depth++;
      return;
    case StateMultiStatus:
      if (StringEqualsProxy.Q((string)(object)name, "DAV:response", 351, 357))
               {
                 this.state = StateResponse;
                 // Each response is announced to the owner with Fw, gets a fresh href buffer and
                 // starts its raw markup with the start tag and its attributes.
                 this.context.V.Fw();
                 this.context.b =
    new ByteArrayBuilder();
                 this.context.t = new Riw();
                 this.context.b.g("<").g(qualifiedName).g(this.BuildAttributes()).g(">");
                 return;
               }
      this.depth++;
      return;
    case StateResponse:
      // href, status and responsedescription change no state; they only set Y and fall through to
      // depth++, so their end tags are undone by the depth check in lj.
      if (StringEqualsProxy.Q((string)(object)name, "DAV:href", 785, 811))
         { this.context.Y =
    this.context.t;
         }
      else
      if (StringEqualsProxy.Q((string)(object)name, "DAV:propstat", 12, 54))
               {
                 this.state = StatePropStat;
                 // The owner's current item count marks where this propstat's items begin, so its
                 // status message reaches only those items.
                 this.ici = this.context.V.FR();
                 this.statusText = new Riw();
                 return;
               }
      this.depth++;
      return;
    case StatePropStat:
      if (StringEqualsProxy.Q((string)(object)name, "DAV:status", 764, 710))
         { this.context.Y =
    this.statusText;
         }
         else
            if (StringEqualsProxy.Q((string)(object)name, "DAV:prop", 392, 434))
             {
               this.state = StateProp;
               return;
             }
            else
             if (StringEqualsProxy.Q((string)(object)name, "DAV:responsedescription", 714, 752))
         { this.context.Y =
    this.context.f;
         }

      this.depth++;
      return;
    // Inside prop the switch only breaks, so every start tag reaches the depth logic below.
    case StateProp:
      break;
    default:
      return;
    }

    if (this.depth == 0)
      {
         // In V.W mode only the five listed properties get a fresh capture buffer; any other
         // property leaves Y null and its text is dropped.
         if (this.context.V.W)
         {
            if (StringEqualsProxy.Q((string)(object)name, "DAV:displayname", 46, 20))
               this.context.Y = new Riw();
            else
               if (StringEqualsProxy.Q((string)(object)name, "DAV:getcontentlanguage", 427, 401))
                  this.context.Y = new Riw();
               else
                  if (StringEqualsProxy.Q((string)(object)name, "DAV:getcontentlength", 815, 789))
                     this.context.Y = new Riw();
                  else
                     if (StringEqualsProxy.Q((string)(object)name, "DAV:getcontenttype", 336, 362))
                        this.context.Y = new Riw();
                     else
                        if (StringEqualsProxy.Q((string)(object)name, "DAV:getlastmodified", 362, 336))
                           this.context.Y = new Riw();
         }
         else
         {
            // Otherwise the start tag is rebuilt into o, and hU adds the following characters, so
            // lj can cut the inner text out later.
            this.context.o = new Riw();
            this.context.o.Fz("<").Fz(qualifiedName).Fz(this.BuildAttributes()).Fz(isEmpty ? "/>" : ">");
         }
      }
    // Counted for every element inside prop, including the direct child, so its end tag brings
    // depth back to 0.
    this.depth++;
  } // end of kwo170n_RYB.ld()

 public override void lj(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
  {
    // Closing an element of a skipped subtree only unwinds the skip.
    if (this.depth > 0 && this.state != StateProp)
    {
      this.depth--;
      return;
    }
    switch (this.state)
    {
      case StateMultiStatus:
          this.state = StateNone;
          break;
      case StateResponse:
          this.state = StateMultiStatus;
          // Outside V.W mode the owner gets the href and the response's markup bytes; both are
          // then cleared, which also stops hU from mirroring into b.
          if (!this.context.V.W)
              this.context.V.i(this.context.t.B(), this.context.b.f());
          this.context.t = null;
          this.context.b = null;
          break;
      case StatePropStat:
          this.state = StateResponse;
          // In V.W mode the values of one propstat are reported with the collection flag, so a
          // response with several propstats reports once per propstat.
          if (this.context.V.W)
          {
            this.context.V.L(this.context.t.B(), this.context.P.B(), this.contentLanguage.B(), 
       this.context.W.B(), this.contentType.B(), this.context.D.B(), this.context.h);
          }
          else
          {
            try
            { string code = P(this.statusText.B());
              string message = a(this.statusText.B());
              // A non-200 status gets a non-empty response description joined to its message with
              // ": "; when P falls back to "200" nothing is added.
              if (!StringEqualsProxy.Q(code, "200", 387, 441) && this.context.f.k_ > 0)
                { message = RvB.J(message, ": ", this.context.f.B(), '\u01AE', 408);
                }

              // The message goes to every item from ici up to the owner's current count, that is
              // those created inside this propstat; nothing is applied without status text.
              if (this.ici > -1 && this.statusText.k_ > 0)
                 for (int index = this.ici; index < this.context.V.FR(); index++)
                     this.context.V.TT(index).r(message);
            }
            catch (CodedException)
            {}
          }
          // Resets the per-propstat values so the next propstat of the same response starts empty.
          this.context.P = new Riw();
          this.contentLanguage = new Riw();
          this.context.W = new Riw();
          this.contentType = new Riw();
          this.context.D = new Riw();
          this.context.h = false;
          this.ici = -1;
          this.statusText = new Riw();
          break;

      case StateProp:
          // depth 0 at an end tag inside prop is prop's own end tag.
          if (this.depth == 0)
              this.state = StatePropStat;
          else
          {
            this.depth--;
            if (this.depth == 0)
            {
              IEquatable<string> name = 
               (IEquatable<string>)TwoPartConcatProxy.B(namespaceUri, localName, 'ɖ', 582);
              try
              {
                // V.W mode keeps the captured Riw under the matching property; other names are
                // ignored.
                if (this.context.V.W)
                {
                  if (StringEqualsProxy.Q((string)(object)name, "DAV:displayname", 326, 380))
                    this.context.P = this.context.Y;
                  else
                  if (StringEqualsProxy.Q((string)(object)name, "DAV:getcontentlanguage", 116, 78))
                    this.contentLanguage = this.context.Y;
                  else
                  if (StringEqualsProxy.Q((string)(object)name, "DAV:getcontentlength", 599, 621))
                    this.context.W = this.context.Y;
                  else
                  if (StringEqualsProxy.Q((string)(object)name, "DAV:getcontenttype", 949, 911))
                    this.contentType = this.context.Y;
                  else
                  if (StringEqualsProxy.Q((string)(object)name, "DAV:getlastmodified", 296, 274))
                    this.context.D = this.context.Y;
                }
                else
                {
                  // The new item is appended by growing the owner's list by one and fetching the
                  // slot at the old count.
                  int count = this.context.V.FR();
                  this.context.V.TV(count + 1);
                  Rva item = (Rva)this.context.V.TT(count);
                  string attributes = "";
                  // Attributes are joined with single spaces, each written as X():y()="C()".
                  for (int index = 0; index < this.context.x.v(); index++)
                  {
                    if (index > 0)
                       attributes = attributes + " ";
                    Rak attribute = (Rak)this.context.x.r(index);
                    attributes = attributes + attribute.X() + ":" +
                                 attribute.y() + "=\"" +
                                 attribute.C() + "\"";
                  }
                  RXH.a((ObjectVector)this.context.x, 631, 523);
                  // prefix is the part of qualifiedName before ':' when DeleteTable.t returns a
                  // non-negative position, else empty; ResolveNamespace maps it through the
                  // owner's declaration list.
                  string prefix = MelmeTro.OdataOps.DeleteTable.t(qualifiedName, ":", 437, 511) >= 0 ?
                      TextByteUtil.Sk(qualifiedName, 0, MelmeTro.OdataOps.DeleteTable.t(qualifiedName, ":", 121, 51)) : "";
                  item.P(attributes);
                  item.u(localName);
                  item.L(this.ResolveNamespace(prefix));

                  var markup = this.context.o.B();
                  int start = MelmeTro.OdataOps.DeleteTable.t((string)markup, ">", 226, 168) + 1;
                  int end = Ekp.x((string)markup, "<", 456, 499);
                  // Inner text is stored only when both positions exist in order; start > 0 rules
                  // out a -1 result from DeleteTable.t.
                  if (start > 0 && end > start)
                     item.Q(TextByteUtil.Sk((string)markup, start, end));

                  // Clearing o stops hU from mirroring until the next property element starts.
                  this.context.o = null;
                }
              }
              catch (CodedException)
              {}
            }
            else
            if (this.depth == 1 && this.context.V.W)
            {
              IEquatable<string> fullName = namespaceUri + localName;
              if (fullName.Equals("DAV:collection"))
                  this.context.h = true;
            }
          }
          break;
    }
 } // end of kwo170n_RYB.lj()

 /// <summary>
 /// Empties output, then maps the five predefined XML entities to their characters; a name passing
 /// Fwa.K with "#" has the text after its first character converted by aR.h and written as one
 /// char. If nothing was written, including when that conversion throws, the entity is written back
 /// as &amp;name;.
 /// </summary>
 public override void kR(string entity, Riw output)
    {
      output.O(0);
      if (StringEqualsProxy.Q(entity, "lt", 888, 834))
        output.Fz("<");
              else
                if (StringEqualsProxy.Q(entity, "gt", 206, 244))
                output.Fz(">");
              else
                if (StringEqualsProxy.Q(entity, "amp", 858, 864))
                output.Fz("&");
              else
                if (StringEqualsProxy.Q(entity, "apos", 818, 776))
                output.Fz("'");
              else
                if (StringEqualsProxy.Q(entity, "quot", 576, 634))
                output.Fz("\"");
              else
                if (Fwa.K(entity, "#", '\u036F', 812))
                {
                    try
                    {
                      char ch = (char)aR.h(TextByteUtil.BI(entity, 1), 'Ā', 'Ŧ');
                      output.Fz(ch);
                    }
                    catch (Exception)
                    {}
                }
            if (output.k_ == 0)
              output.Fz("&" + entity + ";");
        } // end of kwo170n_RYB.kR()

 /// <summary>
 /// Linear search of the owner's declaration list; the first entry whose K() equals prefix gives
 /// its f(), and an unknown prefix gives an empty string.
 /// </summary>
 private string ResolveNamespace(string prefix)
    {
      for (int index = 0; index < this.context.V.T().v(); index++)
     {
       Rag entry = (Rag)this.context.V.T().r(index);
       if (StringEqualsProxy.Q(entry.K(), prefix, 844, 886))
              return (string)entry.f();
     }
      return "";
    }


    /// <summary>
    /// Returns the second token of a status line, so "HTTP/1.1 404 Not Found" gives "404"; any
    /// exception yields "200".
    /// </summary>
    protected internal string P(string status)
     {
    Asn1Codec.StringTokenizer reader = new Asn1Codec.StringTokenizer(status);
    try
        {
       reader.NextToken();
       return (string)reader.NextToken();
      }
    catch (Exception)
      {
      return "200";
      }
     }

    /// <summary>
    /// Returns the text of status from the code's position found by DeleteTable.t plus aR.h of the
    /// code plus one; any exception yields "OK", pairing with P's "200" fallback.
    /// </summary>
    protected internal string a(string status)
     {
       Asn1Codec.StringTokenizer reader = new Asn1Codec.StringTokenizer(status);
       try
        {
          reader.NextToken();
          IEnumerable<char> code = 
                  reader.NextToken();
          return TextByteUtil.BI(status, MelmeTro.OdataOps.DeleteTable.t(status, 
                  (string)code, 317, 375) + aR.h((string)code, 
                  'ʭ', 'ˈ') + 1);
        }
       catch (Exception)
        {
          return "OK";
        }
     } // end of kwo170n_RYB.a()


    /// <summary>
    /// The value is added to the owner's list as a new Rag only when no entry's f() already equals
    /// it, so a second name for the same value is not registered for ResolveNamespace. The pair is
    /// also kept in context.E and attributeValues for BuildAttributes, replacing the value when the
    /// name is already listed.
    /// </summary>
    public override void kI(string name, string value)
    {
      ObjectVector namespaces = (ObjectVector)this.context.V.T();
      bool known = false;
      for (int index = 0; index < namespaces.v(); index++)
      if (StringEqualsProxy.Q(((Rag)namespaces.r(index)).f(), value, 805, 799))
                known = true;
      if (!known) 
           ListAddProxy.R((ObjectVector)this.context.V.T(),
       new Rag(value, name), 553, 586);
      int position = ListIndexOfProxy.w(this.context.E, name, 963, '\x38d');
      if (position < 0)
       {
        this.context.E.u(name);
        this.attributeValues.u(value);
       }
      else
        this.attributeValues.f(value, position);
    } // end of kwo170n_RYB.kI()

 /// <summary>
 /// Removes the name and its value at the same index so both lists stay aligned; an unknown name
 /// does nothing, and the owner's list is left as it is.
 /// </summary>
 public override void hp(string name)
    {
      int position = ListIndexOfProxy.w(this.context.E, name, 654, 'ˀ');
      if (position > -1)
       {
       this.context.E.je(position);
       this.attributeValues.je(position);
       }
    }

 /// <summary>
 /// Text goes only to the target chosen by ld; with no target it is dropped.
 /// </summary>
 public override void hW(string text)
    {
      if (this.context.Y != null)
          this.context.Y.Fz(text);
    }

 /// <summary>
 /// Only nodes of the one kind matched here add their data to the current target.
 /// </summary>
 public override void kY(string kind, string data)
        {
      if (this.context.Y != null)
         if (StringEqualsProxy.Q(kind, "EVDEFEN", 802, 792))
             this.context.Y.Fz(data);
        }
   }}
