/*
 * Reports metadata through three engine operations: which operations exist, the usage info of one
 * operation, and which profile attributes operations reference. ListOperations collects cache
 * entries from an operation cache, from supplied connector info, or by scanning an assembly, and
 * passes each through PushOpInfo, which filters by name and connector and pushes one item per
 * match. GetInfo resolves one named operation by trying, in order, an info object already stored
 * in the context, an embedded resource, a database row, the operation cache or an assembly, then a
 * script file. GetProfile loads every profile attribute and then calls mirorelListOperations with
 * listsource=true, passing itself as the callback object. Its FireItem reads the mirorel:source,
 * connector and shortname attributes that ListOperations outputs, so both classes must keep those
 * output names in step.
 */
namespace MelmeTro.BeldeVio {
  using System;
  using System.IO;
  using System.Collections;
  using System.Configuration;
  using System.Data.Common;
  using System.Reflection;
  using MelmeTro;
  using Ciphers;

    /// <summary>
    /// Lists operations. Exec picks the source of cache entries, and PushOpInfo decides which of
    /// them become result items.
    /// </summary>
    public class ListOperations : MIRORELOperation {
      /// <summary>
      /// Set by Exec from whether the listsource input is present, and read by PushOpInfo to decide
      /// whether mirorel:source is output. It must be assigned before any PushOpInfo call.
      /// </summary>
      bool ls = false;

      /// <summary>
      /// Emits one result item for a cache entry when its name matches namePat and its connector
      /// matches modPat. Entries that fail either test produce no output at all.
      /// </summary>
      void PushOpInfo(MIRORELContext ctx,
                      CacheEntry opDetail,
                      string namePat,
                      string modPat) {
        // Stays empty when FullName has no dot. For example, "MelmeTro.Text.Split" yields
        // connector "MelmeTro.Text", while "Split" yields "".
        string connector = "";

        if (opDetail.FullName.IndexOf('.') != -1) {
          // the connector is the namespace (before the last .)
          connector = opDetail.FullName.Substring(0, opDetail.FullName.LastIndexOf('.'));
        }

        // Both groups must hold: the full or short name matches namePat, and the connector matches
        // modPat directly or in one of two prefixed forms. Those forms compare the connector
        // against "MelmeTro." + modPat, and against the same with "ops" appended, after passing
        // both sides through TransformValue.
        if ((StringUtil.AreEqualNormalized(opDetail.FullName, namePat) || StringUtil.AreEqualNormalized(opDetail.ShortName, namePat)) &&
            (StringUtil.AreEqualNormalized(connector, modPat) ||
               ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(connector, 105, 115), "MelmeTro." + CsvWriter.TransformValue<string>(modPat, 131, 153), 967, 953) ||
               ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(connector, 570, 544), "MelmeTro." + CsvWriter.TransformValue<string>(modPat, 589, 599) + "ops", 688, 718))) {
          OperationInfo xi =
             new OperationInfo(opDetail.FullName);
          // Location is parsed as the operation's info text. In the assembly path of Exec it holds
          // the FormatterTypeInfo description.
          xi.LoadFromText(opDetail.Location);
          ctx.SetOutput("mirorel:name", opDetail.FullName);
          ctx.SetOutput("mirorel:shortname", opDetail.ShortName);
          ctx.SetOutput("mirorel:description", xi.GetDescription());
          ctx.SetOutput("mirorel:connector", connector);
          ctx.SetOutput("mirorel:library", opDetail.Key);
          // When listinfo parses as true, mirorel:info also carries the result of
          // AssemblyUtil.GetRequestName for the parsed info.
          if (LegacyBlockCipher.ParseBooleanArg<string>(ctx.GetInput("listinfo"), 161, '\u0096')) {
            // list the entire info of the operation
            string linfo = AssemblyUtil.GetRequestName(xi);
            ctx.SetOutput("mirorel:info", linfo);
          }
          if (this.ls) {
            // if source is required get it
            string sources = "";
            // Joins each input's non-empty RootPath, each with a leading space. Inputs with
            // RootPath "user", "" and "region" give " user region". GetProfile.FireItem later
            // splits this string back into tokens.
            for (int n = 0; n < xi.Inputs.GetCount(); n++) {
              string mySource =
                       ((BuildOptions)xi.Inputs.Get(n)).RootPath;
              if (mySource != "") {
                sources += " " + mySource;
              }
            }
            ctx.SetOutput("mirorel:source", sources);
          }
          // Pushes the item for this entry, labelled "Operation: " plus the short name and
          // carrying the description.
          ctx.PushItem("Operation: " + opDetail.ShortName,
            xi.GetDescription());
        }
      }

      // End PushInfo

      public void Exec(MIRORELContext ctx) {
        // The cast requires the context to be a MirorelCallContext; any other implementation
        // throws InvalidCastException here.
        FeedContext engCtx =
                         ((MirorelCallContext)ctx).GetUnderlyingContext();
        string namePat = ctx.GetInput("mask");
        string connector =
             ctx.GetInput("connector");
        string assemblyn = ctx.GetInput("assembly");
        string sinfo = ctx.GetInput("connector_info");
        string finfo =
          ctx.MapPath(ctx.GetInput("info_file"));
        // Only null is tested, so any value for listsource, even "false", turns source listing on.
        this.ls =
           (ctx.GetInput("listsource") !=
                                      null);

        string tabName = engCtx.OutputOptions.cnw;

        // Exactly one source is used. With no assembly, connector_info or info_file, the
        // engine-wide operation cache is read.
        if (assemblyn == null &&
            sinfo == null && finfo == null) {
          // get List of operations for all the connectors
          OpCache tcache;
          tcache = new OpCache(null,
               engCtx.GetEngine(),
               engCtx.Runtime,
               engCtx.OutputOptions.cnw);

          // When the cache cannot be loaded from memory, it is generated and stored there so later
          // calls can reuse it.
          if (!tcache.updateFromMem()) {
            tcache.generateCache();
            tcache.cacheToMem();
          }

          foreach (string opname in tcache.olist.Keys) {
            CacheEntry opDetail = (CacheEntry)tcache.olist[opname];
            this.PushOpInfo(ctx,
                            opDetail,
                            namePat,
                            connector);
          }
        }
        else {
          // connector_info wins over info_file when both are given. The cache is built without an
          // engine because its entries come only from the supplied text or file.
          if (sinfo != null || finfo != null) {
            OpCache tcache;
            tcache = new OpCache(null, null,
                                 engCtx.Runtime,
                                 engCtx.OutputOptions.cnw);

            if (sinfo != null)
              tcache.updateFromString(sinfo);
            else tcache.updateFromFile(finfo);

            foreach (string opname in tcache.olist.Keys) {
              CacheEntry opDetail = (CacheEntry)tcache.olist[opname];
              this.PushOpInfo(ctx,
                              opDetail,
                              namePat,
                              connector);
            }
          }
          else {
            // The scanner is built from the name resolved by AssemblyNameResolver.f, while
            // GetAssembly receives the raw assembly input.
            string aname =
              AssemblyNameResolver.f<string>(assemblyn, 360, 'ğ');
            AssemblyScanner ssm = new AssemblyScanner(aname,
                              engCtx.Runtime);
            AssemblyProbeResult sres = ssm.GetAssembly(assemblyn);

            int nw = 0;
            // Each FormatterTypeInfo becomes a temporary CacheEntry: TypeName as the full name,
            // Namespace as the short name, and the description as Location. These entries then go
            // through the same filtering as cached ones.
            foreach (FormatterTypeInfo fop in sres.E(1)) {
              CacheEntry opDetail = new CacheEntry();
              opDetail.FullName = fop.TypeName;
              opDetail.ShortName = fop.Namespace;
              opDetail.Location = fop.GetDescription();
              opDetail.Key = ItemCallbackForwarder.GetAssemblyName<Assembly>(sres.I, 814, 861);
              this.PushOpInfo(ctx, opDetail,
                              namePat, connector);
              ++nw;
            }
          }
        }
      }

      /// <summary>
      /// Returns the info XML that describes this operation's inputs and outputs to callers.
      /// </summary>
      public string Info() {
        string xi = "\r\n\t\t\t\t<mirorel:info desc='Lists the operations available to the engine or in the specified assembly.' treatas='list'>" +
          AssemblyUtil.MirorelNamespaceDecl +
          "\r\n                    <input name=mask desc='To select the operations listed based on name.' default='*' />" +
          "\r\n                    <input name=connector desc='To select the operations listed based on connector.' default='*' />" +
          "\r\n                    <input name=connector_info desc='The complete info of a connector.' style='multi-line'/>" +
          "\r\n                    <input name=info_file desc='The file from which to read the info.'/>" +
          "\r\n                    <input name=listinfo desc='To optionally list the entire info of the operation.' default='false' value='false, true'/>" +
          "\r\n        \t\t\t\t\t  <output name=mirorel:name desc='The name of the operation.'/>" +
          "\r\n        \t\t\t\t\t  <output name=mirorel:description desc='Brief description of what the operation does.'/>" +
          "\r\n        \t\t\t\t\t  <output name=mirorel:shortName desc='The alias of the operation.'/>" +
          "\r\n                    <output name=mirorel:connector desc='The name of the connector.'/>" +
          "\r\n                    <output name=mirorel:library desc='The library that contains this operation.'/>" +
          "\r\n                    <output name=mirorel:info desc='Info of the operation.'/>" +
          "\r\n\t\t\t\t</mirorel:info>";
        return xi;
      }
    } // End of ListOperations

    /// <summary>
    /// Writes the usage information of one operation to the engine context, resolving where that
    /// information comes from in a fixed order of sources.
    /// </summary>
    public class GetInfo : MIRORELOperation {
      public void Exec(MIRORELContext ctx) {
        bool isResource = false;
        FeedContext engCtx =
                         ((MirorelCallContext)ctx).GetUnderlyingContext();
        // Defaults to the summary view. It changes only when the type input matches input, output
        // or namespace, so any other value or an absent input keeps the summary.
        int type = OperationInfo.SummaryType;
        CacheEntry minfo = null;

        string op = ctx.GetInput("name");
        // An OperationInfo stored under "info:" plus the name takes priority over every other
        // source and is written out unchanged.
        if (ctx.GetObject("info:" + op) != null) {
          // the info has already been pushed
          // for the op - now mirror it
          OperationInfo pi =
            (OperationInfo)ctx.GetObject("info:" +
                                     op);
          pi.WriteResponse(engCtx);
        }
        else {
          // get all the pertinent info form the context
          string itype = ctx.GetInput("type");
          string asname = ctx.GetInput("assembly");
          string iname  = op;
          string info_xml = ctx.GetInput("info_xml");
          string info_file =
              ctx.MapPath(ctx.GetInput("info_file"));

          if (ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(itype, 74, 80),
                   "input", 264, 374)) {
            type = OperationInfo.InputType;
          }
          else if (ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(itype, 811, 817),
                        "output", 954, 964)) {
            type = OperationInfo.OutputType;
          }
          else if (ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(itype, 70, 92),
                        "namespace", 762, 644)) {
            type = OperationInfo.NamespaceType;
          }

          // isResource stays false unless TryParseFlag sets it from the isresource input.
          ListOperations.TryParseFlag<string>(ctx.GetInput("isresource"), ref isResource, 623, 'ɹ');
          if (isResource) {
            // user wants to get the info for
            // a resource
            Assembly rbun = TextHelpers.GetExecutingAssembly(951, 932);
            try {
              StreamReader sresrdr =
                 new
                 StreamReader(ObjectIds.GetManifestResourceStream<Assembly, string>(rbun,
                                  op, 'ī', 'ŷ'));
              // The catch below also catches this exception. Any failure while opening, reading or
              // parsing the resource therefore surfaces as getinfo:invalid_resource with the same
              // message.
              if (sresrdr == null) {
                throw new
                      MIRORELException("getinfo:" +
                                   "invalid_" +
                                   "resource",
                                   "The resource '" +
                                   op +
                                   "'" +
                                   " was not " +
                                   "found or " +
                                   "it has " +
                                   "syntactical "
                                   + "errors.");
              }

              // The text obtained through ReaderService.Y is parsed as a script under the
              // operation's name, and the reader is closed before parsing.
              string sinfo = ReaderService.Y<TextReader>(sresrdr, '\u030E', 836);
              DsaRawKey.CloseReader<TextReader>(sresrdr, 1020, 1001);
              ScriptFeedParser re = new ScriptFeedParser(null);
              re.ParseScript(null,
                   op,
                   sinfo,
                   null,
                   null);
              OperationInfo xi =
                re.Document.Y();
              // Only the mask filter is applied here; the type chosen above is not assigned on
              // this path.
              xi.NameFilter = ctx.GetInput("mask");
              xi.WriteResponse(engCtx);
            }
            catch {
              throw new
                    MIRORELException("getinfo:" +
                                 "invalid_" +
                                 "resource",
                            "The resource '" +
                                   op +
                                   "'" +
                                   " was not " +
                                   "found or " +
                                   "it has " +
                                   "syntactical "
                                   + "errors.");
            }
          }
          else {
            if (op.StartsWith("database://")) {
              // the script is stored in the application database
              ConnectionStringSettings settings =
                ConfigurationManager.ConnectionStrings["AppDb"];
              if (settings == null ||
                  String.IsNullOrEmpty(settings.ConnectionString)) {
                throw new Exception("No connection string found.");
              }
              DbProviderFactory factory =
                DbProviderFactories.GetFactory(settings.ProviderName);
              if (factory == null) {
                throw new Exception("Unable to load the specified provider.");
              }
              DbConnection conn = factory.CreateConnection();
              conn.ConnectionString = settings.ConnectionString;
              conn.Open();
              try {
                DbCommand cmd = conn.CreateCommand();
                DbParameter param = cmd.CreateParameter();
                param.ParameterName = "p1";
                // The name is bound as parameter p1 rather than spliced into the SQL text.
                param.Value = op.Substring("database://".Length);
                cmd.Parameters.Add(param);
                cmd.CommandText = "SELECT * FROM APP_SCRIPTS WHERE name=@p1";
                DbDataReader reader = cmd.ExecuteReader();
                if (reader != null) {
                  try {
                    if (reader.Read()) {
                      ScriptFeedParser dbParser = new ScriptFeedParser(null);
                      dbParser.ParseScript(null,
                           op,
                           Convert.ToString(reader["script"]),
                           null,
                           null);
                      OperationInfo dbInfo =
                        dbParser.Document.Y();
                      dbInfo.NameFilter = ctx.GetInput("mask");
                      dbInfo.WriteResponse(engCtx);
                      conn.Close();
                      return;
                    }
                  }
                  finally {
                    reader.Close();
                  }
                }
              }
              finally {
                conn.Close();
              }
            }

            string table =
                        engCtx.OutputOptions.cnw;
            // A non-empty info_xml skips every lookup and goes straight to LoadFromText below,
            // keeping the operation name as the info name.
            if (String.IsNullOrEmpty(info_xml)) {
              OpCache nembrief = null;

              // Without an assembly input, the name is looked up in a cache. That is either a
              // private cache filled from info_file or the shared engine cache, which is loaded or
              // generated as in ListOperations.
              if (asname == null) {
                if (!String.IsNullOrEmpty(info_file)) {
                  // one time usage - create own cache
                  // and avoid filling the global
                  // cache table
                  nembrief = new OpCache();
                  nembrief.updateFromFile(info_file);
                }
                else {
                  // serve from the cache
                  nembrief = new OpCache(null,
                            engCtx.GetEngine(),
                            engCtx.Runtime,
                            engCtx.OutputOptions.cnw);
                  if (!nembrief.updateFromMem()) {
                    nembrief.generateCache();
                    nembrief.cacheToMem();
                  }
                }
                // ToCallableName may rewrite the name, and a null result keeps it unchanged. The
                // lookup then tries the prefixed key first: "Split" is searched as
                // "MelmeTro.Split" and then as "Split".
                string kminus =
                      StringUtil.ToCallableName(op);
                if (kminus != null) {
                  op = kminus;
                }
                minfo = (CacheEntry)
                  nembrief.olist["MelmeTro." + op];
                if (minfo == null) {
                  minfo = (CacheEntry)
                nembrief.olist[op];
                }
              }
              else {
                // get info from assembly
                string aname =
                  AssemblyNameResolver.f<string>(asname, 460, 'ƻ');
                AssemblyScanner ssm = new AssemblyScanner(aname,
                                  engCtx.Runtime);
                // The found type is instantiated through its parameterless constructor, and its
                // Info method is invoked by reflection, with the result cast to string. If the
                // type lacks either member, an exception propagates out of Exec.
                ResolvedMethod myop = ssm.FindType(op,1);
                if (myop != null) {
                  if (myop.TargetType != null) {
                    minfo = new CacheEntry();
                    minfo.FullName = DataFrame.GetTypeName<Type>(myop.TargetType, 549, 577);
                    minfo.ShortName =
                    StringUtil.ResolveFormatterName(DataFrame.GetTypeName<Type>(myop.TargetType, 433, 469), 1);

                    object xc_main =
                           Activator.CreateInstance(
                              myop.TargetType);
                    minfo.Location =
               (string)
                     myop.TargetType.GetMethod("Info").
                                 Invoke(xc_main,
                                        null);
                    // The library key is the assembly's file name in lower case, matching how the
                    // cache entries are keyed.
                    minfo.Key =
                  Path.GetFileName(
                      myop.TargetType.Assembly.Location).
                                     ToLower();
                  }
                }
              }
              // When no cache or assembly entry exists, the name is treated as a script path
              // mapped through the context. Load failures are rethrown as mirorel:getinfo with the
              // original message appended.
              if (minfo == null) {
                // the op is not in the repository,
                // so treat it as a script
                ScriptFeedParser p9 = null;
                try {
                  p9 = new ScriptFeedParser(
                               ctx.MapPath(op));
                  p9.LoadScriptFile();
                }
                catch (Exception ex) {
                  throw new
                    MIRORELException("mirorel:" +
                                 "getinfo",
                                 "Could not" +
                                 " get the " +
                                 "Info for " +
                                 "the script" +
                                 " '" + op +
                                 "' because" +
                                 " of the " +
                                 "following " +
                                 "error. " +
                                 ex.Message);
                }
                // end try

                if (p9 != null &&
                    p9.Document != null) {
                  OperationInfo xi =
                      p9.Document.Y();
                  // A script without its own info gets a default one named after the script's file
                  // name, with default usage turned on.
                  if (xi == null) {
                    xi = new
                      OperationInfo(StringUtil.GetFileName(ctx.MapPath(op)));
                    xi.UseDefaultUsage = true;
                  }
                  xi.OperationType = type;
                  xi.NameFilter = ctx.GetInput("mask");
                  xi.WriteResponse(engCtx);
                  return;
                }
                else {
                  throw new
                    MIRORELException("getinfo:" +
                                 "invalid_" +
                                 "script",
                                 "The script" +
                                 " '" + op +
                                 "' was " +
                                 "not found" +
                                 " or it has" +
                                 " syntactical" +
                                 " errors.");
                }
              }
              else {
                // mirror the
                // information pulled
                iname = minfo.Key;

                info_xml = minfo.Location;
              }
            }
            // Reached both when info_xml was supplied and when a cache or assembly entry was
            // found. Both paths apply the chosen type and the mask before writing.
            OperationInfo oi =
                new OperationInfo(iname);
            oi.OperationType = type;
            oi.NameFilter = ctx.GetInput("mask");
            oi.LoadFromText(info_xml);
            oi.WriteResponse(engCtx);
          }
        }
      }

      /// <summary>
      /// Returns the info XML that documents GetInfo's inputs and output fields.
      /// </summary>
      public string Info() {
        string topic =
     "Gets the usage information for an operation.";

        string t1 = "\r\n\t\t\t\t<mirorel:info desc='" + topic + "' treatas='list'>" +
          AssemblyUtil.InfoNamespaceDecl +
          "\r\n\t\t\t\t\t<input name=name desc='Name of the operation.' required='true'/>" +
          "\r\n                    <input name=info_xml desc='If info_xml is specified the operation simply generates a feed out of it.' default='' style='multi-line'/>" +
          "\r\n                    <input name=info_file desc='If info_file (contains info of the entire connector) is specified the named operation is searched and its info is retrieved.'/>" +
          "\r\n                    <input name=type desc='The type of attributes to list.' default=all value='all, input, output, namespace'/>" +
          "\r\n                    <input name=mask desc='List only the attributes whose name matches to the specified mask.' default='*'/>" +
          "\r\n\t\t\t\t\t      <input name=assembly desc='The name of the assembly to probe for the specified operation.'/>" +
          "\r\n                    <output name=name desc='The name of the input or output attribute.'/>" +
          "\r\n                    <output name=type desc='The type of the attribute - input or output.'/>" +
          "\r\n                    <output name=description desc='Brief text describing the attribute.'/>" +
          "\r\n                    <output name=source desc='An optional profile element from which the input value may be read.'/>" +
          "\r\n                    <output name=required desc='If the attribute is required or not - only for input attributes.'/>" +
          "\r\n                    <output name=default desc='The default for an input attribute if specified.'/>" +
          "\r\n                    <output name=group desc='The group to which an attribute belongs. Useful for grouping a set of input attributes.'/>" +
          "\r\n                    <output name=value# desc='The values that an attribute will accept. It is specified only for attributes that are an enumeration.'/>" +
          "\r\n                    <output name=style desc='The preferred display style for an input attribute. This is to help in designing forms based on inputs to the operation.'/>" +
          "\r\n                    <output name=ns desc='The namespace the output attribute belongs to.'/>" +
          "\r\n\t\t\t\t</mirorel:info>";
        return t1;
      }
    } // End of GetInfo

    /// <summary>
    /// Lists profile attributes together with the connectors and operations that reference them. It
    /// acts as its own callback for the nested listing call.
    /// </summary>
    public class GetProfile : MIRORELOperation,
                              MIRORELCallback {
      /// <summary>
      /// Profile attributes keyed by name. Exec rebuilds this list on each run, and FireItem adds
      /// references to it.
      /// </summary>
      SortedList hpush =
                 new SortedList();
      /// <summary>
      /// Attributes referenced by operations but absent from the profile. Exec does not clear it,
      /// so entries persist across Exec calls on the same instance.
      /// </summary>
      SortedList hmiss = new SortedList();

      /// <summary>
      /// Returns the info XML for GetProfile's mask and source inputs and its outputs.
      /// </summary>
      public string Info() {
        string t1 = "\r\n\t\t\t\t<mirorel:info desc='Shows the attributes held in the profile.'>\r\n                     " +
          AssemblyUtil.MirorelNamespaceDecl +
          "\r\n\t\t\t\t\t<input name=mask desc='The pattern to use to filter profile attributes.' default='*'/>" +
          "\r\n                    <input name=source desc='The profile to be listed. Options are set and missing.' default='set'/>" +
          "\r\n\t\t\t\t\t<output name=name desc='The name of the profile attribute.'/>" +
          "\r\n                    <output name=value desc='The current value of the profile attribute.'/>" +
          "\r\n                    <output name=connector# desc='The connectors that use this profile entry.'/>" +
          "\r\n                    <output name=operation# desc='The operations that use this profile entry.'/>" +
          "\r\n\t\t\t\t</mirorel:info>";
        return t1;
      }
      /// <summary>
      /// Fills hpush from the profile, runs the operation listing so FireItem can attach
      /// references, then outputs the filtered entries.
      /// </summary>
      public void Exec(MIRORELContext ctx) {
        FeedContext engCtx =
                         ((MirorelCallContext)ctx).GetUnderlyingContext();
        string namePat = ctx.GetInput("mask");
        string source =
            ctx.GetInput("source");
        // The profile store is found by ProfileProvider.ProfileStoreKey. Each key returned by
        // globprofile.U("*") becomes a ProfileEntry whose value is globprofile.H for that key.
        AnnotationSource globprofile =
                 engCtx.LookupItem(ProfileProvider.ProfileStoreKey);
        hpush = new SortedList();
        ObjectList profileKeys = globprofile.U("*");
        for (int i = 0; i < profileKeys.GetCount(); i++) {
          ProfileEntry xi = new ProfileEntry();
          string k = (string)profileKeys.Get(i);
          xi.name = k;
          xi.value = globprofile.H(k);
          OptionalExtensionSequence.AddEntry<object, SortedList, object>(hpush,
              k,
              xi, 324, 299);
        }

        // see what all the profile elements
        // are used by and mirror that
        // information in the hashmap and
        // output modulename, op shortname
        ctx.Call("mirorelListOperations?" +
                 "listsource=true",
                 null, this, null);

        // With source "missing", only attributes referenced but absent from the profile are
        // output. Any other value, including the default "set", outputs the profile attributes
        // with their references.
        if (ObjectStack.AreStringsEqual<string, string>(source, "missing", 229, 154)) {
          // send out only missing attributes
          hpush = new SortedList(hmiss);
        }

        foreach (string entry in
                 hpush.Keys) {
          // Entries are kept only when their name matches the mask.
          if (StringUtil.AreEqualNormalized(entry, namePat)) {
            ProfileEntry ne = (ProfileEntry)
                            hpush[entry];
            ctx.SetOutput("name", ne.name);
            ctx.SetOutput("value", ne.value);
            // connector# and operation# are set once per recorded reference, so an attribute used
            // by three operations gets three of each.
            for (int n = 0;
                 n < ne.module.Count;
                 n++) {
              ctx.SetOutput("connector#",
                            (string)
                            ne.module[n]);
            }

            for (int n = 0;
                 n < ne.operation.Count;
                 n++) {
              ctx.SetOutput("operation#",
                            (string)
                            ne.operation[n]);
            }
            ctx.PushItem();
          }
        }
      }

      /// <summary>
      /// Receives each item from the nested listing and records, for every attribute named in its
      /// source list, the item's connector and short name.
      /// </summary>
      public void FireItem(MIRORELItem item) {
        string source = item.GetAttr("mirorel:source");
        if (source != null) {
          // A missing mirorel:source skips the item. Each token of the source string names one
          // attribute.
          ObjectList attList = StringUtil.SplitTokens(source, null);
          for (int n = 0;
               n < attList.GetCount();
               n++) {
            ProfileEntry xi = (ProfileEntry)
               hpush[(string)
               attList.Get(n)];
            // The lookup tries hpush, then hmiss. An attribute found in neither gets a new entry
            // in hmiss, so "region" absent from the profile ends up listed as missing.
            if (xi == null &&
               (xi = (ProfileEntry)
                  hmiss[(string)attList.Get(n)]) == null) {
              xi = new ProfileEntry();
              XxteaCipher.StoreSortedListEntry<SortedList, object, object>(hmiss,
                (string)attList.Get(n),
                xi, 262, 'ř');
            }
            xi.name = (string)
                      attList.Get(n);
            // module and operation grow in step, one element per reference. An operation naming
            // the same attribute twice adds it twice.
            FinallyElement.AppendItem<object, ArrayList>(xi.module,
                 item.GetAttr("mirorel:connector"), 790, '\u0353');
            FinallyElement.AppendItem<object, ArrayList>(xi.operation,
                 item.GetAttr("mirorel:" +
                              "shortname"), 27, '^');
          }
        }
      }

      /// <summary>
      /// Collects one attribute's value and its references. Entries created for missing attributes
      /// keep the empty default value.
      /// </summary>
      sealed class ProfileEntry {
        public ArrayList module =
                         new ArrayList();
        public ArrayList operation =
                         new ArrayList();
        public string value = "";
        public string name = "";
      }
    }
}
