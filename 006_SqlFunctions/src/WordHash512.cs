/*
 * WordHash512 sets a 224-bit digest size and has its own eight 64-bit starting words, which
 * Initialize writes into W after the base reset. Duplicate passes a fresh instance to E.
 */
using System;
using System.Security.Cryptography;

namespace SqlFunctions
{
	
	internal sealed class WordHash512:WordHashBase
	{
		public WordHash512()
		{
			// The digest length here is 224 bits, not 512.
			HashSizeValue = 224;
			try
			{
				Initialize();
			}
			catch (Exception)
			{
			}
		}
		
		public override System.Object Duplicate()
		{
			WordHash512 c = new WordHash512();
			E(c);
			System.Object e = (System.Object) c;
			
			return e;
		}
		
		public override void Initialize()
		{
			base.Initialize();
			
			// initial hash values
			
			W[0] = 10105294471447203234ul;
			W[1] = 8350123849800275158ul;
			W[2] = 2160240930085379202ul;
			W[3] = 7466358040605728719ul;
			W[4] = 1111592415079452072ul;
			W[5] = 8638871050018654530ul;
			W[6] = 4583966954114332360ul;
			W[7] = 1230299281376055969ul;
		}
	}
}
