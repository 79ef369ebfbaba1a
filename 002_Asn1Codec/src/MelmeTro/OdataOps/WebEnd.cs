/*
 * Does nothing: Info returns an empty description and Exec has no body.
 */
using System.Data.Common;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using System.Security;
using Asn1Codec;
namespace MelmeTro.OdataOps
{
	public partial class WebEnd:MIRORELOperation {

		public string Info()
		{
			string info = @"";
			return info;
		}

		public void Exec(MIRORELContext ctx)
		{			
		}
	}
}
