/*
 * Handles a cache directive that must sit directly under a script node, caching that script's
 * output either in the ASP.NET Cache under a key or in a file. The constructor reads and checks
 * the attributes. ProcessCacheEntry then decides whether the cached content is still current. If
 * it is, the content is replayed into the context and cacheServed is set. If not, the base stream
 * may be wrapped in a ProtectedCacheStream so new output is captured. After the script runs,
 * StoreOutput or CloseCacheWriter persists the result. The second constructor and WriteConstructor
 * carry the same settings into generated code.
 */
using System;
using System.Data.Common;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Caching;
using MelmeTro;

namespace Ciphers
{
	internal sealed partial class CacheKeywordHandler : Directive
	{
		/// <summary>
		/// Builds the directive from a parsed node and throws LocatedMirorelException for a wrong
		/// parent, an unknown attribute or a bad value. A file needs a duration or a dependency,
		/// and either a file or a key must be given.
		/// </summary>
		public CacheKeywordHandler(FeedNode node)
		{
			this.entry = new ZipStreamAdapter.EntryInfo();
			this.cacheStream = null;
			this.priority = "default";
			this.DurationMinutes = -1L;
			this.entry.source = null;
			this.dependencyTemplate = null;
			this.keyTemplate = null;
			this.updateTemplate = null;
			this.entry.entryName = null;
			this.entry.entryComment = null;
			this.cacheKey = null;
			this.IsMemoryCache = true;
			this.cacheServed = false;
			this.entry.flags = 0;
			this.entry.extraData = null;
			this.node = node;
			// The source path kept in extraData is used later twice: to choose stream mode for
			// .rst or .aspx sources, and to invalidate the cache when the source is newer than the
			// cache file.
			this.entry.extraData = this.node.context.bfn as string;
			StatementParser.CreateStatement(this.node.GetParent());
			if (!ObjectStack.AreStringsEqual<string, string>(this.node.GetParent().GetId(), "script", 287, 353))
			{
				throw new LocatedMirorelException("mirorel:cache", Pbkdf2.JoinStrings<string, string, string>("Only results of a script can be cached, mirorel:cache cannot be a child of ", this.node.GetParent().Name(), ".", 'ė', 'ğ'), this.node);
			}
			ListEnumerator iterator = (ListEnumerator)this.node.entries.CreateEnumerator();
			while (iterator.HasNext())
			{
				NamedValue attribute = (NamedValue)iterator.Next();
				string text = attribute.GetLocalName();
				string text2 = attribute.GetContent();
				if (ObjectStack.AreStringsEqual<string, string>(text, "duration", 807, 857))
				{
					try
					{
						// DurationMinutes stays at -1 when the attribute is absent, and the checks
						// below treat -1 as "not set".
						this.DurationMinutes = GcmState.w<string>(text2, 682, 646);
						// A successful parse skips the else-if chain, so a duration value is never
						// tested against the other attribute names.
						continue;
					}
					catch (Exception)
					{
						throw new LocatedMirorelException("mirorel:cache", Pbkdf2.JoinStrings<string, string, string>("Duration is specifed as number of minutes a feed may be cached before it is refreshed, '", text2, "' does not represent minutes.", '@', 'H'), this.node);
					}
				}
				if (ObjectStack.AreStringsEqual<string, string>(text, "file", 710, 696))
				{
					this.entry.source = new FormatTemplate(text2, this.node);
				}
				else if (ObjectStack.AreStringsEqual<string, string>(text, "key", 126, 0))
				{
					this.keyTemplate = new FormatTemplate(text2, this.node);
				}
				else if (ObjectStack.AreStringsEqual<string, string>(text, "update", 942, 976))
				{
					this.updateTemplate = new FormatTemplate(text2, this.node);
				}
				else if (ObjectStack.AreStringsEqual<string, string>(text, "priority", 777, 887))
				{
					// The value is normalized before it is compared against the lowercase names,
					// and the normalized form is what is stored and later handed to
					// ParseCachePriority.
					text2 = CsvWriter.TransformValue<string>(text2, 886, 876);
					if (!ObjectStack.AreStringsEqual<string, string>(text2, "low", 644, 762) && !ObjectStack.AreStringsEqual<string, string>(text2, "belownormal", 896, 1022) && !ObjectStack.AreStringsEqual<string, string>(text2, "normal", 832, 830) && !ObjectStack.AreStringsEqual<string, string>(text2, "abovenormal", 898, 1020) && !ObjectStack.AreStringsEqual<string, string>(text2, "high", 237, 147) && !ObjectStack.AreStringsEqual<string, string>(text2, "notremovable", 968, 950))
					{
						throw new LocatedMirorelException("mirorel:cache", "Cache priority must be one of the following: Low, BelowNormal, Normal, AboveNormal, High, NotRemovable.", this.node);
					}
					this.priority = text2;
				}
				else if (ObjectStack.AreStringsEqual<string, string>(text, "dependency", 488, 406))
				{
					this.dependencyTemplate = new FormatTemplate(text2, this.node);
				}
				else if (ObjectStack.AreStringsEqual<string, string>(text, "format", 311, 329))
				{
					text2 = CsvWriter.TransformValue<string>(text2, 466, 456);
					if (!ObjectStack.AreStringsEqual<string, string>(text2, "rss", 66, 60))
					{
						throw new LocatedMirorelException("mirorel:cache", "Format must be one of the following: Rss.", this.node);
					}
					// Rss is the only accepted format, and it maps to flag value 0, the same as
					// DefaultFormat.
					this.entry.flags = 0;
				}
				else
				{
					if (!ObjectStack.AreStringsEqual<string, string>(text, "table", 1007, 913))
					{
						throw new LocatedMirorelException("mirorel:cache", Pbkdf2.JoinStrings<string, string, string>("Unknown attribute ", text, ".", 'Ϋ', 'Σ'), this.node);
					}
					// The table value is only stored and passed on to generated code by
					// WriteConstructor; no runtime path here reads it.
					this.entry.entryComment = text2;
				}
			}
			// For example, file="cache.xml" with neither duration nor dependency fails here. A key
			// without a duration is allowed, and StoreOutput then inserts it with no absolute
			// expiration.
			if (this.DurationMinutes == -1L && this.dependencyTemplate == null && this.entry.source != null)
			{
				throw new LocatedMirorelException("mirorel:cache", "The 'duration' (in minutes) or dependency must be specified to use the file cache.", this.node);
			}
			if (this.entry.source == null && this.keyTemplate == null)
			{
				throw new LocatedMirorelException("mirorel:cache", "Either a file or a key must be specified to cache contents.", this.node);
			}
		}

		/// <summary>
		/// Runs after the script has produced items. It does nothing when cached content was
		/// already served or ProcessCacheEntry set neither a cache file nor a key. A file path wins
		/// over a key. Any exception is swallowed, so a failed store never fails the request.
		/// </summary>
		public void StoreOutput(FeedContext context, ObjectList items)
		{
			if (this.cacheServed || (this.entry.entryName == null && this.cacheKey == null))
			{
				return;
			}
			try
			{
				if (this.entry.entryName != null)
				{
					FeedCache.WriteEntries(context, items, this.entry.entryName);
				}
				else
				{
					object obj = null;
					if (this.dependencyTemplate != null)
					{
						object obj2 = this.dependencyTemplate.Render(context);
						obj = CacheEntryWriter.CreateDependency(obj2 as string, context);
					}
					// A positive duration gives an absolute expiry of now plus that many minutes
					// (15 gives 15 minutes), and this overload takes no priority. A duration of 0
					// or -1 means no expiry, and the configured priority is used.
					if (this.DurationMinutes > 0L)
					{
						DateTime now = OaepParameters.GetTimestamp(936, 992);
						HttpContext.Current.Cache.Insert(this.cacheKey, items, (CacheDependency)obj, DateTimeEncoding.AddTimeSpan(ref now, new TimeSpan(0, (int)this.DurationMinutes, 0), 'Α', 943), Cache.NoSlidingExpiration);
					}
					else
					{
						HttpContext.Current.Cache.Insert(this.cacheKey, items, (CacheDependency)obj, Cache.NoAbsoluteExpiration, Cache.NoSlidingExpiration, CacheKeywordHandler.ParseCachePriority(this.priority), null);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Looks up cacheKey in the ASP.NET Cache and returns without action when there is no
		/// current HttpContext. On a hit, memory mode expects an ObjectList and stream mode expects
		/// a byte array. On a miss in stream mode, the base stream is wrapped so the output is
		/// captured under the key.
		/// </summary>
		private void LoadFromMemoryCache(FeedContext context)
		{
			if (HttpContext.Current == null)
			{
				return;
			}
			object obj = TeaBlockCipher.T<string, Cache>(HttpContext.Current.Cache, this.cacheKey, 648, 736);
			if (obj != null)
			{
				if (this.IsMemoryCache)
				{
					try
					{
						ObjectList list = (ObjectList)obj;
						// An empty list leaves cacheServed false, so the script runs normally.
						if (list.GetCount() > 0)
						{
							// The first cached item fills the current item. Each later item is
							// copied into a cleared pending row and pushed through
							// RunCurrentFunction.
							context.GetCurrentItem().CopyFrom((AnnotationSource)list.ItemAt(0), false);
							for (int i = 1; i < list.GetCount(); i++)
							{
								// The pending row is cleared first so attributes from the previous
								// item do not leak into the next.
								context.GetPendingRow().ClearAttr("*");
								context.GetPendingRow().CopyFrom((AnnotationSource)list.ItemAt(i), false);
								context.RunCurrentFunction(context.GetPendingRow());
							}
							this.cacheServed = true;
						}
						return;
					}
					catch (Exception)
					{
						return;
					}
				}
				try
				{
					byte[] array = (byte[])obj;
					context.GetBaseStream().Write(array);
					this.cacheServed = true;
					return;
				}
				catch (Exception)
				{
					return;
				}
			}
			if (!this.IsMemoryCache)
			{
				try
				{
					object obj2 = null;
					if (this.dependencyTemplate != null)
					{
						obj2 = this.dependencyTemplate.Render(context);
					}
					// DurationMinutes is narrowed to int here. A dependency that is rendered but
					// is not a string becomes null.
					CacheEntryWriter writer = new CacheEntryWriter(this.cacheKey, (int)this.DurationMinutes, this.priority, obj2 as string);
					this.cacheStream = new ProtectedCacheStream(context.GetBaseStream(), writer, context);
					context.SetBaseStream(this.cacheStream);
				}
				catch (Exception ex)
				{
					context.Runtime.D("Could not open the cache file " + this.entry.entryName + ".", ex);
				}
			}
		}

		/// <summary>
		/// Entry point reached through Directive.Execute. Stream mode is chosen only when the
		/// source path ends in .rst or .aspx and a base stream exists. A key template sends the
		/// work to the memory cache, and otherwise the file-cache timestamps decide.
		/// </summary>
		public void ProcessCacheEntry(FeedContext context)
		{
			if (this.entry.extraData != null && (TransformHost.h<string, string>(this.entry.extraData, ".rst", 168, 207) || TransformHost.h<string, string>(this.entry.extraData, ".aspx", 689, 726)) && context.GetBaseStream() != null)
			{
				this.IsMemoryCache = false;
			}
			if (this.keyTemplate != null)
			{
				// The key is prefixed with the request URL root, so with root R a key "news" is
				// stored as "R_news". The same key under different roots does not collide.
				this.cacheKey = Pbkdf2.JoinStrings<string, string, string>(StringUtil.GetRequestUrlRoot(), "_", this.keyTemplate.Render(context), 'ϱ', 'Ϲ');
				this.LoadFromMemoryCache(context);
				return;
			}
			bool flag = false;
			if (this.updateTemplate != null)
			{
				object obj = this.updateTemplate.Render(context);
				// update="true" skips reading the cache file's timestamp, and that forces the
				// cache to be rebuilt.
				if (ByteConverter.EqualsIgnoreCase((string)obj, "true"))
				{
					flag = true;
				}
			}
			object obj2 = this.entry.source.Render(context);
			this.entry.entryName = StringUtil.ResolveFullPath(context, obj2 as string);
			object obj3 = context.CreateService("file.service");
			long num = 0L;
			long lastModified = 0L;
			bool flag2 = false;
			long num2 = 0L;
			// If the cache file is missing, GetLastModified throws and flag2 stays false, so the
			// entry is treated as stale.
			if (!flag)
			{
				try
				{
					num2 = ((MIRORELFileService)obj3).GetLastModified(this.entry.entryName);
					flag2 = true;
				}
				catch (Exception)
				{
				}
			}
			// With a dependency, the cache is fresh while the newest dependency time is older than
			// the cache file. Without one, num is the current time and the limit is the file time
			// plus duration in milliseconds. A file written at T with duration 10 stays fresh
			// until T + 600000.
			if (flag2 && this.dependencyTemplate != null)
			{
				object obj4 = this.dependencyTemplate.Render(context);
				if (ObjectStack.AreStringsEqual<string, string>((string)obj4, "", 683, 725))
				{
					// An empty rendered dependency list is rejected rather than treated as "no
					// dependencies".
					throw new MIRORELException("mirorel:cache", "The dependency list should not be empty.");
				}
				num = this.GetDependencyLastModified((string)obj4, (MIRORELFileService)obj3);
				lastModified = num2;
			}
			else
			{
				num = ArrayUtil.GetTickCount();
				lastModified = num2 + this.DurationMinutes * 60L * 1000L;
			}
			Asn1Codec.FileItem fileEntry = new Asn1Codec.FileItem(this.entry.extraData);
			// The source file must also be older than the cache file, so editing the source
			// invalidates the cache even within its duration.
			if (flag2 && num < lastModified && fileEntry.GetLastWriteTicks() < num2)
			{
				// A false result means a 304 has been set, so cacheServed is marked and no body is
				// produced.
				if (this.CheckConditionalRequest(context, (string)obj2, num2))
				{
					// Memory mode re-parses the cached feed into items, and stream mode copies the
					// stored bytes verbatim.
					if (this.IsMemoryCache)
					{
						this.ParseFileToOutput(context, (MIRORELFileService)obj3);
					}
					else
					{
						this.CopyFileToOutput(context, (MIRORELFileService)obj3);
					}
				}
				else
				{
					this.cacheServed = true;
				}
				return;
			}
			// When the entry is stale in memory mode, nothing happens here, because StoreOutput
			// later writes the items to entryName.
			if (!this.IsMemoryCache)
			{
				try
				{
					CacheEntryWriter writer = new CacheEntryWriter(this.entry.entryName, context);
					this.cacheStream = new ProtectedCacheStream(context.GetBaseStream(), writer, context);
					context.SetBaseStream(this.cacheStream);
				}
				catch (Exception ex)
				{
					context.Runtime.D("Could not open the cache file " + this.entry.entryName + ".", ex);
				}
			}
		}

		/// <summary>
		/// Returns the larger of latest and the modification times found at path. A directory is
		/// expanded only one level, because the inner calls pass recurse as false. Child paths come
		/// from each record's Issuer. Other kinds of entry leave latest unchanged.
		/// </summary>
		private long GetLatestModified(string path, IFileService fileService, long latest, bool recurse)
		{
			long num = latest;
			object obj = fileService.fP(path, "");
			if (ObjectStack.AreStringsEqual<string, string>((string)obj, "file", 543, 609))
			{
				long lastModified = fileService.GetLastModified(path);
				if (lastModified > num)
				{
					num = lastModified;
				}
			}
			else if (ObjectStack.AreStringsEqual<string, string>((string)obj, "dir", 459, 437) && recurse)
			{
				CertificateRecord[] array = (CertificateRecord[])fileService.W(path, "*", "");
				if (array != null)
				{
					for (int j = 0; j < array.Length; j++)
					{
						long num2 = this.GetLatestModified(array[j].Issuer, fileService, num, false);
						if (num2 > num)
						{
							num = num2;
						}
					}
				}
			}
			return num;
		}

		/// <summary>
		/// Splits the comma list and returns the newest time among the entries, or 0 when none are
		/// found. Directories are only examined when the service also implements IFileService. Any
		/// lookup failure stops the check with an error that names the dependency.
		/// </summary>
		private long GetDependencyLastModified(string dependencies, MIRORELFileService fileService)
		{
			long num = 0L;
			ObjectList list = (ObjectList)StringUtil.SplitTokens(dependencies, ",");
			for (int i = 0; i < list.GetCount(); i++)
			{
				string dependency = (string)list.ItemAt(i);
				try
				{
					long num2;
					if (fileService is IFileService)
					{
						num2 = this.GetLatestModified(dependency, (IFileService)fileService, num, true);
					}
					else
					{
						num2 = fileService.GetLastModified(dependency);
					}
					if (num2 > num)
					{
						num = num2;
					}
				}
				catch (Exception ex)
				{
					throw new MIRORELException("mirorel:cache", "Could not check the last modified time for the dependency: " + dependency + ". The error was " + CodecException.GetMessage(ex));
				}
			}
			return num;
		}

		/// <summary>
		/// Copies the cache file to the base stream in 2048-byte chunks until Read returns -1.
		/// cacheServed is set only after the whole file is copied. Errors are swallowed and leave
		/// it false.
		/// </summary>
		private void CopyFileToOutput(FeedContext context, MIRORELFileService fileService)
		{
			StreamWrapper file = null;
			try
			{
				byte[] array = new byte[2048];
				file = (StreamWrapper)fileService.Open(this.entry.entryName, "r", false);
				int num;
				while ((num = file.Read(array)) != -1)
				{
					context.GetBaseStream().WriteRange(array, 0, num);
				}
				this.cacheServed = true;
			}
			catch (Exception)
			{
			}
			finally
			{
				if (file != null)
				{
					try
					{
						file.Flush();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Uses the same read loop as CopyFileToOutput, but each chunk is decoded to a string on
		/// its own and fed to a FeedParser, which rebuilds the items in the context.
		/// </summary>
		private void ParseFileToOutput(FeedContext context, MIRORELFileService fileService)
		{
			StreamWrapper file = null;
			FeedParser parser = new FeedParser(context);
			try
			{
				byte[] array = new byte[2048];
				file = (StreamWrapper)fileService.Open(this.entry.entryName, "r", false);
				int num;
				while ((num = file.Read(array)) != -1)
				{
					parser.ParseString(Asn1Codec.PemEncodingHelper.DecodeRangeDefault(array, 0, num));
				}
				this.cacheServed = true;
			}
			catch (Exception)
			{
			}
			finally
			{
				if (file != null)
				{
					try
					{
						file.Flush();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Maps the stored priority string to CacheItemPriority. "default", "normal" and any
		/// unrecognised value all map to Normal, and null is not handled before the final Equals
		/// call.
		/// </summary>
		public static CacheItemPriority ParseCachePriority(string priority)
		{
			if (ObjectStack.AreStringsEqual<string, string>(priority, "abovenormal", 771, 893))
			{
				return CacheItemPriority.AboveNormal;
			}
			if (ObjectStack.AreStringsEqual<string, string>(priority, "belownormal", 566, 584))
			{
				return CacheItemPriority.BelowNormal;
			}
			if (ObjectStack.AreStringsEqual<string, string>(priority, "default", 996, 922))
			{
				return CacheItemPriority.Normal;
			}
			if (ObjectStack.AreStringsEqual<string, string>(priority, "high", 814, 848))
			{
				return CacheItemPriority.High;
			}
			if (ObjectStack.AreStringsEqual<string, string>(priority, "low", 412, 482))
			{
				return CacheItemPriority.Low;
			}
			if (ObjectStack.AreStringsEqual<string, string>(priority, "normal", 91, 37))
			{
				return CacheItemPriority.Normal;
			}
			if (priority.Equals("notremovable"))
			{
				return CacheItemPriority.NotRemovable;
			}
			return CacheItemPriority.Normal;
		}

		/// <summary>
		/// Sets the Last-Modified and Etag headers, then returns false after setting 304 Not
		/// Modified when the client's copy is current. Without an HttpContext it returns true,
		/// meaning content should be sent.
		/// </summary>
		private bool CheckConditionalRequest(FeedContext context, string file, long lastModified)
		{
			bool result = true;
			if (HttpContext.Current != null)
			{
				string text = (string)StringUtil.ComputeFileHash(context, file, "" + lastModified);
				DateTime modified = new DateTime(EpochMilliseconds.p(lastModified));
				DateTime dateTime = FeedHelpers.ToUtcOrDefault(ref modified, 822, '̰');
				CombinedHashAlgorithm.c<HttpResponse, string, string>(HttpContext.Current.Response, "Last-Modified", UshortKeyEncryptor.FormatValue<string>(ref dateTime, "R", 203, 148), 'Α', 'Ͼ');
				CombinedHashAlgorithm.c<HttpResponse, string, string>(HttpContext.Current.Response, "Etag", text, 'ʌ', 'ˣ');
				DateTime dateTime2 = new DateTime(0L);
				string ifModifiedSince = HttpContext.Current.Request.Headers["If-Modified-Since"];
				if (ifModifiedSince != null)
				{
					try
					{
						// An If-Modified-Since value that cannot be parsed returns true at once,
						// so the body is sent and If-None-Match is not checked.
						dateTime2 = FinallyElement.ParseDate<string, string, IFormatProvider>(ifModifiedSince, "R", null, 142, 220);
					}
					catch
					{
						return result;
					}
				}
				// Dividing by 10,000,000 ticks per second drops the fractions, because the RFC
				// 1123 "R" header format has whole seconds only. A file time of 12:00:00.7 and a
				// header of 12:00:00 therefore count as equal, giving a 304.
				long num = dateTime.Ticks / 10000000L;
				long num2 = dateTime2.Ticks / 10000000L;
				if (num2 >= num)
				{
					HttpContext.Current.Response.StatusCode = 304;
					HttpContext.Current.Response.StatusDescription = "Not Modified";
					result = false;
				}
				// Each If-None-Match value is compared to the ETag by exact string equality, and
				// any match also gives a 304.
				string[] array = HttpContext.Current.Request.Headers.GetValues("If-None-Match");
				if (array != null)
				{
					for (int i = 0; i < array.Length; i++)
					{
						if (text == array[i])
						{
							HttpContext.Current.Response.StatusCode = 304;
							HttpContext.Current.Response.StatusDescription = "Not Modified";
							result = false;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Becomes true once cached content has been replayed or a 304 has been answered.
		/// </summary>
		public bool IsCacheWritten()
		{
			return this.cacheServed;
		}

		/// <summary>
		/// The captured stream is released only when the script finished without error. A failure
		/// while releasing is logged through Runtime.D instead of being thrown.
		/// </summary>
		public void CloseCacheWriter(FeedContext context, Exception error)
		{
			try
			{
				if (this.cacheStream != null && error == null)
				{
					this.cacheStream.ReleaseStream();
				}
			}
			catch (Exception ex)
			{
				context.Runtime.D("Could not write to the cache.", ex);
			}
		}

		/// <summary>
		/// Used by generated code. It sets the same defaults as the node constructor but does no
		/// validation and has no node, so WriteConstructor writes no node expression for it. The
		/// priority is taken as given.
		/// </summary>
		public CacheKeywordHandler(int duration, string file, string key, string priority, string dependency, int format, string table, string update, string sourcePath)
		{
			this.entry = new ZipStreamAdapter.EntryInfo();
			this.cacheStream = null;
			this.priority = "default";
			this.DurationMinutes = -1L;
			this.entry.source = null;
			this.dependencyTemplate = null;
			this.keyTemplate = null;
			this.updateTemplate = null;
			this.entry.entryName = null;
			this.entry.entryComment = null;
			this.cacheKey = null;
			this.IsMemoryCache = true;
			this.cacheServed = false;
			this.entry.flags = 0;
			this.entry.extraData = null;
			this.DurationMinutes = (long)duration;
			if (file != null)
			{
				this.entry.source = new FormatTemplate(file, (FeedNode)null);
			}
			if (key != null)
			{
				this.keyTemplate = new FormatTemplate(key, (FeedNode)null);
			}
			this.priority = priority;
			if (dependency != null)
			{
				this.dependencyTemplate = new FormatTemplate(dependency, (FeedNode)null);
			}
			this.entry.flags = format;
			this.entry.entryComment = table;
			this.entry.extraData = sourcePath;
			if (update != null)
			{
				this.updateTemplate = new FormatTemplate(update, (FeedNode)null);
			}
		}

		/// <summary>
		/// Even a DefaultCodeBuilder ends in an exception. Code for this directive is emitted
		/// through GetCacheKey.
		/// </summary>
		public void Compile(CodeBuilder builder)
		{
			if (builder is DefaultCodeBuilder)
			{
				this.CompileDefault((DefaultCodeBuilder)builder);
				return;
			}
			builder.ThrowUnsupported("mirorel:cache");
		}

		private void CompileDefault(DefaultCodeBuilder builder)
		{
			throw new MIRORELException("mirorel:compile", "MIRORELCacheKeyWord only should be compiled via MIRORELRootKeyWord.");
		}

		public string GetCacheKey(CodeBuilder builder)
		{
			if (builder is DefaultCodeBuilder)
			{
				return this.WriteConstructor((DefaultCodeBuilder)builder);
			}
			builder.ThrowUnsupported("mirorel:cache");
			return null;
		}

		/// <summary>
		/// The arguments follow the second constructor's parameter order. The last one is the
		/// expression text getFileBeingParsed(), which supplies the source path at run time.
		/// </summary>
		private string WriteConstructor(DefaultCodeBuilder builder)
		{
			if (this.node != null)
			{
				builder.WriteExpression(this.node).NewLine();
			}
			string result = (string)builder.DeclareVariable("MIRORELCacheKeyWord", new object[]
			{
				this.DurationMinutes,
				this.entry.source,
				this.keyTemplate,
				this.priority,
				this.dependencyTemplate,
				this.entry.flags,
				this.entry.entryComment,
				this.updateTemplate,
				"getFileBeingParsed()"
			});
			builder.EndStatement();
			return result;
		}

		public string GetSourcePath()
		{
			return this.entry.extraData as string;
		}

		public void SetSourcePath(string path)
		{
			this.entry.extraData = path;
		}

		private const int DefaultFormat = 0;

		/// <summary>
		/// Set only when output is being captured. CloseCacheWriter releases it.
		/// </summary>
		private ProtectedCacheStream cacheStream;

		private string priority;

		/// <summary>
		/// A count of minutes, with -1 meaning no duration was given.
		/// </summary>
		internal long DurationMinutes;

		private FormatTemplate dependencyTemplate;

		private FormatTemplate keyTemplate;

		private FormatTemplate updateTemplate;

		/// <summary>
		/// Set only on the key path, and a non-null value sends StoreOutput to the ASP.NET Cache.
		/// </summary>
		private string cacheKey;

		/// <summary>
		/// True unless ProcessCacheEntry picks stream mode, in which raw output bytes are cached
		/// instead of items.
		/// </summary>
		public bool IsMemoryCache;

		private FeedNode node;

		private bool cacheServed;

		/// <summary>
		/// Holds several settings: source is the file template, entryName the resolved cache file,
		/// entryComment the table, flags the format and extraData the source path.
		/// </summary>
		private ZipStreamAdapter.EntryInfo entry;
		void Directive.Execute(FeedContext context)
		{
			ProcessCacheEntry(context);
		}
	}
}
