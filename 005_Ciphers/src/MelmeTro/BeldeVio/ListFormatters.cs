/*
 * Lists formatters together with their description and their input and output parameters, one
 * output item per formatter. Exec reads the mask, assembly and type inputs. With no assembly it
 * matches cached entries by full or short name; with an assembly it scans that assembly's groups.
 * Every hit goes through PushFormatterInfo. The fType field is set in Exec and read inside
 * PushFormatterInfo, so Exec must run before any push.
 */
#region Using Directives

using System.Windows.Forms;
using MelmeTro;
using MelmeTro.Common;
using Ciphers;

#endregion

namespace MelmeTro.BeldeVio{
public class ListFormatters : MIRORELOperation {

	/// <summary>
	/// Assigned from the "type" input on each Exec call and read by the CacheEntry overload of
	/// PushFormatterInfo to filter entries.
	/// </summary>
	public string fType;

	/// <summary>
	/// Returns the operation's metadata as XML text, with the shared namespace declaration spliced
	/// into the root element.
	/// </summary>
	public string Info() {

		return @"
				<mirorel:info desc='Lists the formatters, and their usage information if available.'>
                     " + AssemblyUtil.MirorelNamespaceDecl + @"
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
				</mirorel:info>"
		;
	}

    /// <summary>
    /// Callers clear the "mirorel" attributes before calling, so no values are left over from the
    /// previous item. When fType is not "all" and does not equal a value derived from odet.Hash,
    /// the method returns before any output is set. Otherwise odet.Location is parsed as text, the
    /// outputs are set, and one item is pushed.
    /// </summary>
    private void PushFormatterInfo(MIRORELContext ctx, CacheEntry odet) {

		string fname = odet.FullName;
		OperationInfo parser = new OperationInfo(fname);

		int i, j;
		if (fType != "all" && fType != CsvWriter.Substring(odet.Hash, 475, 449)) return;

		parser.LoadFromText(odet.Location);

		ctx.SetOutput("mirorel:name", fname);
		ctx.SetOutput("mirorel:shortname", StringUtil.ResolveFormatterName(fname, 2));
		ctx.SetOutput("mirorel:description", parser.GetDescription());
		ctx.SetOutput("mirorel:usage", parser.Title);

        if(parser.GetNamespacePrefixes().GetCount() > 0) {
			ctx.SetOutput("mirorel:group", (string)parser.GetNamespacePrefixes().ItemAt(0));
		}
		ctx.SetOutput("mirorel:type", odet.Hash);

		string sVals;
		// Each input writes its own indexed set of attributes, with its Attributes list joined by
		// ", ". For example, ["a","b","c"] becomes "a, b, c", and an empty list becomes "".
		for (i = 0; i < parser.Inputs.GetCount(); i++){
			BuildOptions uie = (BuildOptions)parser.Inputs.ItemAt(i);

			ObjectList sValues = uie.Attributes;
			sVals = "";
			for(j = 0; j < sValues.GetCount(); j++){
				if (j != 0){
					sVals = sVals + ", ";
				}
				sVals = sVals + (string)sValues.ItemAt(j);
			}
			ctx.SetOutput("mirorel:input_name", uie.Separator, i);
			ctx.SetOutput("mirorel:input_desc", uie.Prefix, i);
			ctx.SetOutput("mirorel:input_required", "" + uie.Verbose, i);
			ctx.SetOutput("mirorel:input_values", "" + sVals, i);
			ctx.SetOutput("mirorel:input_default", "" + uie.Target, i);
		}

		// Outputs are set without an index, unlike inputs.
		for (i = 0; i < parser.Outputs.GetCount(); i++){
			BuildOptions uie = (BuildOptions)parser.Outputs.ItemAt(i);
			ctx.SetOutput("mirorel:output", uie.Prefix);
		}

        ctx.SetOutput("mirorel:library", odet.Key);

		// An empty Title falls back to the label "Formatter " plus the full name.
		if (parser.Title == ""){
			ctx.PushItem("Formatter " + fname, null);
		}
        else{
			ctx.PushItem(parser.Title, null);
        }
    }

	/// <summary>
	/// Adapts reflected type info into a CacheEntry: Location carries the description text that
	/// LoadFromText parses, and Key carries the derived assembly location. It clears the attributes
	/// itself before delegating.
	/// </summary>
	private void PushFormatterInfo(MIRORELContext ctx, FormatterTypeInfo tinfo) {

        string df = tinfo.GetDescription();
        string assembly = CsvWriter.Substring(AesEncryptStream.NormalizeEntryName(PpmdEncoderStream.ResolveType(tinfo.FullName, 'κ', 939).Assembly.Location, 155, 167), 434, 424);

        CacheEntry odet = new CacheEntry();
        odet.FullName = tinfo.TypeName;
        odet.ShortName = StringUtil.ResolveFormatterName(tinfo.TypeName, tinfo.NameLength);
        odet.Location = df;
        odet.Key = assembly;
        ctx.GetOutputItem().ClearAttrs("mirorel");
        PushFormatterInfo(ctx, odet);

	}


    public void Exec(MIRORELContext ctx) {

		FeedContext fc = ((MirorelCallContext)ctx).GetUnderlyingContext();

		string mask = ctx.GetInput("mask");
		string assembly = ctx.GetInput("assembly");
		fType = ctx.GetInput("type");

		if (assembly == null) {
			OpCache opc = new OpCache(null, fc.GetEngine(),
                fc.Runtime, fc.OutputOptions.cnw);
			// Tries the in-memory cache first. Only when that fails does it build the cache and
			// store it, so later calls can reuse it.
			if (!opc.updateFromMem()) { opc.generateCache(); opc.cacheToMem(); }

			foreach (string key in opc.elist.Keys) {
				CacheEntry odet = (CacheEntry)opc.elist[key];

				// Normalized equality against either name. Entries that match neither are skipped.
				if (StringUtil.AreEqualNormalized(odet.FullName, mask) ||
                    StringUtil.AreEqualNormalized(odet.ShortName, mask)) {

					ctx.GetOutputItem().ClearAttrs("mirorel");
					PushFormatterInfo(ctx, odet);
				}
			}
		}
        else {
            string ltype = AssemblyNameResolver.f(assembly, 263, 'Ű');
            AssemblyScanner typemgr = new AssemblyScanner(ltype, fc.Runtime);

				AssemblyProbeResult tinfos = typemgr.GetAssembly(assembly);

				// Groups 2, 3 and 4 are tied here to "attribute", "item" and "feed". "all" emits
				// all three, and any other type value emits nothing in this branch.
				if (fType == "all" || fType == "attribute") {
					foreach (FormatterTypeInfo tinfo in tinfos.E(2)) {
						PushFormatterInfo(ctx, tinfo);
					}
				}

				if (fType == "all" || fType == "item") {
					foreach (FormatterTypeInfo tinfo in tinfos.E(3)) {
						PushFormatterInfo(ctx, tinfo);
					}
				}

				if (fType == "all" || fType == "feed") {
					foreach (FormatterTypeInfo tinfo in tinfos.E(4)) {
						PushFormatterInfo(ctx, tinfo);
					}
				}
		}

    }

	}
}
