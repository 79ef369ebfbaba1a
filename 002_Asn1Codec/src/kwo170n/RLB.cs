/*
 * Builds an outgoing MIME message from HTML source. parseHTMLSource reads HTML from a string, a
 * stream or a named file and handles it in one of two ways. It can feed the HTML parser, whose
 * callbacks (jo, jd, lW, lU and the others) build a whitespace-collapsed plain text version and a
 * rewritten HTML copy in which local image, link and background references become cid: references
 * registered as images or HTML attachments. Or it can copy the HTML unchanged. Q then writes the
 * parts to a temporary file or a memory stream: plain text alone, a multipart/alternative pair, or
 * an outer multipart part holding the text or alternative part, the images, the attachments and
 * the HTML attachments. sd wraps Q in a lock-guarded busy state and cleans up afterwards, and most
 * event callbacks are passed on to the message object when it implements EwQ.
 */
using System;

namespace kwo170n
{

  /**
   * Builds outgoing MIME email messages from HTML content, with a plain text alternative, inline images and
   * attachments.
   */
  internal sealed class RLB : RLE, IXmlParseListener
  {
    //Parsing Constants
    private const char LT_CHAR = '\u0001';
    /// <summary>
    /// Like LT_CHAR above, these control characters are what YG returns for the lt, gt, amp, nbsp
    /// and quot entities, so jo and lW can tell a decoded entity from a literal character and
    /// re-escape it in the HTML copy.
    /// </summary>
    private const char GT_CHAR = '\u0002';
    private const char AMP_CHAR = '\u0003';
    private const char NBSP_CHAR = '\u0004';
    private const char QUOT_CHAR = '\u0005';

    //State Constants
    private const int STATE_START = 0;
    /// <summary>
    /// m_cState holds STATE_BUSY while prepareBase runs the build, and a second sd call during that
    /// time throws code 166.
    /// </summary>
    private const int STATE_BUSY = 1;

    /// <summary>
    /// Read through X() and changed only inside the locked blocks of prepareBase.
    /// </summary>
    private int m_cState;
    /// <summary>
    /// Defaults to true; Q then writes through h, created from m_sTempFilePath; when false it
    /// writes to a memory stream whose content is appended to the message text at the end of Q.
    /// </summary>
    private bool m_bUseTempFile;
    /// <summary>
    /// When true, Q sets each attachment's L from its own K just before placing it in the outer
    /// part.
    /// </summary>
    private bool m_bOverrideFilename;
    /// <summary>
    /// Defaults to false, in which case parseHTMLSource copies the raw HTML into m_data.v and
    /// leaves the plain text buffer empty; when true the HTML goes through the parser callbacks
    /// instead.
    /// </summary>
    private bool m_bParseHTML;
    /// <summary>
    /// True between a PRE start tag and its end tag; jo then copies whitespace to the plain text
    /// verbatim instead of collapsing it.
    /// </summary>
    private bool m_bInPre;
    /// <summary>
    /// Slots can hold null until T or D fills them with a new RLn.
    /// </summary>
    private ObjectVector m_oAttachments;
    protected internal RMM h;

    private Riw m_plainText;
    private string m_sHTMLText;
    private string m_sTempFilePath;
    /// <summary>
    /// Defaults to 1 and is applied to both parts of the alternative part; read and set as
    /// "MessageTextEncoding" through dx.
    /// </summary>
    private int m_iMessageTextEncoding;

    /// <summary>
    /// Set only when the message object passed to the constructor or to dp implements EwQ; every
    /// forwarding callback checks it for null.
    /// </summary>
    private EwQ m_eventHandler;
    /// <summary>
    /// In this class f holds the current BASE href, Q the HTML attachment list, v the HTML output
    /// buffer, x the current directory, m the outer content type, k the source stream, c the
    /// parser, N the last buffer given to cc, and p the ua() result of the last written part.
    /// </summary>
    private nCg.A m_data;

    /**
     * Initializes the object and subscribes the message object as event handler when it is one.
     */
    public RLB(object oMessage, object oAttachments)
      : base(oMessage, oAttachments)
    {
      // These defaults are the same ones InitializeAndChain sets again at the end of the
      // constructor, where the buffers and the parser are also created.
      m_data = new nCg.A();
      m_cState = STATE_START;
      m_bUseTempFile = true;
      m_bOverrideFilename = false;
      m_bParseHTML = false;
      m_bInPre = false;
      base.Y = false;
      m_data.f = "";
      guy = new ObjectVector();
      m_data.Q = new ObjectVector();
      m_oAttachments = new ObjectVector();
      h = null;
      m_plainText = null;
      m_data.v = null;
      m_data.p = "";
      m_data.x = "";
      this.d = "";
      m_sHTMLText = "";
      m_sTempFilePath = "";
      m_iMessageTextEncoding = 1;
      m_data.N = ComponentCore.gfr;
      m_data.m = "";
      m_data.k = null;
      m_data.c = null;
      m_eventHandler = null;

      // Only a message object that implements EwQ receives the forwarded events; dp can replace
      // the handler later.
      if (oMessage is EwQ)
      {
        m_eventHandler = (EwQ)oMessage;
      }

      // The object is now ready for operation.
      InitializeAndChain();
    }

    /// <summary>
    /// Resets every setting and list to its default and creates new plain text and HTML buffers and
    /// a new parser bound to this object and to the shared lock object A; it is called by the
    /// constructor and by bp.
    /// </summary>
    private void InitializeAndChain()
    {
      m_cState = STATE_START;
      m_bUseTempFile = true;
      m_bOverrideFilename = false;
      m_bParseHTML = false;
      m_bInPre = false;
      base.Y = false;
      m_data.f = "";
      guy = new ObjectVector();
      m_data.Q = new ObjectVector();
      m_oAttachments = new ObjectVector();
      h = null;
      m_plainText = null;
      m_data.v = null;
      m_data.p = "";
      m_data.x = "";
      this.d = "";
      m_sHTMLText = "";
      m_sTempFilePath = "";
      m_iMessageTextEncoding = 1;
      m_data.N = ComponentCore.gfr;
      m_data.m = "";
      m_data.k = null;
      m_data.c = null;

      // Get a fresh new plain text object.
      m_plainText = new Riw();

      // Get a fresh new HTML code object.
      m_data.v = new Riw();

      // Get a fresh new HTML parser.
      m_data.c = new RYQ(this, ((ComponentCore)this).A);
      // The same parser setting can be read or changed later, because dx forwards "HTMLComments"
      // straight to the parser.
      m_data.c.m("HTMLComments=true");
    }

    /// <summary>
    /// A reset drops all images, attachments and HTML attachments, since InitializeAndChain creates
    /// new lists.
    /// </summary>
    public override void bp()
    {
      InitializeAndChain();
    }

    /// <summary>
    /// The parser is disposed before the base class disposes its own resources.
    /// </summary>
    public override void GV(bool bDisposing)
    {
      if (m_data.c != null)
        m_data.c.Dispose();

      base.GV(bDisposing);
    }

    /// <summary>
    /// Lets a message object set after construction become the event target, again only when it
    /// implements EwQ.
    /// </summary>
    public override void dp(object objectA)
    {
      if (objectA is EwQ)
      {
        m_eventHandler = (EwQ)objectA;
      }
      base.dp(objectA);
    }

    /* Prepares the MIME message. */
    public override void sd()
    {
      // Runs the full build: the busy check, Q unless the message is already built, pZ(3) and the
      // cleanup in prepareBase.
      this.prepareBase(STATE_BUSY);
    }

    /// <summary>
    /// Takes the STATE_START branch of prepareBase, which only calls be().
    /// </summary>
    public void u()
    {
      this.prepareBase(STATE_START);
    }

    /// <summary>
    /// Returns STATE_START (0) while idle and STATE_BUSY (1) while prepareBase is building.
    /// </summary>
    public int X()
    {
      int ret = m_cState;
      return ret;
    }

    public override string sb()
    {
      // m_data.p is empty until Q has written a part and again after sj, so before that only the
      // base text is returned.
      return TwoPartConcatProxy.B<string, string>(base.sb(), m_data.p, '͕', 837);
    }

    /* Path of the temporary file. */
    public string S()
    {
      // Q reads this path only when the temporary file option is on.
      return m_sTempFilePath;
    }

    public void S(string value)
    {
      m_sTempFilePath = TextByteUtil.H(value);
    }

    /* Content type of the outer MIME part. */
    public string v()
    {
      // A non-empty value overrides Q's choice between multipart/related and multipart/mixed for
      // the outer part.
      return m_data.m;
    }

    public void B(string value)
    {
      m_data.m = value;
    }

    public bool g()
    {
      bool ret = m_bUseTempFile;
      return ret;
    }

    public void E(bool aBoolean)
    {
      m_bUseTempFile = aBoolean;
    }

    /// <summary>
    /// Q uses this getter for every decision between the temporary file and the memory stream.
    /// </summary>
    protected internal bool w()
    {
      bool ret = m_bUseTempFile;
      return ret;
    }

    /* Internal prepare routine. */
    protected internal void Q()
    {
      // Declared as object so that the finally block can close whichever wrapper was created,
      // whether file or memory, even when Q fails part way through.
      object oStream = null;

      try
      {
        if (w())
        {
          h = RMM.S(m_sTempFilePath);

          try
          {
            oStream = (StreamWrapperBase)(System.IO.Stream)new RCd((System.IO.Stream)(StreamWrapperBase)new RiM(h));
          }
          catch (System.IO.IOException)
          {
            // Only an IOException from opening the file is turned into a coded error; other
            // exceptions pass through unchanged.
            throw new CodedException(ComponentCore.s, "Error creating temporary file.");
          }
        }
        else
        {
          // The memory content is decoded and appended to the message text after all parts are
          // written.
          oStream = new MemoryStreamWrapper();
        }

        RpB altPart = null;
        RpB mainPart = new RpB(null, ((ComponentCore)this).A);

        // Example: one image, two attachments and no HTML attachments give 1 + 1 + 2 + 0 = 4
        // slots, slot 0 for the body text.
        int count = 1 +                 // The text-version body
          guy.v() +                     // Each image
          m_oAttachments.v() +          // Each attachment
          m_data.Q.v();                 // Each HTML attachment

        // With no images or attachments of either kind and nothing written to the HTML buffer (k_
        // is used as its length, as in jo), the body is the bare plain text and no MIME structure
        // is built.
        if (count == 1 && m_data.v.k_ == 0)
        {
          // Plain text only message.
          eJ(m_plainText.B());
          eC(sb());
        }
        else
        {
          ((ComponentCore)mainPart).m(StringConcatProxy.K<object, object, object>("MaxParts=", (object)count, (object)3, '̀', 848));

          // After MaxParts is set from count, the parts list gets count empty RLk entries, so the
          // later steps can fill slots 0 to count - 1 by index: the text or alternative part
          // first, then images, attachments and HTML attachments in that order.
          RXH.a<System.Collections.ArrayList>(mainPart.uQ(), 596, 552);

          for (int n = 0; n < count; n++)
          {
            ListAddProxy.R<object, System.Collections.ArrayList>(mainPart.uQ(), new RLk(), 591, 556);
          }

          // When HTML output exists, a two-slot multipart/alternative part is built with the plain
          // text at slot 0 and the HTML at slot 1, both using m_iMessageTextEncoding.
          if (m_data.v.k_ > 0)
          {
            altPart = new RpB(null, ((ComponentCore)this).A);
            ListAddProxy.R<object, System.Collections.ArrayList>(altPart.uQ(), new RLk(), 727, 692);
            ListAddProxy.R<object, System.Collections.ArrayList>(altPart.uQ(), new RLk(), 789, 886);

            altPart.dA(((ComponentCore)this).y());
            altPart.a("multipart/alternative");
            altPart.u(0, gfz.S(m_plainText.B()));
            altPart.v(0, "text/plain");
            altPart.N(0, m_iMessageTextEncoding);
            altPart.u(1, gfz.S(m_data.v.B()));
            altPart.N(1, m_iMessageTextEncoding);
            altPart.v(1, "text/html");

            string charset = gfz.r();

            // The charset parameter is added to both parts only when gfz.r() returns a non-empty
            // charset.
            if (aR.h<string>(charset, 'Ÿ', 'ĝ') > 0)
            {
              altPart.Q(0, RvB.J<string, string, string>("charset=\"", charset, "\"", '˟', 745));
              altPart.Q(1, RvB.J<string, string, string>("charset=\"", charset, "\"", '>', 8));
            }

            if (count > 1)
            {
              // The alternative part becomes the first part of the outer message.
              altPart.ut();
              // With other parts present, the alternative part is written first and then embedded
              // as slot 0 of the outer part with encoding 4, and its ua() result is passed to Z
              // for that slot.
              mainPart.u(0, altPart.ux());
              mainPart.N(0, 4);
              mainPart.Z(0, altPart.ua());
            }
            else
            {
              // With HTML but no other parts, the alternative part itself is the whole message: it
              // is written straight to the stream, its ua() result goes to m_data.p, and the
              // preamble text follows.
              altPart.B((StreamWrapperBase)oStream);
              m_data.p = altPart.ua() as string;
              eJ("\r\nThis is a message encoded in MIME format.\r\n\r\n");

              if (w())
              {
                this.L(h.Z());
              }
            }
          }
          else
          {
            // Without HTML, slot 0 is a text/plain part with encoding 0 plus a charset parameter
            // when a charset is set, otherwise encoding 1 without one.
            if (count > 1)
            {
              if (aR.h<string>(gfz.r(), 'ʎ', '˫') != 0)
              {
                mainPart.N(0, 0);
                mainPart.Q(0, RvB.J<string, string, string>("charset=\"", gfz.r(), "\"", 'ϛ', 1005));
              }
              else
              {
                mainPart.N(0, 1);
              }
              mainPart.v(0, "text/plain");
              // A missing plain text buffer yields ComponentCore.gfr as the body instead of
              // failing.
              mainPart.u(0, m_plainText == null ? ComponentCore.gfr : gfz.S(m_plainText.B()));
            }
            else
            {
              eJ(m_plainText.B());
            }
          }

          // Example: no explicit outer type, no images and one attachment give multipart/mixed;
          // any image gives multipart/related so that the cid: references can resolve.
          if (count > 1)
          {
            if (aR.h<string>(m_data.m, 'ώ', 'Ϋ') > 0)
            {
              mainPart.a(m_data.m);
            }
            else if (guy.v() > 0)
            {
              mainPart.a("multipart/related");
            }
            else
            {
              mainPart.a("multipart/mixed");
            }

            // Numbering starts at 1 because slot 0 already holds the text or alternative part.
            int part = 1;

            /* Add in images in MIME format. */
            for (int n = 0; n < guy.v(); n++)
            {
              // Image names are resolved against the current directory before use, unless
              // resolveImagePath leaves them unchanged.
              object fileName = this.g(n).a();
              fileName = this.resolveImagePath(fileName as string);
              object imageData = this.g(n).r();

              // An image that carries non-empty byte data is embedded from that data with type
              // image/bmp; otherwise the resolved file must exist and is read by path, and
              // verifyFileExists throws if it does not.
              if (imageData is byte[] && ((byte[])imageData).Length > 0)
              {
                mainPart.u(part, ((RLa)guy.i(n)).r());
                mainPart.v(part, "image/bmp");
              }
              else
              {
                verifyFileExists((string)fileName);
                mainPart.m(part, (string)fileName);
              }

              // The content id is wrapped in angle brackets and the image is marked inline, so it
              // matches the cid: value that lW wrote into the HTML.
              object contentId = this.g(n).B();
              mainPart.J(part, RvB.J<string, string, string>("<", (string)contentId, ">", 'Į', 280));
              mainPart.X(part, "inline");

              part++;
            }

            /* Output generic message attachments */
            for (int i = 0; i < this.C(); i++)
            {
              System.Collections.ArrayList parts = mainPart.uQ();
              // Each attachment object is stored directly into its slot, replacing the empty RLk
              // placed there earlier.
              RLn attachment = (RLn)m_oAttachments.r(i);

              if (m_bOverrideFilename)
              {
                attachment.L(attachment.K());
              }

              ((ObjectVector)parts).f(attachment, part);
              part++;
            }

            /* Output HTML attachments */
            for (int n = 0; n < m_data.Q.v(); n++)
            {
              // Passing n as the index makes getContentId reuse the existing entry instead of
              // searching for it by name.
              object fileName = getHTMLAttachmentName(n);
              object contentId = getAttachmentContentId(n, fileName as string);
              fileName = this.resolveImagePath((string)fileName);

              verifyFileExists(fileName as string);
              mainPart.m(part, fileName as string);
              mainPart.J(part, RvB.J<string, string, string>("<", (string)contentId, ">", '̙', 815));
              mainPart.N(part, 2);

              string extension = "";

              // When the name contains a dot, the extension is taken from the dot position that
              // DeleteTable.t returns, so "site/style.css" gives ".css".
              if (Ekp.x<string, string>((string)fileName, ".", 348, 359) >= 0)
              {
                extension = TextByteUtil.BI((string)fileName, MelmeTro.OdataOps.DeleteTable.t<string, string>((string)fileName, ".", 956, 1014));
              }

              // Only ".css" gets text/css with encoding 1; any other extension keeps encoding 2
              // and the type stored on the entry.
              if (StringEqualsProxy.Q<string, string>(extension, ".css", 521, 563))
              {
                // Likely a cascading style sheet.
                mainPart.N(part, 1);
                mainPart.v(part, "text/css");
              }
              else
              {
                mainPart.N(part, 2);
                mainPart.v(part, this.getHTMLAttachmentType(n));
              }
              part++;
            }

            // The outer part is written to the stream only after every slot is filled, and its
            // ua() result replaces m_data.p.
            mainPart.B((StreamWrapperBase)oStream);
            m_data.p = (string)mainPart.ua();

            HWdComment();

            if (w())
            {
              this.L(h.Z());
            }
          }
        }

        // In memory mode the text built by Sm() and the decoded stream content are appended
        // together as the message text.
        if (!w())
        {
          eJ(string.Concat(Sm(), TextByteUtil.Hi(((MemoryStreamWrapper)oStream).Q())));
        }

        // Marks the message as built, so prepareBase skips Q; prepareBase clears the flag again in
        // its finally block.
        base.Y = true;
      }
      finally
      {
        /* Insure that the stream is closed. */
        if ((StreamWrapperBase)oStream != null)
        {
          // Errors while closing are ignored so that an exception from the build itself is the one
          // that propagates.
          try
          {
            ((StreamWrapperBase)oStream).bF();
          }
          catch (System.IO.IOException)
          {
          }
        }
      }
    }

    /// <summary>
    /// Writes the usual MIME preamble that mail readers without MIME support show in place of the
    /// parts.
    /// </summary>
    private void HWdComment()
    {
      eJ("\r\nThis is a message encoded in MIME format.\r\n\r\n");
    }

    /// <summary>
    /// STATE_START only calls be(). STATE_BUSY does the check and the build: the state switches
    /// under the lock, Q runs unless already built, and the finally block deletes the temporary
    /// file and returns the state to STATE_START whether the build succeeded or not.
    /// </summary>
    private void prepareBase(int nPrepareState)
    {
      if (nPrepareState == STATE_START)
      {
        be();
      }
      else if (nPrepareState == STATE_BUSY)
      {
        object syncRoot = ((ComponentCore)this).A;
        // The lock on A is taken here and released in the finally block below.
        kwo170n.Yd.w<object>(syncRoot, 846, 889);
        try
        {
          // A build already in progress makes any new request fail with code 166 before Sk() runs
          // or the state changes.
          if (m_cState != STATE_START)
            throw new CodedException(166, "Busy performing current action.");

          this.Sk();

          m_cState = nPrepareState;
        }
        finally
        {
          MonitorExitProxy.e<object>(syncRoot, 455, 'Ƴ');
        }

        try
        {
          // Skips the build when Q has already run and set base.Y.
          if (!base.Y)
          {
            this.Q();
          }

          this.pZ(3);
        }
        finally
        {
          // Clearing the flag makes the next sd call build the message again from the current
          // settings.
          base.Y = false;

          if (h != null)
          {
            try
            {
              h.X();
            }
            catch (System.Exception)
            {
              // A failed delete is reported through B instead of being thrown, so the state reset
              // below still happens.
              B(new CodedException(304, RvB.J<string, string, string>("Could not delete temporary file \"", h.r(), "\".", 'ǩ', 479)));
            }
            h = null;
          }

          // Mark all of this regardless of OK/ERR issues -- since we are FINISHED.
          syncRoot = ((ComponentCore)this).A;
          // The state is reset under the same lock used for the busy check, before bN and B are
          // called.
          kwo170n.Yd.w<object>(syncRoot, 183, 128);
          try
          {
            m_cState = STATE_START;

            bN();

            ((ComponentCore)this).B();
          }
          finally
          {
            System.Threading.Monitor.Exit(syncRoot);
          }
        }
      }
    }

    /**
     * Resets the attachments and the generated message text.
     */
    protected internal override void sj()
    {
      // Clears the attachment list before the base reset and then empties the text stored from the
      // last written part.
      if (m_oAttachments != null)
      {
        RXH.a<System.Collections.ArrayList>(m_oAttachments, 453, 441);
      }

      base.sj();

      m_data.p = "";
    }

    /// <summary>
    /// Handles named settings: parse.a() selects a read, otherwise the value from the request is
    /// stored. AttachmentType and AttachmentEncoding address an attachment by the index from
    /// parse.y(), and unknown names go to the base class.
    /// </summary>
    protected internal override string dx(RTZ parse)
    {
      int i;
      object ret = "";

      if (parse.y("CurrentDirectory"))
      {
        if (parse.a())
          ret = KF();
        else
          Bl(parse.C());
      }
      else if (parse.y("TempFilePath"))
      {
        if (parse.a())
          ret = S();
        else
          S(parse.C());
      }
      else if (parse.y("OuterMimeContentType"))
      {
        if (parse.a())
          ret = v();
        else
          B(parse.C());
      }
      else if (parse.y("OverrideFilename"))
      {
        if (parse.a())
          ret = ConcatProxy.K<object, object>("", (object)this.Z(), '˾', 'ʁ');
        else
          this.O(parse.B());
      }
      else if (parse.y("AttachmentType"))
      {
        // The index is used directly on the attachment list, without the range check that T
        // performs.
        i = parse.y();

        if (parse.a())
          ret = ((RLn)m_oAttachments.r(i)).P();
        else
          ((RLn)m_oAttachments.r(i)).jU(parse.C());
      }
      else if (parse.y("MessageTextEncoding"))
      {
        if (parse.a())
          ret = ConcatProxy.K<object, object>("", (object)m_iMessageTextEncoding, 'Ƙ', 'ǧ');
        else
          m_iMessageTextEncoding = parse.yx();
      }
      else if (parse.y("MessageHeadersString") && parse.a())
      {
        // MessageHeadersString and TransferText match only on a read; a write request with these
        // names falls through to the base class.
        ret = base.u();
      }
      else if (parse.y("TransferText") && parse.a())
      {
        // Returns the last buffer passed to cc, or ComponentCore.gfr if none has arrived, passed
        // through DecodeAsciiText.
        ret = Asn1Codec.PemEncodingHelper.DecodeAsciiText(m_data.N);
      }
      else if (parse.y("HTMLComments"))
      {
        // The whole request, read or write, is handled by the parser's own dx.
        ret = m_data.c.dx(parse);
      }
      else if (parse.y("UseTempFile"))
      {
        if (parse.a())
          ret = ConcatProxy.K<object, object>("", (object)this.g(), '͵', '̊');
        else
          this.E(parse.B());
      }
      else if (parse.y("AttachmentEncoding"))
      {
        i = parse.y();

        if (parse.a())
          ret = ConcatProxy.K<object, object>("", (object)((RLn)m_oAttachments.r(i)).m(), ';', 'D');
        else
          ((RLn)m_oAttachments.r(i)).Q(parse.yx());
      }
      else
      {
        ret = base.dx(parse);
      }

      return (string)ret;
    }

    /* Sets the HTML source stream. */
    public void a(StreamWrapperBase fileStream)
    {
      // Setting the stream starts a reparse at once, so KY, BN and the current directory have to
      // be set beforehand.
      m_data.k = fileStream;
      parseHTMLSource();
    }

    /// <summary>
    /// Throws a ComponentCore.c coded error naming the file when RMM reports that it is not there.
    /// </summary>
    private void verifyFileExists(string filename)
    {
      if (!new RMM(filename).i())
      {
        throw new CodedException(ComponentCore.c, RvB.J<string, string, string>("File '", filename, "' does not exist.", 'Ə', 441));
      }
    }

    /* Returns a handle to the "Attachments" array. */
    public ObjectVector r()
    {
      return m_oAttachments;
    }

    /* Retrieves the specified attachment object. */
    public RLn D(int index)
    {
      // T checks the index and fills a null slot first, so the cast here always gets an RLn.
      this.T(index);
      return (RLn)m_oAttachments.i(index);
    }

    /// <summary>
    /// Valid indexes are 0 to C() - 1; anything else throws code 202, and a null slot in range gets
    /// a new RLn.
    /// </summary>
    internal void T(int index)
    {
      bool valid = index >= 0 && index < m_oAttachments.v();

      if (!valid)
      {
        throw new CodedException(202, "Invalid AttachmentIndex.");
      }

      if (m_oAttachments.i(index) == null)
      {
        m_oAttachments.f(new RLn(), index);
      }
    }

    public int C()
    {
      int ret = m_oAttachments.v();
      return ret;
    }

    // Changes the number of attachments to a specific size.
    private void setAttachmentCount(int size)
    {
      // A negative size is ignored and leaves the list unchanged.
      if (size >= 0)
      {
        m_oAttachments.P(size);
      }
    }

    public bool Z()
    {
      bool ret = m_bOverrideFilename;
      return ret;
    }

    public void O(bool aBoolean)
    {
      m_bOverrideFilename = aBoolean;
    }

    /// <summary>
    /// Example: with two attachments the count becomes 3, and slot 2 is filled through D and given
    /// fileName.
    /// </summary>
    public void y(string fileName)
    {
      setAttachmentCount(this.C() + 1);
      D(this.C() - 1).r(fileName);
    }

    /// <summary>
    /// Both lists are emptied because reparsing registers every image and HTML attachment again
    /// from the HTML.
    /// </summary>
    private void clearImages()
    {
      RXH.a<System.Collections.ArrayList>(guy, 224, 156);
      m_data.Q.Clear();
    }

    /* Parses the HTML text or the HTML file into the plain text and HTML code. */
    private void parseHTMLSource()
    {
      // Everything derived from an earlier parse is reset first: images, HTML attachments, both
      // buffers, the PRE flag and the BASE href, and the parser is reset and given bl().
      clearImages();

      m_plainText.O(0);
      m_data.v.O(0);

      /* Clear inPre tag flag. */
      m_bInPre = false;
      m_data.f = "";

      m_data.c.Fe();
      m_data.c.L(bl());

      // The input is read in chunks of up to 4096 characters, each of which goes either to the
      // parser or straight into the HTML buffer.
      char[] buffer = new char[4096];
      int count;
      object reader;

      try
      {
        // HTML text set through BB takes precedence over a stream set through a(); the stream is
        // read only while that text is empty.
        if (aR.h<string>(m_sHTMLText, 'D', '!') > 0 || m_data.k != null)
        {
          if (aR.h<string>(m_sHTMLText, 'Ƕ', 'Ɠ') > 0)
          {
            reader = new System.IO.StringReader(m_sHTMLText);
          }
          else
          {
            reader = HashtableProxy.y(m_data.k, gfz.r());
          }

          /* Read and process the HTML. */
          while ((count = TextReaderReadProxy.e<System.IO.TextReader>((System.IO.TextReader)reader, buffer, 0, buffer.Length, 'ą', 359)) > 0)
          {
            if (m_bParseHTML)
            {
              m_data.c.K(buffer, 0, count);
            }
            else
            {
              m_data.v.Rh(buffer, 0, count);
            }
          }
        }

        /* Have a file name, use that. */
        if (aR.h<string>(this.d, 'ͧ', '̂') > 0)
        {
          // A file named through BE is read after the text or stream, so its HTML is appended to
          // theirs when both are set.
          object fileStream = null;
          try
          {
            fileStream = (StreamWrapperBase)(System.IO.Stream)new RCg((System.IO.Stream)(StreamWrapperBase)new RiX(this.d));
            reader = HashtableProxy.y((StreamWrapperBase)fileStream, gfz.r());

            while ((count = TextReaderReadProxy.e<System.IO.TextReader>((System.IO.TextReader)reader, buffer, 0, buffer.Length, 'ð', 146)) > 0)
            {
              if (m_bParseHTML)
              {
                m_data.c.K(buffer, 0, count);
              }
              else
              {
                m_data.v.Rh(buffer, 0, count);
              }
            }
          }
          finally
          {
            // Errors while closing the file are ignored so that a read error reaches the catch
            // below.
            try
            {
              if (fileStream as StreamWrapperBase != null)
              {
                (fileStream as StreamWrapperBase).bF();
              }
            }
            catch (System.Exception)
            {
            }
          }
        }
      }
      catch (System.IO.IOException)
      {
        // Any IOException from reading the text, the stream or the file becomes code 305.
        throw new CodedException(305, "Cannot read file.");
      }

      // Called once, after the last chunk from every source has been fed.
      m_data.c.DZ(false);
    }

    /* Returns the specified image. No new images are added. */
    public RLa g(int index)
    {
      // BS checks the index and creates an RLa in a null slot, so the list never grows here.
      this.BS(index);
      return (RLa)guy.i(index);
    }

    /// <summary>
    /// Valid indexes are 0 to the image count - 1, and anything else throws code 202.
    /// </summary>
    internal void BS(int index)
    {
      bool valid = index >= 0 && index < guy.v();

      if (!valid)
      {
        throw new CodedException(202, "Inavlid ImageIndex.");
      }

      if (guy.i(index) == null)
      {
        guy.f(new RLa(), index);
      }
    }

    public ObjectVector Kj()
    {
      return guy;
    }

    /// <summary>
    /// Returns the rewritten HTML when parsing is on, and the raw copied HTML otherwise.
    /// </summary>
    public string Ku()
    {
      return m_data.v.B();
    }

    /// <summary>
    /// Every change of the HTML text causes a full reparse.
    /// </summary>
    public void BB(string aStr)
    {
      m_sHTMLText = aStr;
      parseHTMLSource();
    }

    public string KF()
    {
      return m_data.x;
    }

    /// <summary>
    /// An empty directory is stored as "." so that later path combining still has a base.
    /// </summary>
    public void Bl(string aStr)
    {
      if (StringEqualsProxy.Q<string, string>(aStr, "", 1004, 982))
      {
        aStr = ".";
      }
      m_data.x = aStr;
    }

    /// <summary>
    /// Paths that RjB.X accepts are returned unchanged; all others are combined with the current
    /// directory through RMM.
    /// </summary>
    private string resolveImagePath(string imagePath)
    {
      string ret;

      if (RjB.X<string>(imagePath, 28, 19))
      {
        ret = imagePath;
      }
      else
      {
        ret = new RMM(m_data.x, imagePath).Z();
      }

      return ret;
    }

    public string Kd()
    {
      return this.d;
    }

    /// <summary>
    /// After the reparse, the current directory is set to the part of the name up to and including
    /// the RMM.G separator found by Ekp.x; if the search gives -1 the part is empty and Bl turns it
    /// into ".".
    /// </summary>
    public void BE(string aStr)
    {
      this.d = TextByteUtil.H(aStr);
      parseHTMLSource();

      if (aR.h<string>(aStr, 'Ϲ', 'Μ') > 0)
      {
        Bl(TextByteUtil.Sk(aStr, 0, Ekp.x<string, string>(aStr, RMM.G, 51, 8) + 1));
      }
    }

    /// <summary>
    /// Characters accepted by Rkd.t are copied; every other character is appended as its int value,
    /// so the id depends only on the file name and the same name always gives the same id.
    /// </summary>
    private string makeContentId(string fileName)
    {
      Riw ret = new Riw();

      for (int i = 0; i < aR.h<string>(fileName, 'ƾ', 'Ǜ'); i++)
      {
        char c = RBg.m<string>(fileName, i, 'Ǝ', 'Ƃ');

        if (Rkd.t(c, 716, 'ʢ'))
        {
          ret.Fz(c);
        }
        else
        {
          ret.Fz((object)(int)c);
        }
      }

      return ret.B();
    }

    /// <summary>
    /// Returns the first entry whose S() equals the name exactly, or -1 when none matches.
    /// </summary>
    private int findImageIndex(string fileName, ObjectVector images)
    {
      for (int i = 0; i < images.v(); i++)
      {
        if (StringEqualsProxy.Q<string, string>(((RLY)images.i(i)).S(), fileName, 270, 308))
        {
          return i;
        }
      }
      return -1;
    }

    /**
     * Adds the file to the given list when it is not there yet, and returns its content id.
     */
    private string getContentId(int index, ObjectVector images, string fileName)
    {
      // The name is passed through TextByteUtil.L before the lookup, and that form is the one
      // stored in a new entry.
      fileName = TextByteUtil.L(3, fileName);

      // An index of -1 or one past the end of the list falls back to a search by name, so repeated
      // references to one file share one entry and one content id.
      if (!(index != -1 && index < images.v()))
      {
        index = findImageIndex(fileName, images);
      }

      if (index == -1)
      {
        // A new entry is typed by extension: .GIF gives image/gif, .JPG or .JPEG gives image/jpeg,
        // and anything else gives application/binary.
        string extension = MelmeTro.OdataOps.DeleteTable.t<string, string>(fileName, ".", 24, 82) >= 0 ? TextByteUtil.BI(fileName, MelmeTro.OdataOps.DeleteTable.t<string, string>(fileName, ".", 19, 89)) : "";

        if (TextByteUtil.Be(extension, ".GIF"))
        {
          ListAddProxy.R<object, System.Collections.ArrayList>(images, new RLa(fileName, makeContentId(fileName), "image/gif"), 387, 480);
        }
        else if (TextByteUtil.Be(extension, ".JPG") || TextByteUtil.Be(extension, ".JPEG"))
        {
          ListAddProxy.R<object, System.Collections.ArrayList>(images, new RLa(fileName, makeContentId(fileName), "image/jpeg"), 231, 132);
        }
        else
        {
          ListAddProxy.R<object, System.Collections.ArrayList>(images, new RLa(fileName, makeContentId(fileName), "application/binary"), 829, 862);
        }
        index = images.v() - 1;
      }

      object contentId = ((RLa)images.i(index)).B();

      // An entry without a content id gets one made from the name, and it is stored so that later
      // lookups return the same id.
      if (contentId as string == null)
      {
        RLa image = (RLa)images.i(index);
        string newId = makeContentId(fileName);
        contentId = newId;
        image.u(newId);
      }

      return contentId as string;
    }

    /// <summary>
    /// Registers into the image list, which Q embeds inline under multipart/related.
    /// </summary>
    private string getImageContentId(int index, string fileName)
    {
      return getContentId(index, guy, fileName);
    }

    /// <summary>
    /// Registers into the HTML attachment list, which Q reads from files and types by extension.
    /// </summary>
    private string getAttachmentContentId(int index, string fileName)
    {
      return getContentId(index, m_data.Q, fileName);
    }

    private string getHTMLAttachmentName(int index)
    {
      return ((RLY)m_data.Q.i(index)).S();
    }

    /* Retrieves the type of the specified HTML attachment. */
    private string getHTMLAttachmentType(int index)
    {
      // Returns null when the stored type is not a string.
      object ret = ((RLY)m_data.Q.i(index)).E();
      return ret as string;
    }

    /* Retrieves the text-only body text version of the message. */
    public string Ko()
    {
      return m_plainText.B();
    }

    /// <summary>
    /// Replaces the plain text; a null value leaves it empty.
    /// </summary>
    public void BW(string text)
    {
      m_plainText.O(0);

      if (text != null)
      {
        m_plainText.Fz(text);
      }
    }

    public bool KY()
    {
      bool ret = m_bParseHTML;
      return ret;
    }

    /// <summary>
    /// Takes effect at the next parse, which starts when a source is set through BB, a or BE.
    /// </summary>
    public void BN(bool aBoolean)
    {
      m_bParseHTML = aBoolean;
    }

    /* Combines a file path with file name. */
    private static string combinePath(string pchFilePath, string pchFileName)
    {
      // Example: base "docs" and name "img/a.gif" give "docs/img/a.gif"; an empty base or empty
      // name returns the other one unchanged.
      string ret;

      if (TextByteUtil.ca(pchFilePath))
      {
        ret = pchFileName;
      }
      else if (TextByteUtil.ca(pchFileName))
      {
        ret = pchFilePath;
      }
      else if (aR.h<string>(pchFileName, 'Ə', 'Ǫ') > 1 && RBg.m<string>(pchFileName, 1, 'Ζ', 'Κ') == ':')
      {
        // A name whose second character is ':' is returned as is, without the base.
        ret = pchFileName;
      }
      else
      {
        // A name starting with '/' or '\' loses that first character and the base is cut just
        // after the separator position that DeleteTable.t returns.
        if (Fwa.K<string, string>(pchFileName, "/", 'Γ', 976) || Fwa.K<string, string>(pchFileName, "\\", 'X', 27))
        {
          int pos = MelmeTro.OdataOps.DeleteTable.t<string, string>(pchFilePath, "/", 731, 657);

          if (pos < 0)
          {
            pos = MelmeTro.OdataOps.DeleteTable.t<string, string>(pchFilePath, "\\", 138, 192);
          }

          if (pos >= 0)
          {
            pchFilePath = TextByteUtil.Sk(pchFilePath, 0, pos + 1);
          }

          pchFileName = TextByteUtil.BI(pchFileName, 1);
        }

        // A '/' is added only when the base ends with neither '/' nor '\'.
        if (!(FRC.F<string, string>(pchFilePath, "/", 504, 450) || pchFilePath.EndsWith("\\")))
        {
          pchFilePath += "/";
        }

        ret = pchFilePath + pchFileName;
      }

      return ret;
    }

    /// <summary>
    /// Only logType, eventCode and eventType reach the handler.
    /// </summary>
    public override void lY(string logType, int eventCode, string eventType, string message)
    {
      if (m_eventHandler != null)
      {
        m_eventHandler.xd(logType, eventCode, eventType);
      }
    }

    public override void YW(int progressID, string message)
    {
      if (m_eventHandler != null)
      {
        m_eventHandler.IY(progressID, message);
      }
    }

    public override void ds(int statusCode)
    {
      if (m_eventHandler != null)
      {
        m_eventHandler.nW(statusCode);
      }
    }

    public override void cc(int index, long startIndex, byte[] buffer)
    {
      // The buffer is stored even with no handler attached, and "TransferText" in dx reads it
      // back.
      m_data.N = buffer;

      if (m_eventHandler != null)
      {
        m_eventHandler.xj(index, startIndex, gja[index].u(startIndex));
      }
    }

    public override void dh(int index)
    {
      if (m_eventHandler != null)
      {
        m_eventHandler.np(index);
      }
    }

    public override void YI(int progressID, string message)
    {
      if (m_eventHandler != null)
      {
        m_eventHandler.IR(progressID, message);
      }
    }

    /* Character data of the HTML document. */
    public void jo(string text)
    {
      // The flag starts from the last plain text character, so whitespace is also collapsed across
      // separate callbacks.
      bool lastWasSpace = false;

      if (m_plainText.k_ > 0)
      {
        char last = TextByteUtil.BN(m_plainText, m_plainText.k_ - 1);

        if (last == ' ' || last == '\n')
        {
          lastWasSpace = true;
        }
      }

      // Example outside PRE: "a  \n b" adds "a b" to the plain text, while the HTML copy keeps all
      // four whitespace characters.
      for (int i = 0; i < aR.h<string>(text, '̔', 'ͱ'); i++)
      {
        char c = RBg.m<string>(text, i, 'γ', 'ο');

        switch (c)
        {
          case '\t':
          case '\n':
          case '\r':
          case ' ':
            m_data.v.Fz(c);

            if (m_bInPre)
            {
              m_plainText.Fz(c);
            }
            else
            {
              if (lastWasSpace)
              {
                // Leaves the switch without writing, so a run of whitespace becomes a single space
                // in the plain text.
                break;
              }
              m_plainText.Fz(' ');
            }
            lastWasSpace = true;
            break;
          // The entity markers become literal characters in the plain text and are written back as
          // entities in the HTML copy.
          case LT_CHAR:
            m_plainText.Fz('<');
            lastWasSpace = false;
            m_data.v.Fz("&lt;");
            break;
          case GT_CHAR:
            m_plainText.Fz('>');
            lastWasSpace = false;
            m_data.v.Fz("&gt;");
            break;
          case AMP_CHAR:
            m_plainText.Fz('&');
            lastWasSpace = false;
            m_data.v.Fz("&amp;");
            break;
          case NBSP_CHAR:
            m_plainText.Fz(' ');
            lastWasSpace = true;
            m_data.v.Fz("");
            break;
          case QUOT_CHAR:
            m_plainText.Fz('"');
            lastWasSpace = false;
            m_data.v.Fz("&quot;");
            break;
          default:
            m_plainText.Fz(c);
            lastWasSpace = false;
            m_data.v.Fz(c);
            break;
        }
      }
    }

    public void Yj(string sName, string sValue)
    {
    }

    public void jG(string sData)
    {
    }

    /// <summary>
    /// Makes sure a space or newline separates this text from what came before in the plain text;
    /// the text itself is written only to the HTML copy.
    /// </summary>
    public void jd(string text)
    {
      if (m_plainText.k_ > 0)
      {
        char last = TextByteUtil.BN(m_plainText, m_plainText.k_ - 1);

        if (last != ' ' && last != '\n')
        {
          m_plainText.Fz(' ');
        }
      }

      m_data.v.Fz(text);
    }

    /* Resolves the entities that need special handling. */
    public void YG(string sEntity, string[] result)
    {
      // Only these five entities get a marker in result[0]; for any other name the slot is left
      // unchanged.
      if (TextByteUtil.Be(sEntity, "lt"))
      {
        result[0] = ConcatProxy.K<object, object>("", (object)LT_CHAR, 'ſ', 'Ā');
      }
      else if (TextByteUtil.Be(sEntity, "gt"))
      {
        result[0] = ConcatProxy.K<object, object>("", (object)GT_CHAR, '\u0002', '}');
      }
      else if (TextByteUtil.Be(sEntity, "amp"))
      {
        result[0] = ConcatProxy.K<object, object>("", (object)AMP_CHAR, '»', 'Ä');
      }
      else if (TextByteUtil.Be(sEntity, "nbsp"))
      {
        result[0] = ConcatProxy.K<object, object>("", (object)NBSP_CHAR, 'ʷ', 'ˈ');
      }
      else if (TextByteUtil.Be(sEntity, "quot"))
      {
        result[0] = string.Concat((object)"", (object)QUOT_CHAR);
      }
    }

    /* Start of an HTML element. */
    public void lW(string sNamespace, string sLocalName, string sName, bool isEmptyElement)
    {
      // Each element is rebuilt in the HTML copy with its attributes, rewriting local references
      // on the way.
      m_data.v.Fz("<").Fz(sName);

      bool isImg = TextByteUtil.Be(sName, "IMG");
      bool isLink = TextByteUtil.Be(sName, "LINK");
      bool isBody = TextByteUtil.Be(sName, "BODY");
      bool isBase = TextByteUtil.Be(sName, "BASE");

      /* Set the flag to keep pre-formated text characters. */
      if (TextByteUtil.Be(sName, "PRE"))
      {
        // PRE is noted before the attributes are written, and lU clears the flag at the matching
        // end tag.
        m_bInPre = true;
      }

      for (int i = 0; i < m_data.c.elementAttributes.v(); i++)
      {
        Rak attribute = (Rak)m_data.c.elementAttributes.i(i);
        string attrName = attribute.y() as string;
        string attrValue = attribute.C() as string;

        if (Fwa.K<string, string>(Http2ConnectionState.T<string>(attrValue, 607, 'ɸ'), "file:///", 'ǿ', 444))
        {
          attrValue = TextByteUtil.BI(attrValue, 8);
        }

        // The attribute name is always written; the equals sign and value follow only when the
        // value is non-empty.
        m_data.v.Fz(TwoPartConcatProxy.B<string, string>(" ", attrName, '-', 61));

        if (aR.h<string>(attrValue, 'ʢ', 'ˇ') > 0)
        {
          bool isAbsolute = MelmeTro.OdataOps.DeleteTable.t<string, string>(attrValue, "://", 575, 629) >= 0;

          if (!(isAbsolute || TextByteUtil.ca(m_data.f) || Fwa.K<string, string>(attrValue, "data:", 'Ʀ', 485)))
          {
            isAbsolute = MelmeTro.OdataOps.DeleteTable.t<string, string>(m_data.f, "://", 161, 235) >= 0;
          }

          /* Test for quote. */
          char quote = MelmeTro.OdataOps.DeleteTable.t<string, string>(attrValue, "\"", 752, 698) > 0 ? '\'' : '"';

          // The value is wrapped in single quotes when DeleteTable.t finds a double quote at a
          // position above 0, and in double quotes otherwise.
          m_data.v.Fz(ConcatProxy.K<object, object>("=", (object)quote, 'Ĭ', 'œ'));

          // A relative IMG SRC becomes a cid: reference to an image registered under the path
          // combined with the BASE href, while "data:" values stay as they are; a relative LINK
          // HREF not starting with '/' becomes a cid: reference to an HTML attachment.
          if (isImg && !isAbsolute && TextByteUtil.Be(attrName, "SRC"))
          {
            /* Image source update. */
            if (Fwa.K<string, string>(attrValue, "data:", '͑', 786))
            {
              m_data.v.Fz(attrValue);
            }
            else
            {
              m_data.v.Fz(TwoPartConcatProxy.B<string, string>("cid:", getImageContentId(-1, combinePath(m_data.f, attrValue)), 'ǚ', 458));
            }
          }
          else if (isLink && !isAbsolute && TextByteUtil.Be(attrName, "HREF") && RBg.m<string>(attrValue, 0, 'ϭ', 'ϡ') != '/')
          {
            /* Linked file update. */
            m_data.v.Fz(TwoPartConcatProxy.B<string, string>("cid:", getAttachmentContentId(-1, combinePath(m_data.f, attrValue)), 'j', 122));
          }
          else if (isBody && !isAbsolute && TextByteUtil.Be(attrName, "BACKGROUND"))
          {
            /* Background image source update. */
            if (this.isImageFile(attrValue))
            {
              // A relative BODY BACKGROUND is registered as an image when isImageFile accepts its
              // extension, and as an HTML attachment otherwise.
              m_data.v.Fz(TwoPartConcatProxy.B<string, string>("cid:", getImageContentId(-1, combinePath(m_data.f, attrValue)), '½', 173));
            }
            else
            {
              m_data.v.Fz(TwoPartConcatProxy.B<string, string>("cid:", getAttachmentContentId(-1, combinePath(m_data.f, attrValue)), 'ψ', 984));
            }
          }
          else if (isBase && TextByteUtil.Be(attrName, "HREF"))
          {
            /* Base URL update. */
            m_data.f = attrValue;
            // The BASE href applies only to attributes parsed after this element.
            m_data.v.Fz(attrValue);
          }
          else
          {
            // Any other value is copied character by character, with the entity markers turned
            // back into entities.
            char[] chars = (char[])MelmeTro.AppOps.WebEnd.j<string>(attrValue, 208, 129);

            for (int n = 0; n < chars.Length; n++)
            {
              switch (chars[n])
              {
                case LT_CHAR:
                  m_data.v.Fz("&lt;");
                  break;
                case GT_CHAR:
                  m_data.v.Fz("&gt;");
                  break;
                case AMP_CHAR:
                  m_data.v.Fz("&amp;");
                  break;
                case NBSP_CHAR:
                  m_data.v.Fz("");
                  break;
                case QUOT_CHAR:
                  m_data.v.Fz("&quot;");
                  break;
                default:
                  m_data.v.Fz(chars[n]);
                  break;
              }
            }
          }

          // Closes the value with the quote character chosen for it.
          m_data.v.Fz(quote);
        }
      }

      m_data.v.Fz(">");

      /* Process if we are at paragraph marker. */
      if (TextByteUtil.Be(sName, "P"))
      {
        // A paragraph start adds a blank line to the plain text.
        m_plainText.Fz("\r\n\r\n");
      }
      else if (TextByteUtil.Be(sName, "BR") || TextByteUtil.Be(sName, "LI") || TextByteUtil.Be(sName, "DT") || TextByteUtil.Be(sName, "DD") || TextByteUtil.Be(sName, "UL") || TextByteUtil.Be(sName, "H1") || TextByteUtil.Be(sName, "H2") || TextByteUtil.Be(sName, "H3") || TextByteUtil.Be(sName, "H4") || TextByteUtil.Be(sName, "H5") || TextByteUtil.Be(sName, "H6") || TextByteUtil.Be(sName, "H7") || TextByteUtil.Be(sName, "H8") || TextByteUtil.Be(sName, "H9") || TextByteUtil.Be(sName, "DIV") || TextByteUtil.Be(sName, "OL") || TextByteUtil.Be(sName, "TR"))
      {
        // Line breaks, list and definition items, headings, DIV and table rows each add a line
        // break to the plain text.
        m_plainText.Fz("\r\n");
      }

      /* Indent table cells and list items. */
      if (TextByteUtil.Be(sName, "TD") || TextByteUtil.Be(sName, "TH") || TextByteUtil.Be(sName, "LI") || TextByteUtil.Be(sName, "DT") || TextByteUtil.Be(sName, "DD"))
      {
        // Table cells and list or definition items get a two-space indent; LI, DT and DD also get
        // the line break above.
        m_plainText.Fz("  ");
      }
    }

    /* End of an HTML element. */
    public void lU(string sNamespace, string sLocalName, string sName, bool isEmptyElement)
    {
      /* Set the flag to no longer keep pre-formated text characters. */
      if (TextByteUtil.Be(sName, "PRE"))
      {
        // Clearing the flag here means any PRE end tag ends verbatim whitespace, even inside
        // nested PRE elements.
        m_bInPre = false;
      }

      // Elements written in empty form get no end tag in the HTML copy.
      if (!isEmptyElement)
      {
        m_data.v.Fz(RvB.J<string, string, string>("</", sName, ">", '\u001B', 45));
      }
    }

    /// <summary>
    /// Processing instructions, comments and declarations are copied to the HTML copy only and add
    /// nothing to the plain text.
    /// </summary>
    public void jb(string sData)
    {
      m_data.v.Fz(RvB.J<string, string, string>("<?", sData, ">", 'Ś', 364));
    }

    public void jq(string comment)
    {
      m_data.v.Fz(RvB.J<string, string, string>("<!--", comment, "-->", 'ī', 285));
    }

    public void Yd(string tagName, string condition)
    {
      // Names starting with "if" after Http2ConnectionState.T, or equal to "endif", are written in
      // the "<![if ...]>" conditional form; other names are written with their content in
      // brackets.
      if (Fwa.K<string, string>(Http2ConnectionState.T<string>(tagName, 308, 'ē'), "if", 'U', 22) || TextByteUtil.Be(tagName, "endif"))
      {
        m_data.v.Fz(RvB.J<string, string, string>("<![", tagName, "]>", 'ɧ', 593));
      }
      else
      {
        m_data.v.Fz("<![ " + tagName + " [" + condition + "]]>");
      }
    }

    public void jj(string dtDecl)
    {
      m_data.v.Fz(RvB.J<string, string, string>("<!", dtDecl, ">", 'ȕ', 547));
    }

    private bool isImageFile(string file)
    {
      // The name is passed through Http2ConnectionState.T and SE.V before its extension is
      // checked.
      file = SE.V<string>(Http2ConnectionState.T<string>(file, 296, 'ď'), 54, 6);

      bool ret;
      // Only the endings .jpg, .bmp, .png, .gif and .jpeg count as images.
      bool notImage = !FRC.F<string, string>(file, ".jpg", 827, 769) && !FRC.F<string, string>(file, ".bmp", 127, 69) && !FRC.F<string, string>(file, ".png", 261, 319) && !FRC.F<string, string>(file, ".gif", 263, 317) && !file.EndsWith(".jpeg");

      if (!notImage)
      {
        ret = true;
      }
      else
      {
        ret = false;
      }

      return ret;
    }

    /// <summary>
    /// Returns the subdirectories of path that match searchPattern from Directory.GetDirectories;
    /// both type arguments must be strings at run time, or the casts throw.
    /// </summary>
    internal static string[] F<T0, T1>(T0 path, T1 searchPattern, short key1, short key2) where T0 : class where T1 : class
    {
      return System.IO.Directory.GetDirectories((string)(object)path, (string)(object)searchPattern);
    }
  }
}
