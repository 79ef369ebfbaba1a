/*
 * WordHash256 is a WordHashBase with a 256-bit digest. Initialize runs the base reset and then
 * writes eight fixed 64-bit starting words into W. Duplicate builds a fresh instance and passes it
 * to E.
 */
using System;
using System.Security.Cryptography;

namespace SqlFunctions
{
	
	internal sealed class WordHash256:WordHashBase
	{
		public WordHash256()
		{
			HashSizeValue = 256;
			// Exceptions thrown by Initialize are swallowed here.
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
			WordHash256 c = new WordHash256();
			E(c);
			System.Object e = (System.Object) c;
			
			return e;
		}
		
		public override void Initialize()
		{
			base.Initialize();
			
			// initial hash values
			
			W[0] = 2463787394917988140ul;
			W[1] = 11481187982095705282ul;
			W[2] = 2563595384472711505ul;
			W[3] = 10824532655140301501ul;
			W[4] = 10819967247969091555ul;
			W[5] = 13717434660681038226ul;
			W[6] = 3098927326965381290ul;
			W[7] = 1060366662362279074ul;
		}
	}
}
