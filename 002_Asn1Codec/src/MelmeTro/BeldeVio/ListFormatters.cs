/*
 * Lists formatters with their description, inputs, outputs and library, pushing one output item
 * per formatter. With no assembly input, Exec walks the ConnectorCatalog's formatter table and
 * filters it by mask. With an assembly path, it loads that assembly through AssemblyLoader and
 * enumerates its descriptors by kind. Each descriptor is turned into a CallInfo so both routes end
 * in the same Process overload, which parses the formatter's info text with OperationInfo. Exec
 * sets the mode field and Process reads it, so Exec must run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MelmeTro;
using Asn1Codec;

namespace MelmeTro.BeldeVio {

    public partial class ListFormatters : MIRORELOperation {

      /// <summary>
      /// Kind filter taken from the type input; "all" turns filtering off.
      /// </summary>
      public string mode;

      /// <summary>
      /// The assembly, mask and type inputs declared here are the ones Exec reads with GetInput.
      /// </summary>
      public string Info() {
         return @"
				<mirorel:info desc='Lists the formatters, and their usage information if available.'>
                     " + MirorelSupport.MirorelNamespaceDecl + @"
					<input name=assembly desc='The name of the assembly to probe for formatters.'/>
                    <input name=mask desc='The pattern to use to list formatters.' default='*'/>
                    <input name=type desc='The type of formatters to list.' values='attribute, item, feed, all' default='all'/>
					<output name=mirorel:name desc='The name of the formatter.'/>
                    <output name=mirorel:shortname desc='An alias for the formatter if available.'/>
                    <output name=mirorel:type desc='The type of the formatter.'/>
					<output name=mirorel:description desc='Brief description of what the formatter does.'/>
                    <output name=mirorel:output desc='The output of the formatter.'/>
                    <output name=mirorel:module desc='The module name of the formatter.'/>
                    <output name=mirorel:group desc='The category of the formatter.'/>
                    <output name=mirorel:library desc='The library that contains the formatter.'/>
                    <output name=mirorel:input_name# desc='The name of the input parameter.'/>
                    <output name=mirorel:input_desc# desc='A short description of the input parameter.'/>
                    <output name=mirorel:input_required# desc='Whether the input parameter is required or not.'/>
				</mirorel:info>";
      }

      /// <summary>
      /// Emits one item per formatter, reading Payload as its name, Action as its info text and
      /// Namespace as its library.
      /// </summary>
      private void Process(MIRORELContext ctx, CallInfo info) {
         string input = info.Payload;
		 OperationInfo fmtInfo = new OperationInfo(input);
         
		 // Unless mode is "all", formatters whose kind, taken as the path part of Header, differs
		 // from mode are skipped.
		 if (mode != "all" && mode != MelmeTro.includes.infoModal_rst.GetPathPart(info.Header)) {
			 return;
		 }

         // Parsing runs only after the mode check, so skipped formatters are never parsed.
         fmtInfo.LoadFromString(info.Action);

         ctx.SetOutput("mirorel:name", input);
         ctx.SetOutput("mirorel:shortname", Utilities2.ToFormatterName(input, 2));
         ctx.SetOutput("mirorel:description", fmtInfo.GetDescription());
         ctx.SetOutput("mirorel:usage", fmtInfo.title);

         // Only the first prefix is reported as the group; with no prefixes no group is set.
         if (fmtInfo.GetPrefixes().GetCount() > 0) {
            ctx.SetOutput("mirorel:group", (string)fmtInfo.GetPrefixes().GetAt(0));
         }

         ctx.SetOutput("mirorel:type", info.Header);

         // Inputs use indexed outputs, so input i fills slot i of each input_* name.
         for (int i = 0; i < fmtInfo.inputs.GetCount(); i++) {
            CompileOptions fInput = (CompileOptions)fmtInfo.inputs.GetAt(i);
            string vals = "";

            // Joins options with ", ", so options a, b, c give "a, b, c" and no options give an
            // empty string.
            for (int j = 0; j < fInput.Options.GetCount(); j++) {
               if (j > 0) 
                  vals = vals + ", ";

               vals = vals + (string)fInput.Options.GetAt(j);
            }

            ctx.SetOutput("mirorel:input_name", fInput.Separator, i);
            ctx.SetOutput("mirorel:input_desc", fInput.Prefix, i);
			// Concatenating with "" turns the value into text; a null value becomes an empty
			// string.
			ctx.SetOutput("mirorel:input_required", "" + fInput.Verbose, i);
            ctx.SetOutput("mirorel:input_values", vals, i);
            ctx.SetOutput("mirorel:input_default", "" + fInput.Pattern, i);
         }

         // Each output is set under the same unindexed mirorel:output name.
         for (int i = 0; i < fmtInfo.outputs.GetCount(); i++) {
            CompileOptions fInput = (CompileOptions)fmtInfo.outputs.GetAt(i);
            ctx.SetOutput("mirorel:output", fInput.Prefix);
         }

         ctx.SetOutput("mirorel:library", info.Namespace);

		 // The item title falls back to "Formatter " plus the name when the info text has no
		 // title.
		 if (fmtInfo.title == "") {
			 ctx.PushItem("Formatter " + input, null);
		 } else {
			 ctx.PushItem(fmtInfo.title, null);
		 }
      }
      
      /// <summary>
      /// Converts a descriptor into a CallInfo, with the usage text as Action, so the other
      /// overload can handle it.
      /// </summary>
      private void Process(MIRORELContext ctx, FormatterDescriptor info) {
         string usage = info.GetUsageText();
         // Applies GetPathPart three times to the file location of the assembly that holds the
         // type named by Library.
         string library = MelmeTro.includes.infoModal_rst.GetPathPart(MelmeTro.includes.infoModal_rst.GetPathPart(MelmeTro.includes.infoModal_rst.GetPathPart(Type.GetType(info.Library).Assembly.Location)));

         CallInfo finfo = new CallInfo();
         finfo.Payload = info.Formatter;
         finfo.Operation = Utilities2.ToFormatterName(info.Formatter, info.Mode);
         finfo.Action = usage;
         finfo.Namespace = library;

         // Clears the previous item's mirorel attributes so outputs this formatter leaves unset,
         // such as group, do not carry over.
         ctx.GetOutputItem().ClearAttrs("mirorel");
         Process(ctx, finfo);
      }

		public void Exec(MIRORELContext ctx) {
			RequestContext server = ((OperationContext)ctx).GetSource();
			string mask = ctx.GetInput("mask");
			string assembly = ctx.GetInput("assembly");
			mode = ctx.GetInput("type");
			
            if (assembly == null) {
                ConnectorCatalog fps = new ConnectorCatalog(null, server.GetRouteTable(), server.config, server.output.K);
                // The formatter registry is built and cached only when restoring the caches fails.
                if (!fps.RestoreCaches()) {
                    fps.RegisterTypes();
                    fps.StoreCaches();
                }

                IEnumerator iter = fps.Formatters.Keys.GetEnumerator();

                while (iter.MoveNext()) {
                    string fmtName = (string)iter.Current;
                    CallInfo info = (CallInfo)fps.Formatters[fmtName];

                    // A formatter is listed when either its Payload or its Operation matches mask.
                    if (Utilities2.PathsMatchInfo(info.Payload, mask) || Utilities2.PathsMatchInfo(info.Operation, mask)) {
                        ctx.GetOutputItem().ClearAttrs("mirorel");
						Process(ctx, info);
                    }
                }
            } else {
                // The loader preloads the default set and every .dll and .exe in this directory. A
                // bare file name gives an empty directory, which makes LoadDirectory skip all
                // preloading.
                string dir = Path.GetDirectoryName(assembly);
                Asn1Codec.AssemblyLoader loader = new Asn1Codec.AssemblyLoader(dir, server.config);
                OperationResult asm = loader.GetAssembly(assembly);

                // Each block lists one kind of formatter, and runs only when mode is "all" or
                // names that kind.
                if ((mode == "all")||(mode == "attribute")) {
                    using (IEnumerator<FormatterDescriptor> iter = asm.r(2).GetEnumerator()) {
                        while (iter.MoveNext()) {
                            FormatterDescriptor info = iter.Current;
                            Process(ctx, info);
                        }
                    }
                }

                if ((mode == "all") || (mode == "item")) {
                    using (IEnumerator<FormatterDescriptor> iter = asm.r(3).GetEnumerator()) {
                        while (iter.MoveNext()) {
                            FormatterDescriptor info = iter.Current;
                            Process(ctx, info);
                        }
                    }
                }

                if ((mode == "all") || (mode == "feed")) {
                    using (IEnumerator<FormatterDescriptor> iter = asm.r(4).GetEnumerator()) {
                        while (iter.MoveNext()) {
                            FormatterDescriptor info = iter.Current;
                            Process(ctx, info);
                        }
                    }
                }
            }
        }
    } //ListFormatters

}
