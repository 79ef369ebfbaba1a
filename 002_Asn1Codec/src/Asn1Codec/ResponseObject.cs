using System;
using MelmeTro;

namespace Asn1Codec
{
    internal sealed class ResponseObject : ItemBase
    {
        public const string ResponseName = @"_response";
        public string Filter = "*";
        public ResponseObject(RequestContext d)
        {
            this.Store = null;
            this.Response = d;
            this.Store = ContextHolder.GetCurrent();
            this.ItemName = ResponseObject.ResponseName;
        }
        
        public override FeedElement CloneSelected(string d, bool j)
        {
            ItemBase f = new ResponseObject(this.Response);
            ((ResponseObject)f).Filter = d;
            return (FeedElement)(ResponseObject)f;
        }
        
        public override string ResolveValue(string d, bool j)
        {
            object f = "";
            string k = d;
            object n = null;
            int p = ResponseState.FindCharIndex<string>(d, ':', 'ȗ', 'ȫ');
            if (p != -1)
            {
                f = MelmeTro.includes.infoModal_rst.GetPathPart<string>(ByteConverter.Substring(d, 0, p), 452, 499);
                k = ByteConverter.SubstringFrom(d, p + 1);
            }
            // Only "redirect" and "buffer" are readable; any other name gives null.
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(k, "redirect", 347, 294))
            {
                if (this.Store != null)
                    n = this.Store.GetResponse().GetRedirectLocation();
            }
            else if (MelmeTro.unauth_rst.StringsEqual<string, string>(k, "buffer", 20, 105))
            {
                if (this.Store != null)
                    n = ((("" + this.Store.GetResponse().GetBufferOutput())));
            }
            return (string)n;
        }
        
        public override ObjectStack2 SelectItems(string d, bool j)
        {
            if (d == null) d = "*";
            ObjectStack2 f = new ObjectStack2();
            // Only these names are listed, although more can be set.
            string[] n = new string[] { "writefile", "header", "redirect", "statuscode" };
            for (int p = 0; p < n.Length; p++)
            {
                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(f, n[p], 798, '̈');
            }
            return f;
        }
        
        public override void SetAttribute(string d, string j)
        {
            string f = "";
            string k = d;
            object n = null;
            int p = ResponseState.FindCharIndex<string>(d, ':', 'Ϳ', '̓');
            if (p != -1)
            {
                f = MelmeTro.includes.infoModal_rst.GetPathPart<string>(ByteConverter.Substring(d, 0, p), 87, 96);
                k = ByteConverter.SubstringFrom(d, p + 1);
            }
            // A "header:" prefix adds the header and does not return, so the checks below still
            // run against the same key.
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(f, "header", 861, 800))
            {
                if (this.Store != null)
                    this.Store.GetResponse().AddHeader(k, j);
            }
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(k, "statuscode", 376, 261))
            {
                if (this.Store != null)
                {
                    // The status code text is parsed as a number and cast to int.
                    this.Store.GetResponse().SetStatusCode((int)NumberParser.ParseNumber<string>(j, 756, 644));
                }
            }
            else if (MelmeTro.unauth_rst.StringsEqual<string, string>(k, "statusdescription", 579, 574))
            {
                if (this.Store != null)
                {
                    this.Store.GetResponse().SetStatusDescription(j);
                }
            }
            else if (MelmeTro.unauth_rst.StringsEqual<string, string>(k, "redirect", 60, 65))
            {
                if (this.Store != null)
                {
                    try
                    {
                        this.Store.GetResponse().Redirect(j);
                    }
                    catch (System.IO.IOException e)
                    {
                        throw new MelmeTro.MIRORELException("_response.redirect", MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Could not redirect.", MimeCodecException.GetExceptionText(e), 519, 'Ⱦ'));
                    }
                }
            }
            else if (MelmeTro.unauth_rst.StringsEqual<string, string>(k, "writefile", 284, 353))
            {
                if (this.Store != null)
                {
                    // The file path is resolved against the application before being written to
                    // the response.
                    n = Utilities2.ResolveAppPath(this.Response, j);
                    try
                    {
                        this.Store.GetResponse().WriteFile(n as string);
                    }
                    catch (System.IO.IOException e)
                    {
                        throw new MelmeTro.MIRORELException("_response.writefile", MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Could not write the file to response.", MimeCodecException.GetExceptionText(e), 603, 'ɢ'));
                    }
                }
            }
            else if (MelmeTro.unauth_rst.StringsEqual<string, string>(k, "writebase64", 67, 62))
            {
                if (this.Store != null)
                {
                    // The value is decoded to bytes and written raw to the response stream.
                    n = Utilities2.DecodeBytes(j);
                    try
                    {
                        this.Store.GetResponse().Write((byte[])n, 0, ((byte[])n).Length);
                    }
                    catch (System.IO.IOException e)
                    {
                        throw new MelmeTro.MIRORELException("_response.writefile", MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Could not write the file to response.", MimeCodecException.GetExceptionText(e), 644, 'ʽ'));
                    }
                }
            }
            else if (k.Equals("buffer"))
            {
                if (this.Store != null)
                    this.Store.GetResponse().SetBufferOutput(MelmeTro.MIRORELUtils.GetAsBool(j));
            }
        }
    }
}
