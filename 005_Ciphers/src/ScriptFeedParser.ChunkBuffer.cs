using MelmeTro;
using MelmeTro.FeedOps;
using System;
using System.Collections;
using System.IO;
using System.Reflection;

namespace Ciphers
{
	internal sealed partial class ScriptFeedParser
	{
        internal struct ChunkBuffer
        {
            internal byte[] Bytes;
            internal uint[] Words;
        }
	}
}
