/*
 * Exception with code mirorel:break and a fixed message, carrying the loop node passed in as its
 * source.
 */
using System.Security.Permissions;

namespace Asn1Codec {
    internal sealed class BreakException : SourceSyntaxException {
       
        public BreakException(PathNode2 loopElement) :
			base ("mirorel:break", "mirorel:break can only be used within a loop or call.", loopElement)
		{ }
	}
}
