/*
 * Caches a script's output for the mirorel:cache element, either in the ASP.NET Cache under a
 * rendered key or in a file. The constructor reads and checks the element's attributes. Prepare
 * runs through Execute before the script and tries to serve the stored result. On a miss in
 * buffered mode, it swaps the request buffer for a TeeCacheStream so the output is also copied to
 * a cache writer, and FinishCache commits that copy. In object mode, Store saves the finished item
 * stack instead. HasCompleted reports whether the stored content was delivered. GetKey emits code
 * that rebuilds an instance with the same settings.
 */
using System;
using System.Data;

using System.Web;
using System.Web.Caching;
using System.Runtime.InteropServices;

using MelmeTro;

namespace Asn1Codec
{
  sealed class CacheKeyword : ElementBase
	{
		void ElementBase.Execute(RequestContext x) { this.Prepare(x); }
		private static readonly int UNKNOWN          = 0;

		/// <summary>
		/// Minutes before a cached entry expires; -1 means the attribute was not given.
		/// </summary>
		internal long DurationMinutes;
		private FormatParser file;
		private FormatParser updateInd;
		private FormatParser dependency;
		private FormatParser keyExpression;
		private string key;
		private string priority;
		private string table;
		/// <summary>
		/// In buffered mode the cached value is raw output bytes; in object mode it is the
		/// ObjectStack2 of feed elements.
		/// </summary>
		private int format;
		private PathNode2 xmlTR;
		/// <summary>
		/// True caches parsed feed elements; Prepare sets it false when the source is an .rst or
		/// .aspx page with an output buffer, and raw bytes are cached instead.
		/// </summary>
		public bool useMemoryCache;

		// where we store the cache
		private TeeCacheStream cacheStream;

		// indicates whether the value has been cached
		private bool cached;
		/// <summary>
		/// Resolved path of the cache file. It is non-null only in file mode, which is how Store
		/// tells file mode from key mode.
		/// </summary>
		private string cachedFile;
		private string sourcePath;

		public CacheKeyword(PathNode2 xmlTR) {
			cacheStream = null;
			priority = "default";
			DurationMinutes = -1;
			file = null;
			dependency = null;
			keyExpression = null;
			updateInd = null;
			cachedFile = null;
			table = null;
			key = null;
			useMemoryCache = true;
			cached = false;
			format = UNKNOWN;

			sourcePath = null;

			// store the XmlTransform
			this.xmlTR = xmlTR;
			sourcePath = xmlTR.owner.xmlDeclaration;

			SessionHelper.CreateKeyword(xmlTR.GetParent());
			// The cached content is merged into the parent script's result, so any other parent is
			// rejected when the element is parsed.
			if (string.Equals(xmlTR.GetParent().GetNamespaceValue(), "script", StringComparison.OrdinalIgnoreCase) == false) {
				throw new SourceSyntaxException("mirorel:cache", "Only results of a script can be cached, mirorel:cache cannot be a child of " + xmlTR.GetParent().GetDotNetVersionLabel() + ".", this.xmlTR);
			}

			// get the attributes for this element
			for (ArrayListEnumerator a = (ArrayListEnumerator) this.xmlTR.conditions.CreateCursor(); a.HasNext();) {
				SettingEntry e = ((SettingEntry) (a.Next()));
				string cL = (string) e.GetKey();
				object cm = e.GetValue();
				if (string.Equals(cL, "duration", StringComparison.OrdinalIgnoreCase) == true) {
					try {
						// A non-numeric value such as "ten" fails the parse and becomes a syntax
						// error naming the value.
						DurationMinutes = long.Parse(((string) (cm)));
					} catch(System.Exception w) {
						throw new SourceSyntaxException("mirorel:cache", "Duration is specifed as number of minutes a feed may be cached before it is refreshed, '" + cm + "' does not represent minutes.", this.xmlTR);
					}
				} else {
					if (string.Equals(cL, "file", StringComparison.OrdinalIgnoreCase) == true) {
						file = (new FormatParser(((string) (cm)), this.xmlTR));
					} else {
						if (string.Equals(cL, "key", StringComparison.OrdinalIgnoreCase) == true) {
							keyExpression = new FormatParser(((string) (cm)), this.xmlTR);
						} else {
							if ((string.Equals(cL, "update", StringComparison.OrdinalIgnoreCase)) == true) {
								updateInd = (new FormatParser(((string) (cm)), this.xmlTR));
							} else {
								if (string.Equals(cL, "priority", StringComparison.OrdinalIgnoreCase) == true) {
									cm = ((string) (cm)).ToLower();
									// The value is lowercased first, so "High" and "HIGH" both
									// pass and are stored as "high" for ToCachePriority.
									if ((string.Equals((string) cm, "low", StringComparison.OrdinalIgnoreCase) == false) && (string.Equals((string) cm, "belownormal", StringComparison.OrdinalIgnoreCase) == false) && (string.Equals((string) cm, "normal", StringComparison.OrdinalIgnoreCase) == false) && (string.Equals((string) cm, "abovenormal", StringComparison.OrdinalIgnoreCase) == false) && (string.Equals((string) cm, "high", StringComparison.OrdinalIgnoreCase) == false) && (string.Equals((string) cm, "notremovable", StringComparison.OrdinalIgnoreCase) == false) && (string.Equals((string) cm, "notremoveable", StringComparison.OrdinalIgnoreCase)) == false) {
										throw new SourceSyntaxException("mirorel:cache", "Cache priority must be one of the following: Low, BelowNormal, Normal, AboveNormal, High, NotRemovable.", this.xmlTR);
									}
									priority = ((string) (cm));
								} else {
									if (string.Equals(cL, "dependency", StringComparison.OrdinalIgnoreCase) == true) {
										dependency = (new FormatParser(((string) (cm)), this.xmlTR));
									} else {
										if (string.Equals(cL, "format", StringComparison.OrdinalIgnoreCase) == true) {
											cm = ((string) (cm)).ToLower();
											if ((string.Equals((string) cm, "rss", StringComparison.OrdinalIgnoreCase) == false)) {
												throw new SourceSyntaxException("mirorel:cache", "Format must be one of the following: Rss.", this.xmlTR);
											}
											format = 0;
										} else {
											if (string.Equals(cL, "table", StringComparison.OrdinalIgnoreCase) == true) {
												table = ((string) (cm));
											} else {
												throw new SourceSyntaxException("mirorel:cache", "Unknown attribute " + cL + ".", this.xmlTR);
											}
										}
									}
								}
							}
						}
					}
				}
			}

			// A file cache has no other staleness test, so it needs a duration or a dependency; a
			// key cache may have neither and then never expires.
			if ((DurationMinutes == -1) && (dependency == null) && (file != null)) {
				throw new SourceSyntaxException("mirorel:cache", "The 'duration' (in minutes) or dependency must be specified to use the file cache.", this.xmlTR);
			}
			// When both are given, Prepare uses the key and ignores the file.
			if ((file == null) && (keyExpression == null)) {
				throw new SourceSyntaxException("mirorel:cache", "Either a file or a key must be specified to cache contents.", this.xmlTR);
			}
		}

		/// <summary>
		/// Builds an instance from the values that writeKeyCode emits. A null string leaves the
		/// matching parser null, and there is no attribute validation.
		/// </summary>
		public CacheKeyword(int duration, string file, string key, string priority, string dependency, int format, string table, string update, string sourcePath) {
			this.priority = "default";
			useMemoryCache = true;
			cached = false;

			DurationMinutes = duration;
			if (file != null) {
				this.file = new FormatParser(file, (PathNode2) null);
			}
			if (key != null) {
				keyExpression = new FormatParser(key, (PathNode2) null);
			}
			this.priority = priority;
			if (dependency != null) {
				this.dependency = new FormatParser(dependency, (PathNode2) null);
			}
			this.format = format;
			this.table = table;
			this.sourcePath = sourcePath;
			if (update != null) {
				updateInd = new FormatParser(update, (PathNode2) null);
			}
		}

		/// <summary>
		/// Saves the script's resulting items after a miss. It returns early when the content came
		/// from the cache.
		/// </summary>
		public void Store(RequestContext x, ObjectStack2 jU) {
			if (cached == true) {
				return;
			}
			if ((cachedFile != null) || (key != null)) {
				try {
					if (cachedFile != null) {
						FeedCache.WriteFeedFile(x, jU, cachedFile);
					} else {
						object iu = null;
						if (dependency != null) {
							string ts = (string) dependency.Render(x);
							iu = CacheWriteStream.CreateDependency(ts, x);
						}
						// A positive duration gives an absolute expiry of now plus that many
						// minutes, e.g. 15 gives now + 15 min. Otherwise the entry has no expiry
						// and uses the configured priority.
						if (DurationMinutes > 0) {
							Cache cg = HttpContext.Current.Cache;
							string nR = key;
							object yQ = jU;
							CacheDependency gc = ((CacheDependency) (iu));
							System.DateTime dt = System.DateTime.Now;
							dt = dt.Add(new System.TimeSpan(0, (int) DurationMinutes, 0));
							cg.Insert(nR, yQ, gc, dt, Cache.NoSlidingExpiration);
						} else {
							CacheDependency gc = ((CacheDependency) (iu));
							HttpContext.Current.Cache.Insert(key, jU, gc, Cache.NoAbsoluteExpiration, Cache.NoSlidingExpiration, ToCachePriority(priority), null);
						}
					}
				} catch(System.Exception tT) {
					}
			}
		}

		/// <summary>
		/// On a hit, replays the stored value into the request. On a miss in buffered mode, it
		/// starts capturing the output. A miss in object mode is left for Store.
		/// </summary>
		private void loadFromMemoryCache(RequestContext x) {
			if (HttpContext.Current == null) {
				return;
			}

			object cachedValue = HttpContext.Current.Cache.Get(key);
			if (cachedValue != null) {
				if (useMemoryCache == true) {
					try {
						ObjectStack2 items = (ObjectStack2) cachedValue;
						if (items.GetCount() > 0) {
							// The first stored element fills the current item. Each later one is
							// merged into the source after clearing its attributes and is
							// announced with NotifyOperation, which rebuilds the sequence of
							// items.
							x.PeekItem().MergeChildren((FeedElement) items.GetAt(0), false);
							for (int n = 1; n < items.GetCount(); n++) {
								x.PeekSource().RemoveAttribute("*");
								x.PeekSource().MergeChildren((FeedElement) items.GetAt(n), false);
								x.NotifyOperation(x.PeekSource());
							}
							// This is set only after a non-empty replay. An empty stack or a
							// failed cast leaves it false, so the script runs normally.
							cached = true;
						}
					} catch(System.Exception lE) {
					}
				} else {
					try {
						byte[] data = (byte[]) cachedValue;
						x.GetBuffer().Write(data);
						cached = true;
					} catch(System.Exception lE) {
					}
				}
			} else {
				if (useMemoryCache == false) {
					try {
						string dep = null;
						if (dependency != null) {
							dep = dependency.Render(x);
						}
						// The writer gets the key, the duration, the priority and the rendered
						// dependency, and the tee copies every later write to it until
						// FinishCache.
						CacheWriteStream writer = new CacheWriteStream(key, (int) DurationMinutes, priority, dep);
						TeeCacheStream tee = new TeeCacheStream(x.GetBuffer(), writer, x);
						cacheStream = tee;
						x.SetBuffer(tee);
					} catch(System.Exception eA) {
						x.config.LogException("Could not open the cache file " + cachedFile + ".", eA);
					}
				}
			}
		}

		/// <summary>
		/// Chooses the cache mode and then serves or prepares to capture. Key mode goes through
		/// loadFromMemoryCache. File mode decides freshness from modification times.
		/// </summary>
		public void Prepare(RequestContext x) {
			if ((sourcePath != null) && (sourcePath.EndsWith(".rst") || sourcePath.EndsWith(".aspx")) && (x.GetBuffer() != null)) {
				useMemoryCache = false;
			}

			string pU = null;
			if (keyExpression != null) {
				// Prefixing the application URL keeps equal keys from different applications apart
				// in the shared Cache.
				key = Utilities2.GetAppUrl() + "_" + keyExpression.Render(x);
				loadFromMemoryCache(x);
			} else {
				bool gM = false;
				if (updateInd != null) {
					// update="true" skips reading the file time, so vG stays false and the content
					// is regenerated and rewritten.
					gM = ByteConverter.EqualsOrdinalIgnoreCase(updateInd.Render(x), "true");
				}

				pU = file.Render(x);
				cachedFile = Utilities2.ResolveAppPath(x, pU);

				MIRORELFileService dc = (MIRORELFileService) x.GetService("file.service");
				long ln = 0;
				long sW = 0;

				bool vG = false;
				long eX = 0;
				long gy = 0;

				if (gM == false) {
					try {
						eX = dc.GetLastModified(cachedFile);
						vG = true;
					} catch(System.Exception yD) {
					}
				}

				// With a dependency, the file is fresh while the newest dependency time is below
				// the file's time, e.g. dependencies at 800 and the file at 900.
				if ((vG == true) && (dependency != null)) {
					string an = dependency.Render(x);
					if (string.Equals(an, "", StringComparison.OrdinalIgnoreCase) == false) {
						// get last mod time from possibly multiple files/dirs
						gy = getDependencyModDate(an, dc);
					} else {
						throw new MIRORELException("mirorel:cache", "The dependency list should not be empty.");
					}
					ln = gy;
					sW = eX;
				} else {
					// Without a dependency, the file is fresh while Clock.F() is below its time
					// plus the duration in milliseconds. With eX = 1,000,000 and 10 minutes, sW =
					// 1,600,000.
					ln = Clock.F();
					sW = eX + DurationMinutes * 60L * 1000L;
				}

				FileItem de = new FileItem(sourcePath);
			  // The cached file is also stale if the source file was written after it.
			  if ((vG == true) && (ln < sW) && (de.GetLastWriteTicks() < eX)) {
			    // Use If-Modified-Since and send a 304 Not Modified if
			    // possible
			    bool rc = setHTTPCacheHeaders(x, pU, eX);
			    // True means no 304 was sent, so the body is replayed. False means a 304 was set
			    // and the body is skipped, but cached is still set so the script does not run.
			    if (rc == true) {
			      if (useMemoryCache == true) {
					          parseFileToFeed(x, dc);
			      } else {
								dumpFile(x, dc);
							}
			    } else {
					  cached = true;
			    }
			  } else {
					// On a stale file in object mode nothing is set up here, and Store later
					// writes the file from the item stack.
					if (useMemoryCache == false) {
					  try {
							CacheWriteStream writer = new CacheWriteStream(cachedFile, x);
							TeeCacheStream tee = new TeeCacheStream(x.GetBuffer(), writer, x);
							cacheStream = tee;
							x.SetBuffer(tee);
					  } catch(System.Exception eA) {
				      x.config.LogException("Could not open the cache file " + cachedFile + ".", eA);
						}
			    }
			  }
			}
		}

		/// <summary>
		/// Returns the larger of lastMod and the modification time of fileName. A "dir" is checked
		/// one level deep only, because the recursive calls pass false. Any other type keeps
		/// lastMod.
		/// </summary>
		private long checkDirDependency(string fileName, FileService fs, long lastMod, bool doRecurse) {
			long lastModAbsolute = lastMod;
			object fileType = fs.ReadText(fileName, "");
			if (string.Equals((string) (fileType), "file", StringComparison.OrdinalIgnoreCase) == true) {
				long fileMod = fs.GetLastModified(fileName);
				if (fileMod > lastModAbsolute) {
					lastModAbsolute = fileMod;
				}
			} else {
				if ((string.Equals((string) (fileType), "dir", StringComparison.OrdinalIgnoreCase) == true) && (doRecurse == true)) {
					object files = fs.ListFiles(fileName, "*", "");
					if ((files as ServerInfo[]) != null) {
						for (int i = 0; i < ((ServerInfo[]) (files)).Length; ++i) {
							// Each listed entry's UserName value is used as the path to check.
							long fileMod = checkDirDependency(((ServerInfo[]) (files))[i].UserName, fs, lastModAbsolute, false);
							if (fileMod > lastModAbsolute) {
								lastModAbsolute = fileMod;
							}
						}
					}
				}
			}
			return lastModAbsolute;
		}

		/// <summary>
		/// Splits a comma list and returns the newest modification time among its entries, e.g.
		/// "a.xml,b.xml" at 500 and 800 gives 800. An entry that cannot be read aborts with an
		/// exception that names it.
		/// </summary>
		private long getDependencyModDate(string deps, MIRORELFileService fs) {
			long lastModAbsolute = 0;
			ObjectStack2 d3 = Utilities2.SplitWords(deps, ",");

			for (int i = 0; i < d3.GetCount(); ++i) {
				string dep = (string) d3.GetAt(i);
				try {
					long fileMod = 0;
					if (fs is FileService) {
						fileMod = checkDirDependency(dep, (FileService) fs, lastModAbsolute, true);
					} else {
						fileMod = fs.GetLastModified(dep);
					}

					if (fileMod > lastModAbsolute) {
						lastModAbsolute = fileMod;
					}
				} catch(System.Exception eM) {
					throw new MIRORELException("mirorel:cache", "Could not check the last modified time for the dependency: " + dep + ". The error was " + MimeCodecException.GetExceptionText(eM));
				}
			}
			return lastModAbsolute;
		}

		/// <summary>
		/// Copies the cache file to the output buffer in 2048-byte chunks until the read returns
		/// -1. It marks the content cached only if the whole copy succeeds.
		/// </summary>
		private void dumpFile(RequestContext x, MIRORELFileService fs) {
			OutputStream ss = null;
			try {
				byte[] pJ = new byte[2048];
				ss = (OutputStream) fs.Open(cachedFile, "r", false);
				int charsRead = 0;
				while((charsRead = ss.j(pJ)) != -1) {
					x.GetBuffer().Write(pJ, 0, charsRead);
				}

				cached = true;
			} catch(System.Exception eS) {
			} finally {
				if (ss != null) {
					try {
						ss.Close();
					} catch(System.Exception c) {
					}
				}
			}
		}

		/// <summary>
		/// Decodes each chunk read from the cache file to text and feeds it to a FeedParser bound
		/// to the request, rebuilding the feed items. Like dumpFile, it sets cached only on
		/// success.
		/// </summary>
		private void parseFileToFeed(RequestContext x, MIRORELFileService fs) {
			OutputStream g = null;
			FeedParser z = new FeedParser(x);
			try {
				byte[] pJ = new byte[2048];
				g = (OutputStream) fs.Open(cachedFile, "r", false);
				int charsRead = 0;
				while((charsRead = g.j(pJ)) != -1) {
					z.ParseText(PemEncodingHelper.DecodeRangeDefault(pJ, 0, charsRead));
				}
				cached = true;
			} catch(System.Exception jw) {
			} finally {
				if (g != null) {
					try {
						g.Close();
					} catch(System.Exception e) {
					}
				}
			}
		}

		/// <summary>
		/// Maps priority names to CacheItemPriority. "default" and any name not listed give Normal.
		/// </summary>
		public static CacheItemPriority ToCachePriority(string b) {
			if (string.Equals(b, "abovenormal", StringComparison.OrdinalIgnoreCase) == true) {
				return CacheItemPriority.AboveNormal;
			} else {
				if (string.Equals(b, "belownormal", StringComparison.OrdinalIgnoreCase) == true) {
					return CacheItemPriority.BelowNormal;
				} else {
					if (string.Equals(b, "default", StringComparison.OrdinalIgnoreCase) == true) {
						return CacheItemPriority.Normal;
					} else {
						if (string.Equals(b, "high", StringComparison.OrdinalIgnoreCase) == true) {
							return CacheItemPriority.High;
						} else {
							if (string.Equals(b, "low", StringComparison.OrdinalIgnoreCase) == true) {
								return CacheItemPriority.Low;
							} else {
								if (string.Equals(b, "normal", StringComparison.OrdinalIgnoreCase) == true) {
									return CacheItemPriority.Normal;
								} else {
									if (b.Equals("notremovable")== true) {
										return CacheItemPriority.NotRemovable;
									} else {
										return CacheItemPriority.Normal;
									}
								}
							}
						}
					}
				}
			}
		}

		// Set the Last-Modified and Etag headers. If it was a cache
		// hit, return false and set the appropriate status code.
		private bool setHTTPCacheHeaders(RequestContext x, string f, long file_last_modified) {

			bool ps = true;
			if (HttpContext.Current != null) {
				// must do etags first.
				string gT = Utilities2.ComputeEtag(x, f, "" + file_last_modified);

				// Convert Date to HTTP format (ensure it's in GMT)
				System.DateTime mR = new System.DateTime(PathUtil.X(file_last_modified)).ToUniversalTime();
				HttpContext.Current.Response.AddHeader("Last-Modified", mR.ToString("R"));
				HttpContext.Current.Response.AddHeader("Etag", gT);

				System.DateTime gD = new System.DateTime(0);
				string hh = HttpContext.Current.Request.Headers["If-Modified-Since"];
				if (hh != null) {
					try {
						gD = System.DateTime.ParseExact(hh, "R", null);
					} catch(System.Exception ut) {
						// An unparsable If-Modified-Since returns true before the Etag check. The
						// response headers are already added, but no 304 is sent.
						return ps;
					}
				}

				// Both times are cut to whole seconds because HTTP dates carry no fractions. A
				// file at 100.7 s and a header at 100 s both give 100, so a 304 is sent.
				long ju = mR.Ticks / 10000000L;
				long oz = gD.Ticks / 10000000L;
				// With no If-Modified-Since header, gD stays at tick 0, so this matches only if
				// the file time also rounds to zero seconds.
				if (oz >= ju) {
					HttpResponse cO = HttpContext.Current.Response;
					cO.StatusCode = 304;
					cO.StatusDescription = "Not Modified";
					ps = false;
				}

				string[] ta = HttpContext.Current.Request.Headers.GetValues("If-None-Match");
				if (ta != null) {
					// Any one matching Etag among the header values is enough to send a 304.
					for (int i = 0; i < ta.Length; i++) {
						string h3 = ta[i];
						if (gT == h3) {
							HttpResponse dJ = HttpContext.Current.Response;
							dJ.StatusCode = 304;
							dJ.StatusDescription = "Not Modified";
							ps = false;
						}
					}
				}
			}

			return ps;
		}

		public bool HasCompleted() {
			return cached;
		}

		/// <summary>
		/// Commits the tee's copy only when the script ended without an exception, so partial
		/// output is never cached. A commit failure is logged.
		/// </summary>
		public void FinishCache(RequestContext x, System.Exception nT) {
			try {
				// Only write the response out to the cache if it succeeded.
				if (cacheStream != null && nT == null) {
					cacheStream.CloseCache();
				}
			} catch(System.Exception lH) {
				x.config.LogException("Could not write to the cache.", lH);
				}
		}

		/// <summary>
		/// Always throws: a DefaultCodeBuilder gets the compileRoot error, and any other builder
		/// gets ThrowUnsupported.
		/// </summary>
		public void Compile(CodeBuilder e) {
			if (e is DefaultCodeBuilder) {
				compileRoot((DefaultCodeBuilder) e);
			} else {
				e.ThrowUnsupported("mirorel:cache");
			}
		}

		private void compileRoot(DefaultCodeBuilder e) {
			throw new MIRORELException("mirorel:compile", "MIRORELCacheKeyWord only should be compiled via MIRORELRootKeyWord.");
		}

		public string GetKey(CodeBuilder e) {
			if (e is DefaultCodeBuilder) {
				return writeKeyCode((DefaultCodeBuilder) e);
			}
			e.ThrowUnsupported("mirorel:cache");
			return null;
		}

		/// <summary>
		/// Emits a declaration of a new cache object and returns its variable name. The nine
		/// arguments follow the second constructor's parameter order, and the last is the code text
		/// "getFileBeingParsed()" for the source path.
		/// </summary>
		private string writeKeyCode(DefaultCodeBuilder e) {
			if (xmlTR != null) {
				e.WriteCommentFor(xmlTR).NewLine();
			}
			object[] args = new object[9];
			args[0] = DurationMinutes;
			args[1] = file;
			args[2] = keyExpression;
			args[3] = priority;
			args[4] = dependency;
			args[5] = format;
			args[6] = table;
			args[7] = updateInd;
			args[8] = "getFileBeingParsed()";
			object name = e.NewVariableDeclaration("MIRORELCacheKeyWord", args);
			e.EndStatement();
			return (string) name;
		}

		public string GetSourcePath() {
			return sourcePath;
		}

		public void SetSourcePath(string e) {
			sourcePath = e;
		}
	}
}
