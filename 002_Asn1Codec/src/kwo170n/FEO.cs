/*
 * Manages a keyring and a current key, and exposes key operations, settings by name, and logging
 * to an optional listener. The public operation wrappers pack their arguments into an object array
 * and call Execute with an operation number. Execute dispatches to a private worker and returns
 * its text result, or "" for workers with no result. The workers share the keyring in base.f and
 * the current key in settings.i; most of them first check that a current key exists and, where
 * they sign or change it, that its secret part is available. The listing workers clear iyb,
 * collect tab-separated rows in it through AppendRow, and return its text. Log text passes through
 * Vh, VM and VF, which are gated by the level in d, and every notification reaches eventSink only
 * when one was supplied.
 */
using System.Collections;
using System;
using System.IO;

namespace kwo170n
{
	/// <summary>
	/// Settings such as hash, key length and file names are read and written by name through dx.
	/// Progress and key details are written through the level-gated log methods near the end of the
	/// class.
	/// </summary>
	internal sealed class FEO : FEB
	{
		/// <summary>
		/// Operation codes that Execute switches on. Most wrappers pass the matching literal number
		/// rather than the constant, so a renumbering must change both places.
		/// </summary>
		private const int OpListKeys = 0;

		private const int OpSaveKeyring = 1;

		private const int OpImportKeyFile = 2;

		private const int OpDeleteKey = 3;

		private const int OpCreateKey = 4;

		private const int OpAddUserId = 5;

		private const int OpExportSecretKey = 6;

		private const int OpSignUserId = 7;

		private const int OpChangeExpiration = 8;

		private const int OpChangePassphrase = 9;

		private const int OpExportPublicKey = 10;

		private const int OpListSignatures = 11;

		private const int OpListSubkeys = 12;

		private const int OpReset = 13;

		private const int OpLoadKeyring = 14;

		private const int OpVerifyPassphrase = 15;

		private const int OpImportKeyData = 16;

		private const int OpRevokeKey = 17;

		private const int OpAddRevoker = 18;

		/// <summary>
		/// Bit length for the subkey when CreateKey runs. Zero, the default, makes CreateKey pass
		/// the main key length in settings.j instead.
		/// </summary>
		private int dsaSubKeyLength;

		/// <summary>
		/// Passed unchanged to the keyring's create call. It defaults to 15 and can be changed
		/// through the "KeyUsage" setting.
		/// </summary>
		private int keyUsage;

		/// <summary>
		/// Defaults to "CAST5". Enabling "UseFipsCompliantAlgorithms" switches it to "AES128" while
		/// it still holds CAST5.
		/// </summary>
		private GrowableByteBuffer keyEncryptionAlgorithm;

		/// <summary>
		/// Paired with settings.U on every load, save and import call. It defaults to
		/// "secring.gpg".
		/// </summary>
		private GrowableByteBuffer secretKeyringFile;

		/// <summary>
		/// Set through the "RevocationReason" setting and passed to the revocation in RevokeKey.
		/// Reading that setting returns the current key's value, not this buffer.
		/// </summary>
		private GrowableByteBuffer revocationReason;

		/// <summary>
		/// Stays null unless the constructor's first argument is an FEu. While it is null, each
		/// forwarding method at the end of the class does nothing.
		/// </summary>
		private FEu eventSink;

		/// <summary>
		/// Shared state: current key (i), public keyring file (U), signature hash name (D),
		/// revocation output (w), key length (j), hash auto-select flag (O) and revocation code
		/// (b).
		/// </summary>
		private nLi.M settings;

		/// <summary>
		/// The first argument becomes the listener only if it is an FEu. The second argument goes
		/// to the base constructor.
		/// </summary>
		public FEO(object ac, object al)
			: base(al)
		{
			// The settings object and every GrowableByteBuffer field must exist before InitDefaults writes into
			// them.
			settings = new nLi.M();
			A = new GrowableByteBuffer();
			base.f = new FRB();
			iyb = new GrowableByteBuffer();
			bool am;
			object ao = new GrowableByteBuffer();
			settings.w = (ao as GrowableByteBuffer);
			object aq = new GrowableByteBuffer();
			settings.D = (aq as GrowableByteBuffer);
			keyEncryptionAlgorithm = new GrowableByteBuffer();
			iyc = new GrowableByteBuffer();
			object ar = new GrowableByteBuffer();
			settings.U = (ar as GrowableByteBuffer);
			secretKeyringFile = new GrowableByteBuffer();
			revocationReason = new GrowableByteBuffer();
			eventSink = null;
			// A null argument or a value of any other type leaves eventSink null, so no
			// notifications are sent.
			am = !(ac is FEu);
			if (!am)
			{
				eventSink = (FEu)ac;
			}
			// Defaults are applied before the keyring and the current key are attached, so both
			// see the configured hash, key length and file names from the start.
			InitDefaults();
			base.f.m(this);
			object @as = new FEa();
			settings.i = (@as as FEa);
			// An empty FEa becomes the current key and gets the same JW/Jt hookup that a() gives
			// every key it installs.
			settings.i.JW(this);
			settings.i.Jt(this);
		}

		/// <summary>
		/// Returns the current key. After construction this key is always set, because a() replaces
		/// null with an empty FEa.
		/// </summary>
		public FEa Q()
		{
			object ac = settings.i;
			return (FEa)ac;
		}

		/// <summary>
		/// Installs ac as the current key, or a fresh empty FEa when ac is null, so settings.i is
		/// non-null afterwards. Every key installed here is passed this instance through JW and Jt.
		/// </summary>
		public void a(FEa ac)
		{
			FEO am = this;
			RdE al = ac != null ? ((RdE)ac) : ((RdE)new FEa());
			am.settings.i = (FEa)(object)al;
			settings.i.JW(this);
			settings.i.Jt(this);
		}

		/// <summary>
		/// Returns the text stored in A by the last L call. Reset clears it.
		/// </summary>
		public string T()
		{
			object ac = A.i();
			return (string)ac;
		}

		/// <summary>
		/// Clears the keyring and then either starts with an empty current key or loads ac with the
		/// configured keyring file names and selects the "*" match. ac is stored in A in both
		/// cases.
		/// </summary>
		public void L(string ac)
		{
			base.f.T();
			// The empty-key branch is taken only when FgL.pa accepts ac and both file names pass
			// their Sc checks against the defaults. If any one of the three checks fails, the
			// keyring is loaded.
			bool al = !FgL.pa(ac) || !settings.U.Sc("pubring.gpg") || !secretKeyringFile.Sc("secring.gpg");
			if (!al)
			{
				this.a((FEa)null);
			}
			else
			{
				base.f.f(ac, settings.U.i(), secretKeyringFile.i());
				this.a(base.f.J("*"));
			}
			A.m(ac);
		}

		/// <summary>
		/// Runs operation 0 and returns the tab-separated key rows, or "" when the keyring has no
		/// keys.
		/// </summary>
		public string J()
		{
			System.IConvertible ac = this.Execute(0, (object[])null);
			return (object)ac as string;
		}

		/// <summary>
		/// Saves the keyring under ac, together with the configured public and secret keyring file
		/// names.
		/// </summary>
		public void i(string ac)
		{
			object al;
			System.Array am = new object[1];
			((object)am as object[])[0] = ac;
			al = (object)am as object[];
			this.Execute(1, (object[])((object)al));
		}

		/// <summary>
		/// Imports key file ac. The match for selector al then becomes the current key.
		/// </summary>
		public void J(string ac, string al)
		{
			object am;
			System.Array ao = new object[2];
			((object)ao as object[])[0] = ac;
			((object[])((object)ao))[1] = al;
			am = (object)ao as object[];
			this.Execute(2, (object[])((object)am));
		}

		/// <summary>
		/// The whole array length is sent as the byte count. A null array throws
		/// NullReferenceException here, before Execute runs.
		/// </summary>
		public void v(byte[] ac, string al)
		{
			int am = ac.Length;
			System.Array ao;
			System.Array aq = new object[3];
			((object)aq as object[])[0] = ac;
			((object)aq as object[])[1] = am;
			((object[])((object)aq))[2] = al;
			ao = (object[])((object)aq);
			this.Execute(16, (object)ao as object[]);
		}

		/// <summary>
		/// Deletes the keys matching ac. The current key is reselected if it was one of them.
		/// </summary>
		public void f(string ac)
		{
			object al;
			System.Array am = new object[1];
			((object[])((object)am))[0] = ac;
			al = (object[])((object)am);
			this.Execute(3, (object[])((object)al));
		}

		/// <summary>
		/// Creates a key. Both strings go first in the keyring's create call, followed by the
		/// configured sizes and algorithms.
		/// </summary>
		public void Q(string ac, string al)
		{
			object am;
			object ao = new object[2];
			((object[])(ao))[0] = ac;
			((object[])(ao))[1] = al;
			am = (object[])ao;
			this.Execute(4, (object[])am);
		}

		/// <summary>
		/// Routes through Execute so that a CodedException thrown while loading is reported before
		/// it is rethrown.
		/// </summary>
		public void v(string ac)
		{
			object al;
			System.Array am = new object[1];
			((object)am as object[])[0] = ac;
			al = (object)am as object[];
			this.Execute(FEO.OpLoadKeyring, (object[])((object)al));
		}

		/// <summary>
		/// Adds user id ac to the current key, which must include its secret part.
		/// </summary>
		public void y(string ac)
		{
			object al;
			System.Array am = new object[1];
			((object)am as object[])[0] = ac;
			al = (object[])((object)am);
			this.Execute(5, (object[])((object)al));
		}

		/// <summary>
		/// Writes the current secret key to file ac. al selects ASCII armor.
		/// </summary>
		public void X(string ac, bool al)
		{
			System.Array am;
			object ao = new object[2];
			((object)ao as object[])[0] = ac;
			((object[])((object)ao))[1] = al;
			am = (object[])ao;
			this.Execute(6, (object)am as object[]);
		}

		/// <summary>
		/// Signs user id ac of the current key with the key matched by al. The value "*" skips the
		/// check that the user id exists.
		/// </summary>
		public void a(string ac, string al)
		{
			object am;
			System.Array ao = new object[2];
			((object[])((object)ao))[0] = ac;
			((object)ao as object[])[1] = al;
			am = (object[])((object)ao);
			this.Execute(7, (object[])((object)am));
		}

		/// <summary>
		/// ac is passed through FgL.y before it becomes the current key's expiration, the same
		/// conversion CreateKey applies to G.
		/// </summary>
		public void P(int ac)
		{
			System.Array al;
			object am = new object[1];
			(am as object[])[0] = ac;
			al = (object[])am;
			this.Execute(8, (object[])((object)al));
		}

		/// <summary>
		/// Replaces the passphrase of the current key's secret part.
		/// </summary>
		public void r(string ac)
		{
			System.Array al;
			object am = new object[1];
			((object[])((object)am))[0] = ac;
			al = (object[])((object)am);
			this.Execute(9, (object)al as object[]);
		}

		/// <summary>
		/// Writes the current public key to file ac. al selects ASCII armor.
		/// </summary>
		public void N(string ac, bool al)
		{
			System.Array am;
			object ao = new object[2];
			((object[])(ao))[0] = ac;
			(ao as object[])[1] = al;
			am = (object[])ao;
			this.Execute(10, (object)am as object[]);
		}

		/// <summary>
		/// Returns the rows collected while the current key lists its signatures.
		/// </summary>
		public string w()
		{
			System.IConvertible ac = this.Execute(FEO.OpListSignatures, (object[])null);
			return (string)((object)ac);
		}

		/// <summary>
		/// Returns the rows collected while the current key lists its subkeys.
		/// </summary>
		public string N()
		{
			System.IComparable<string> ac = this.Execute(12, (object[])null);
			return (string)((object)ac);
		}

		/// <summary>
		/// VerifyPassphrase yields "TRUE" on success and "" otherwise. The bool comes from passing
		/// that text to aR.h and checking for a result above zero.
		/// </summary>
		public bool m(string ac)
		{
			object al;
			bool am;
			System.Array ao = new object[1];
			((object)ao as object[])[0] = ac;
			al = (object)ao as object[];
			am = aR.h<string>(this.Execute(15, (object[])al), 'ϭ', 'Έ') > 0;
			return am;
		}

		/// <summary>
		/// Returns the armored revocation text that RevokeKey also leaves in settings.w.
		/// </summary>
		public string J(string ac)
		{
			System.Array al;
			System.IEquatable<string> am;
			object ao = new object[1];
			((object[])(ao))[0] = ac;
			al = (object[])ao;
			am = this.Execute(FEO.OpRevokeKey, (object[])((object)al));
			return (object)am as string;
		}

		/// <summary>
		/// Makes the public key matched by ac a designated revoker of the current key.
		/// </summary>
		public void Q(string ac)
		{
			System.Array al;
			System.Array am = new object[1];
			((object[])((object)am))[0] = ac;
			al = (object)am as object[];
			this.Execute(18, (object)al as object[]);
		}

		/// <summary>
		/// Clears the current key, keyring and output buffers. Settings are not returned to their
		/// defaults.
		/// </summary>
		public void P()
		{
			this.Execute(13, (object[])null);
		}

		/// <summary>
		/// Reads or writes one named setting. When ac.a() holds, the method returns the current
		/// value as text. Otherwise it stores the value from ac (yx for numbers, C for text, B for
		/// flags) and returns "". Names not matched here go to base.dx.
		/// </summary>
		protected internal override string dx(RTZ ac)
		{
			object al;
			System.Array am;
			object ao;
			object aq;
			object ar;
			// Each branch tests one name with ac.y. The nesting means the first matching name wins
			// and the remaining names are never tested.
			bool @as = !ac.y("PublicKeyLength");
			if (!@as)
			{
				@as = !ac.a();
				if (!@as)
				{
					ar = ConcatProxy.K<object, object>("", (object)settings.j, 'N', '1');
					return ar as string;
				}
				FEO az = this;
				int at = ac.yx();
				az.settings.j = at;
			}
			else
			{
				@as = !ac.y("DSAPublicSubKeyLength");
				if (!@as)
				{
					@as = !ac.a();
					if (!@as)
					{
						ar = ConcatProxy.K<object, object>("", (object)dsaSubKeyLength, 'ɤ', 'ț');
						return ar as string;
					}
					// Zero or a negative value makes CreateKey reuse settings.j for the subkey
					// length.
					dsaSubKeyLength = ac.yx();
				}
				else
				{
					@as = !ac.y("KeyUsage");
					if (!@as)
					{
						@as = !ac.a();
						if (!@as)
						{
							ar = ConcatProxy.K<object, object>("", (object)keyUsage, 'u', '\n');
							return ar as string;
						}
						keyUsage = ac.yx();
					}
					else
					{
						@as = !ac.y("PublicKeySignatureHashAlgorithm");
						if (!@as)
						{
							@as = !ac.a();
							if (!@as)
							{
								ar = settings.D.i();
								return ar as string;
							}
							// CreateKey, AddUserId, SignUserId, RevokeKey and AddRevoker read this
							// name through FgL.Qu as their starting signature hash.
							settings.D.m(ac.C());
						}
						else
						{
							@as = !ac.y("KeyEncryptionAlgorithm");
							if (!@as)
							{
								@as = !ac.a();
								if (!@as)
								{
									ar = keyEncryptionAlgorithm.i();
									return ar as string;
								}
								keyEncryptionAlgorithm.m(ac.C());
							}
							else
							{
								@as = !ac.y("PublicKeyAlgorithm");
								if (!@as)
								{
									@as = !ac.a();
									if (!@as)
									{
										ar = iyc.i();
										return ar as string;
									}
									iyc.m(ac.C());
								}
								else
								{
									@as = !ac.y("KeyValidityTime");
									if (!@as)
									{
										@as = !ac.a();
										if (!@as)
										{
											ar = ConcatProxy.K<object, object>("", (object)G, 'ˎ', 'ʱ');
											return ar as string;
										}
										// G is the validity value that CreateKey passes through
										// FgL.y. It defaults to 365.
										G = ac.yx();
									}
									else
									{
										// "RawKeyData" is read-only. A write request fails this
										// combined test, tries the remaining names, and ends in
										// base.dx.
										@as = !ac.y("RawKeyData") || !ac.a();
										if (!@as)
										{
											al = new GrowableByteBuffer();
											DumpRawKeyData((GrowableByteBuffer)al);
											ar = ((GrowableByteBuffer)al).i();
											return ar as string;
										}
										@as = !ac.y("ImportAllKeys");
										if (!@as)
										{
											@as = !ac.a();
											if (!@as)
											{
												ar = ConcatProxy.K<object, object>("", (object)base.n, 'ȓ', 'ɬ');
												return ar as string;
											}
											// base.n is passed to both import calls.
											base.n = ac.B();
										}
										else
										{
											@as = !ac.y("PublicKeyringFile");
											if (!@as)
											{
												@as = !ac.a();
												if (!@as)
												{
													ar = settings.U.i();
													return ar as string;
												}
												settings.U.m(ac.C());
											}
											else
											{
												@as = !ac.y("SecretKeyringFile");
												if (!@as)
												{
													@as = !ac.a();
													if (!@as)
													{
														ar = secretKeyringFile.i();
														return ar as string;
													}
													secretKeyringFile.m(ac.C());
												}
												else
												{
													@as = !ac.y("VersionHeader");
													if (!@as)
													{
														@as = !ac.a();
														if (!@as)
														{
															ar = FgL.T();
															return ar as string;
														}
														// The version header is stored through FgL rather
														// than in this object's settings.
														FgL.i(ac.C());
													}
													else
													{
														@as = !ac.y("KeyIdLength");
														if (!@as)
														{
															@as = !ac.a();
															if (!@as)
															{
																ar = ConcatProxy.K<object, object>("", (object)FgL.jds, 'Ć', 'Ź');
																return ar as string;
															}
															// Only 8 is kept as given. Any other value, for
															// example 16 or 0, stores 4.
															FgL.jds = ac.yx() == 8 ? 8 : 4;
														}
														else
														{
															// The three KeyPreferred settings are read-only and
															// come from the current key. A write falls through
															// to the later names and finally to base.dx.
															@as = !ac.y("KeyPreferredSymmetricAlgorithms") || !ac.a();
															if (!@as)
															{
																al = new GrowableByteBuffer();
																this.Q().WL((GrowableByteBuffer)al);
																ar = FgL.WB(11, ((GrowableByteBuffer)al).w());
																return ar as string;
															}
															@as = !ac.y("KeyPreferredHashAlgorithms") || !ac.a();
															if (!@as)
															{
																al = new GrowableByteBuffer();
																this.Q().WO((GrowableByteBuffer)al);
																ar = FgL.WB(21, ((GrowableByteBuffer)al).w());
																return ar as string;
															}
															@as = !ac.y("KeyPreferredCompressionAlgorithms") || !ac.a();
															if (!@as)
															{
																al = new GrowableByteBuffer();
																this.Q().WS((GrowableByteBuffer)al);
																ar = FgL.WB(22, ((GrowableByteBuffer)al).w());
																return ar as string;
															}
															@as = !ac.y("LogLevel");
															if (!@as)
															{
																@as = !ac.a();
																if (!@as)
																{
																	ar = ConcatProxy.K<object, object>("", (object)this.d, 'Ǖ', 'ƪ');
																	return ar as string;
																}
																this.d = ac.yx();
															}
															else
															{
																@as = !ac.y("PreferredSymmetricAlgorithms");
																if (!@as)
																{
																	@as = !ac.a();
																	if (!@as)
																	{
																		// The getter formats FgL's list as text through
																		// TextByteUtil. The setter parses the text back into
																		// bytes and passes the array with its length.
																		ar = TextByteUtil.Hi(TextByteUtil.K(8, FgL.N()));
																		return ar as string;
																	}
																	am = TextByteUtil.v(8, TextByteUtil.HP(ac.C()));
																	FgL.Q((byte[])((object)am), ((byte[])((object)am)).Length);
																}
																else
																{
																	@as = !ac.y("PreferredHashAlgorithms");
																	if (!@as)
																	{
																		@as = !ac.a();
																		if (!@as)
																		{
																			ar = TextByteUtil.Hi(TextByteUtil.K(8, FgL.B()));
																			return ar as string;
																		}
																		ao = TextByteUtil.v(8, TextByteUtil.HP(ac.C()));
																		FgL.J((byte[])ao, ((byte[])ao).Length);
																	}
																	else
																	{
																		@as = !ac.y("PreferredCompressionAlgorithms");
																		if (!@as)
																		{
																			@as = !ac.a();
																			if (!@as)
																			{
																				ar = TextByteUtil.Hi(TextByteUtil.K(8, FgL.E()));
																				return ar as string;
																			}
																			aq = TextByteUtil.v(8, TextByteUtil.HP(ac.C()));
																			FgL.i((byte[])aq, ((byte[])aq).Length);
																		}
																		else
																		{
																			// Both names control the same flag, settings.O,
																			// which turns on automatic hash selection in the key
																			// operations.
																			@as = !ac.y("AutoSelectDSASignatureHashAlgorithm") && !ac.y("EnsureValidDSASignatureHashAlgorithm");
																			if (!@as)
																			{
																				@as = !ac.a();
																				if (!@as)
																				{
																					ar = ConcatProxy.K<object, object>("", (object)settings.O, '¥', 'Ú');
																					return ar as string;
																				}
																				FEO ay = this;
																				bool az = ac.B();
																				ay.settings.O = az;
																			}
																			else
																			{
																				// "Revoker" is read-only and taken from the current
																				// key. A write falls through to the later names.
																				@as = !ac.y("Revoker") || !ac.a();
																				if (!@as)
																				{
																					ar = this.Q().qE();
																					return ar as string;
																				}
																				@as = !ac.y("RevocationCode");
																				if (!@as)
																				{
																					@as = !ac.a();
																					if (!@as)
																					{
																						ar = ConcatProxy.K<object, object>("", (object)this.Q().qu(), '£', 'Ü');
																						return ar as string;
																					}
																					FEO bg = this;
																					int ah = ac.yx();
																					// RevocationCode is written to settings.b, which
																					// RevokeKey uses. Reading it returns the current
																					// key's qu() instead.
																					bg.settings.b = ah;
																				}
																				else
																				{
																					@as = !ac.y("RevocationReason");
																					if (!@as)
																					{
																						@as = !ac.a();
																						if (!@as)
																						{
																							ar = this.Q().qy();
																							return ar as string;
																						}
																						revocationReason.m(ac.C());
																					}
																					else
																					{
																						@as = !ac.y("UseFipsCompliantAlgorithms");
																						if (!@as)
																						{
																							@as = !ac.a();
																							if (!@as)
																							{
																								ar = ConcatProxy.K<object, object>("", (object)FgL.K(), 'ɂ', 'Ƚ');
																								return ar as string;
																							}
																							FgL.Q(ac.B());
																							// Turning FIPS on changes the encryption algorithm
																							// only while it still passes the Sj check against
																							// "CAST5". Other names stay, and turning FIPS off
																							// does not bring CAST5 back.
																							@as = !FgL.K() || !keyEncryptionAlgorithm.Sj("CAST5");
																							if (!@as)
																							{
																								keyEncryptionAlgorithm.m("AES128");
																							}
																						}
																						else
																						{
																							@as = !ac.y("ContinueOnInvalidKey");
																							if (!@as)
																							{
																								@as = !ac.a();
																								if (!@as)
																								{
																									ar = (object)("" + base.f.P());
																									return ar as string;
																								}
																								// This flag is stored on the keyring object, not in
																								// this object's settings.
																								base.f.r(ac.B());
																							}
																							else
																							{
																								ar = base.dx(ac);
																								return ar as string;
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// Every successful write, and every recognized read-only name handled above, ends here
			// with "".
			ar = (object)"";
			return ar as string;
		}

		/// <summary>
		/// ac selects the worker and al holds its arguments in the order the matching wrapper
		/// packed them. An unknown code runs nothing and returns "".
		/// </summary>
		private string Execute(int ac, object[] al)
		{
			// am starts as "" so that operations without a result, and unknown codes, return an
			// empty string.
			System.IComparable am = "";
			object ao = null;
			object aq;
			System.IEquatable<string> ar;
			try
			{
				try
				{
					int @as = ac;
					switch (@as)
					{
						case 0:
						{
							am = (System.IComparable)this.ListKeys();
							break;
						}

						case 1:
						{
							this.SaveKeyring((string)al[0]);
							break;
						}

						case 14:
						{
							this.L((string)al[0]);
							break;
						}

						case 2:
						{
							ImportKeyFile((string)al[0], (string)al[1]);
							break;
						}

						case 16:
						{
							ImportKeyData((byte[])al[0], (int)al[1], (string)al[2]);
							break;
						}

						case 3:
						{
							DeleteKey((string)al[0]);
							break;
						}

						case 4:
						{
							CreateKey((string)al[0], (string)al[1]);
							break;
						}

						case 5:
						{
							AddUserId((string)al[0]);
							break;
						}

						case 6:
						{
							ExportSecretKey((string)al[0], (bool)al[1]);
							break;
						}

						case 7:
						{
							this.SignUserId((string)al[0], (string)al[1]);
							break;
						}

						case 8:
						{
							this.ChangeExpiration((int)al[0]);
							break;
						}

						case 9:
						{
							this.ChangePassphrase((string)al[0]);
							break;
						}

						case 10:
						{
							this.ExportPublicKey((string)al[0], (bool)al[1]);
							break;
						}

						case 11:
						{
							am = (System.IComparable)ListSignatures();
							break;
						}

						case 12:
						{
							am = (System.IComparable)this.ListSubkeys();
							break;
						}

						case 13:
						{
							Reset();
							break;
						}

						case 15:
						{
							am = (System.IComparable)VerifyPassphrase((string)al[0]);
							break;
						}

						case 17:
						{
							am = (System.IComparable)this.RevokeKey((string)al[0]);
							break;
						}

						case 18:
						{
							AddRevoker((string)al[0]);
							break;
						}
					}
				}
				catch (CodedException ax)
				{
					// The exception is kept instead of being rethrown here, so that the finally
					// block can report its code and message and then rethrow it.
					aq = ax;
					ao = aq as CodedException;
				}
			}
			finally
			{
				// Only CodedException failures are reported to the listener through FF before being rethrown.
				// Other exceptions pass through unreported.
				bool at = ao as CodedException == null;
				if (!at)
				{
					this.FF(((CodedException)ao).T(), ((CodedException)ao).B());
					throw ao as CodedException;
				}
			}
			ar = (object)am as string;
			return (object)ar as string;
		}

		/// <summary>
		/// The three buffers are reused and cleared for each key. For each key, C logs the key,
		/// notifies the listener and appends a row, and Yl then writes the key's detail to the log.
		/// </summary>
		private string ListKeys()
		{
			// Clearing iyb first makes the result hold only this listing's rows. With no keys the
			// loop does not run and "" is returned.
			iyb.D();
			Vh("Listing keys from current keyring");
			object ac = new GrowableByteBuffer();
			object al = new GrowableByteBuffer();
			object am = new GrowableByteBuffer();
			System.Collections.ArrayList ao = base.f.w();
			int aq = 0;
			while (aq < ((ObjectVector)((object)ao)).v())
			{
				object ar = (FEa)((ObjectVector)((object)ao)).r(aq);
				(ac as GrowableByteBuffer).D();
				((GrowableByteBuffer)al).D();
				((GrowableByteBuffer)am).D();
				((FEa)ar).a((GrowableByteBuffer)ac);
				((FEa)ar).v((GrowableByteBuffer)al);
				(ar as FEa).i((GrowableByteBuffer)am);
				this.C((ac as GrowableByteBuffer).i(), ((GrowableByteBuffer)al).i(), ((GrowableByteBuffer)am).i(), (ar as FEa).f(), (ar as FEa).y(), (ar as FEa).a());
				Yl((FEa)ar, true, true);
				aq++;
			}
			System.Collections.IEnumerable @as;
			Vh("Finished key listing");
			@as = (System.Collections.IEnumerable)iyb.i();
			return (object)@as as string;
		}

		/// <summary>
		/// Saves to ac together with the two configured keyring file names.
		/// </summary>
		private void SaveKeyring(string ac)
		{
			base.f.y(ac, settings.U.i(), secretKeyringFile.i());
		}

		/// <summary>
		/// The selector buffer is passed to the import and read again afterwards. Whatever text the
		/// import leaves in it is used to look up the new current key.
		/// </summary>
		private void ImportKeyFile(string ac, string al)
		{
			object am = new GrowableByteBuffer();
			((GrowableByteBuffer)am).m(al);
			base.f.u(ac, settings.U.i(), secretKeyringFile.i(), (GrowableByteBuffer)am, base.n);
			this.a(base.f.J(((GrowableByteBuffer)am).i()));
			bool ao = settings.i == null;
			if (!ao)
			{
				VM("Current key:");
				Yl(settings.i, true, true);
			}
		}

		/// <summary>
		/// Same flow as ImportKeyFile, but the key material comes from the first al bytes of ac
		/// instead of from a file.
		/// </summary>
		private void ImportKeyData(byte[] ac, int al, string am)
		{
			object ao = new GrowableByteBuffer();
			((GrowableByteBuffer)ao).m(am);
			base.f.y(ac, al, (GrowableByteBuffer)ao, base.n);
			this.a(base.f.J(((GrowableByteBuffer)ao).i()));
			bool aq = settings.i == null;
			if (!aq)
			{
				VM("Current key:");
				Yl(settings.i, true, true);
			}
		}

		/// <summary>
		/// Before deleting, the method records whether ac matches the current key through JJ or Ji.
		/// Only in that case is the current key reselected afterwards from the "*" lookup, so it
		/// does not stay set to a deleted key.
		/// </summary>
		private void DeleteKey(string ac)
		{
			bool al = false;
			bool am = settings.i == null;
			if (!am)
			{
				al = settings.i.JJ(ac) || settings.i.Ji(ac);
			}
			base.f.a(ac);
			am = !al;
			if (!am)
			{
				this.a(base.f.J("*"));
			}
		}

		/// <summary>
		/// am starts as a copy of the configured hash name. With auto-select on, the digest size
		/// follows the key length, FgL.X picks a hash for the public key algorithm and that size,
		/// and the result replaces the copy. settings.D itself is never changed.
		/// </summary>
		private void CreateKey(string ac, string al)
		{
			object am = new GrowableByteBuffer();
			Vh("Starting to create key");
			((GrowableByteBuffer)am).SN(settings.D);
			int ao;
			object aq;
			object ar;
			bool @as = !settings.O;
			if (!@as)
			{
				// Size by key length: 3072 or more gives 256, from 2048 to 3071 gives 224, and
				// anything lower gives 160. For example, the default length of 1024 gives 160 and
				// 4096 gives 256.
				ao = 160;
				@as = settings.j < 3072;
				if (!@as)
				{
					ao = 256;
				}
				else
				{
					@as = settings.j < 2048;
					if (!@as)
					{
						ao = 224;
					}
				}
				((GrowableByteBuffer)am).m(FgL.QW(FgL.X(iyc.i(), ao, FgL.Qu((am as GrowableByteBuffer).i()))));
				// The change is logged only when the chosen name differs from the configured one.
				@as = (am as GrowableByteBuffer).Sj(settings.D.i());
				if (!@as)
				{
					aq = new GrowableByteBuffer();
					((GrowableByteBuffer)aq).m("Auto change signature hash algorithm to \"");
					((GrowableByteBuffer)aq).S((am as GrowableByteBuffer).i());
					(aq as GrowableByteBuffer).S("\"");
					Vh((aq as GrowableByteBuffer).i());
				}
			}
			// The keyring returns the new key, and a() makes it current, or an empty key if the
			// returned value is not an FEa.
			ar = base.f.y(ac, al, settings.j, dsaSubKeyLength > 0 ? dsaSubKeyLength : settings.j, keyUsage, ((GrowableByteBuffer)am).i(), keyEncryptionAlgorithm.i(), iyc.i(), FgL.y(G));
			this.a(ar as FEa);
		}

		/// <summary>
		/// Checks run in this order: current key present, secret part present, hash chosen, user id
		/// accepted by FgL.S (code 121), hash supported (code 126). Only then is the id added.
		/// </summary>
		private void AddUserId(string ac)
		{
			object al = new GrowableByteBuffer();
			((GrowableByteBuffer)al).m("Adding user id \"");
			((GrowableByteBuffer)al).S(ac);
			((GrowableByteBuffer)al).S("\" to current key");
			Vh(((GrowableByteBuffer)al).i());
			byte am;
			byte ao;
			bool aq = !(settings.i == null);
			if (!aq)
			{
				throw new CodedException(114, "The key is empty.");
			}
			aq = settings.i.f();
			if (!aq)
			{
				throw new CodedException(114, "The secret key is not available in the current key.");
			}
			am = FgL.Qu(settings.D.i());
			aq = !settings.O;
			if (!aq)
			{
				// Here FgL.X gets the key's own algorithm and its S() value instead of a size
				// derived from settings.j, as CreateKey uses.
				ao = FgL.X(settings.i.y(), settings.i.S(), am);
				aq = ao == am;
				if (!aq)
				{
					am = ao;
					(al as GrowableByteBuffer).m("Auto change signature hash algorithm to \"");
					((GrowableByteBuffer)al).S(FgL.QW(am));
					(al as GrowableByteBuffer).S("\"");
					Vh((al as GrowableByteBuffer).i());
				}
			}
			aq = FgL.S(ac);
			if (!aq)
			{
				throw new CodedException(121, FgL.pH(121));
			}
			// The hash id must pass FgL.w against OpenPgpConstants.HashAlgorithmIds with a count
			// of 7. Otherwise code 126 is raised with the hash name.
			aq = FgL.w(OpenPgpConstants.HashAlgorithmIds, 7, am);
			if (!aq)
			{
				((GrowableByteBuffer)al).m("Unsupported hash: ");
				(al as GrowableByteBuffer).S(FgL.QW(am));
				((GrowableByteBuffer)al).S(".");
				throw new CodedException(126, ((GrowableByteBuffer)al).i());
			}
			settings.i.nR(ac, am);
			VM("Current key:");
			Yl(settings.i, true, true);
			Vh("The user id is added to current key");
		}

		/// <summary>
		/// The secret key from qH() is serialized into a buffer. Armoring, when requested, replaces
		/// that buffer's content through SN before the file is written.
		/// </summary>
		private void ExportSecretKey(string ac, bool al)
		{
			object am = new GrowableByteBuffer();
			((GrowableByteBuffer)am).m("Exporting current secret key to \"");
			((GrowableByteBuffer)am).S(ac);
			(am as GrowableByteBuffer).S("\" ");
			((GrowableByteBuffer)am).S(al ? "with" : "without");
			((GrowableByteBuffer)am).S(" ASCII armor");
			Vh((am as GrowableByteBuffer).i());
			object ao;
			object aq;
			bool ar = !(settings.i == null);
			if (!ar)
			{
				throw new CodedException(114, "The key is empty.");
			}
			ar = settings.i.f();
			if (!ar)
			{
				throw new CodedException(114, "The secret key is not available in the current key.");
			}
			ao = new GrowableByteBuffer();
			VM("Exporting current key");
			FRQ.v(settings.i.qH(), (GrowableByteBuffer)ao);
			Yl(settings.i, true, true);
			ar = !al;
			if (!ar)
			{
				aq = new GrowableByteBuffer();
				VM("Starting ASCII armor encoding");
				// Armor is called with 2 here and with 1 in ExportPublicKey and RevokeKey.
				FEY.v((GrowableByteBuffer)aq, ((GrowableByteBuffer)ao).w(), ((GrowableByteBuffer)ao).O(), 2);
				(ao as GrowableByteBuffer).SN((GrowableByteBuffer)aq);
				VM("Finished ASCII armor encoding");
			}
			this.WriteToFile(ac, (GrowableByteBuffer)ao);
			Vh("Finished exporting secret key");
		}

		/// <summary>
		/// Only the issuer key al needs a secret part. The current key needs only to exist.
		/// </summary>
		private void SignUserId(string ac, string al)
		{
			object am = new GrowableByteBuffer();
			(am as GrowableByteBuffer).m("Signing user id \"");
			(am as GrowableByteBuffer).S(ac);
			(am as GrowableByteBuffer).S("\" of current key by key \"");
			((GrowableByteBuffer)am).S(al);
			(am as GrowableByteBuffer).S("\"");
			Vh((am as GrowableByteBuffer).i());
			byte ao;
			byte aq;
			object ar;
			object @as;
			bool at = !(settings.i == null);
			if (!at)
			{
				throw new CodedException(114, "The key is empty.");
			}
			ao = FgL.Qu(settings.D.i());
			at = !settings.O;
			if (!at)
			{
				aq = FgL.X(settings.i.y(), settings.i.S(), ao);
				at = aq == ao;
				if (!at)
				{
					ao = aq;
					(am as GrowableByteBuffer).m("Auto change signature hash algorithm to \"");
					(am as GrowableByteBuffer).S(FgL.QW(ao));
					((GrowableByteBuffer)am).S("\"");
					Vh(((GrowableByteBuffer)am).i());
				}
			}
			at = FgL.w(OpenPgpConstants.HashAlgorithmIds, 7, ao);
			if (!at)
			{
				(am as GrowableByteBuffer).m("Unsupported hash: ");
				(am as GrowableByteBuffer).S(FgL.QW(ao));
				(am as GrowableByteBuffer).S(".");
				throw new CodedException(126, (am as GrowableByteBuffer).i());
			}
			ar = new GrowableByteBuffer();
			((GrowableByteBuffer)ar).m(ac);
			// The user id "*" skips the JJ existence check.
			at = ((GrowableByteBuffer)ar).Sc("*") || settings.i.JJ(ac);
			if (!at)
			{
				throw new CodedException(114, "The UserId does not exist in the current key.");
			}
			// The issuer is looked up in the keyring and must be an FEa whose f() holds, or code
			// 114 is raised.
			@as = base.f.J(al);
			at = @as is FEa && ((FEa)@as).f();
			if (!at)
			{
				throw new CodedException(114, "The secret key is not available in the issuer key.");
			}
			VM("Issuer key:");
			Yl((FEa)@as, true, true);
			((FEa)@as).JW(this);
			(@as as FEa).Jt(this);
			settings.i.O(ac, (FEa)@as, ao);
			VM("Current key:");
			Yl(settings.i, true, true);
			Vh("Finished signing user id");
		}

		/// <summary>
		/// Requires a current key with its secret part. Otherwise code 114 is raised.
		/// </summary>
		private void ChangeExpiration(int ac)
		{
			bool al = !(settings.i == null);
			if (!al)
			{
				throw new CodedException(114, "The key is empty.");
			}
			al = settings.i.f();
			if (!al)
			{
				throw new CodedException(114, "The secret key is not available in the current key.");
			}
			settings.i.tv(FgL.y(ac));
			VM("Current key:");
			Yl(settings.i, true, true);
		}

		/// <summary>
		/// The passphrase is checked first. When FgL.pa accepts ac, code 122 is raised with FgL's
		/// message before any key checks run.
		/// </summary>
		private void ChangePassphrase(string ac)
		{
			bool al = !FgL.pa(ac);
			if (!al)
			{
				throw new CodedException(122, FgL.pH(122));
			}
			al = !(settings.i == null);
			if (!al)
			{
				throw new CodedException(114, "The key is empty.");
			}
			al = settings.i.f();
			if (!al)
			{
				throw new CodedException(114, "The secret key is not available in the current key.");
			}
			settings.i.tO(ac);
		}

		/// <summary>
		/// Unlike the secret export, this needs only w() or f() to hold on the current key.
		/// Otherwise it raises the "empty" error.
		/// </summary>
		private void ExportPublicKey(string ac, bool al)
		{
			object am = new GrowableByteBuffer();
			(am as GrowableByteBuffer).m("Exporting current public key to \"");
			((GrowableByteBuffer)am).S(ac);
			((GrowableByteBuffer)am).S("\" ");
			(am as GrowableByteBuffer).S(al ? "with" : "without");
			(am as GrowableByteBuffer).S(" ASCII armor");
			Vh((am as GrowableByteBuffer).i());
			object ao;
			object aq;
			bool ar = settings.i != null && (settings.i.w() || settings.i.f());
			if (!ar)
			{
				throw new CodedException(114, "The key is empty.");
			}
			ao = new GrowableByteBuffer();
			VM("Exporting current key");
			FRQ.v(settings.i.qO(), (GrowableByteBuffer)ao);
			Yl(settings.i, true, true);
			ar = !al;
			if (!ar)
			{
				aq = new GrowableByteBuffer();
				VM("Starting ASCII armor encoding");
				FEY.v((GrowableByteBuffer)aq, ((GrowableByteBuffer)ao).w(), ((GrowableByteBuffer)ao).O(), 1);
				(ao as GrowableByteBuffer).SN((GrowableByteBuffer)aq);
				VM("Finished ASCII armor encoding");
			}
			this.WriteToFile(ac, (GrowableByteBuffer)ao);
			Vh("Finished exporting public key");
		}

		/// <summary>
		/// iyb is cleared after the key check, so whatever is appended to it while qw() runs is the
		/// returned text.
		/// </summary>
		private string ListSignatures()
		{
			Vh("Listing signatures of current key");
			System.IEquatable<string> ac;
			bool al = settings.i != null && (settings.i.w() || settings.i.f());
			if (!al)
			{
				throw new CodedException(114, "The key is empty.");
			}
			iyb.D();
			VM("Current key:");
			Yl(settings.i, true, true);
			settings.i.qw();
			Vh("Finished signature listing");
			ac = (System.IEquatable<string>)iyb.i();
			return (string)((object)ac);
		}

		/// <summary>
		/// Follows the same pattern as ListSignatures, with qf() producing the rows.
		/// </summary>
		private string ListSubkeys()
		{
			Vh("Listing subkeys of current key");
			System.Collections.Generic.IEnumerable<char> ac;
			bool al = settings.i != null && (settings.i.w() || settings.i.f());
			if (!al)
			{
				throw new CodedException(114, "The key is empty.");
			}
			iyb.D();
			VM("Current key:");
			Yl(settings.i, true, true);
			settings.i.qf();
			Vh("Finished subkey listing");
			ac = (System.Collections.Generic.IEnumerable<char>)iyb.i();
			return (string)((object)ac);
		}

		/// <summary>
		/// Returns "TRUE" when ta accepts the passphrase and "" otherwise. The m wrapper turns this
		/// into a bool.
		/// </summary>
		private string VerifyPassphrase(string ac)
		{
			object al;
			object am;
			bool ao = !(settings.i == null);
			if (!ao)
			{
				throw new CodedException(114, "The key is empty.");
			}
			al = "";
			Vh("Starting verify passphrase of current key");
			VM("Current key:");
			Yl(settings.i, true, true);
			al = settings.i.ta(ac) ? "TRUE" : "";
			Vh("Finished verify passphrase");
			am = (object)((string)al);
			return (string)am;
		}

		/// <summary>
		/// Checks follow the other signing workers: current key with secret, hash chosen and
		/// supported. The target is then resolved, revoked with the current key as issuer, and its
		/// revocation armored into settings.w, which is returned.
		/// </summary>
		private string RevokeKey(string ac)
		{
			object al = new GrowableByteBuffer();
			((GrowableByteBuffer)al).m("Revoking key \"");
			((GrowableByteBuffer)al).S(ac);
			(al as GrowableByteBuffer).S("\" by current key");
			Vh((al as GrowableByteBuffer).i());
			// Cleared first so that a failure partway through leaves no text from an earlier
			// revocation.
			settings.w.D();
			byte am;
			byte ao;
			object aq;
			RdE ar;
			object @as;
			System.IEquatable<string> at;
			bool ax = !(settings.i == null);
			if (!ax)
			{
				throw new CodedException(114, "The key is empty.");
			}
			ax = settings.i.f();
			if (!ax)
			{
				throw new CodedException(114, "The secret key is not available in the current key.");
			}
			am = FgL.Qu(settings.D.i());
			ax = !settings.O;
			if (!ax)
			{
				ao = FgL.X(settings.i.y(), settings.i.S(), am);
				ax = ao == am;
				if (!ax)
				{
					am = ao;
					((GrowableByteBuffer)al).m("Auto change signature hash algorithm to \"");
					((GrowableByteBuffer)al).S(FgL.QW(am));
					((GrowableByteBuffer)al).S("\"");
					Vh(((GrowableByteBuffer)al).i());
				}
			}
			ax = FgL.w(OpenPgpConstants.HashAlgorithmIds, 7, am);
			if (!ax)
			{
				(al as GrowableByteBuffer).m("Unsupported hash: ");
				(al as GrowableByteBuffer).S(FgL.QW(am));
				((GrowableByteBuffer)al).S(".");
				throw new CodedException(126, (al as GrowableByteBuffer).i());
			}
			aq = new GrowableByteBuffer();
			(aq as GrowableByteBuffer).m(ac);
			// An empty selector or "*" is replaced by a key id written into aq by the current
			// key's v(). That id then picks the target.
			ax = (aq as GrowableByteBuffer).O() > 0 && !(aq as GrowableByteBuffer).Sc("*");
			if (!ax)
			{
				settings.i.v((GrowableByteBuffer)aq);
				(al as GrowableByteBuffer).m("Use key id \"");
				(al as GrowableByteBuffer).S(((GrowableByteBuffer)aq).i());
				((GrowableByteBuffer)al).S("\"");
				VM(((GrowableByteBuffer)al).i());
			}
			ar = null;
			// If the selector matches the current key, it is revoked by itself. Otherwise the
			// target is found in the keyring through Vs.
			ax = !settings.i.Ji((aq as GrowableByteBuffer).i());
			if (!ax)
			{
				ar = settings.i;
			}
			else
			{
				ar = Vs((aq as GrowableByteBuffer).i());
			}
			ax = !((object)ar as FEa == null);
			if (!ax)
			{
				throw new CodedException(114, "Target key is not found.");
			}
			VM("Current key:");
			Yl(settings.i, true, true);
			((object)ar as FEa).i(settings.i, (aq as GrowableByteBuffer).i(), am, settings.b, revocationReason.i());
			VM("Revoked key:");
			Yl((object)ar as FEa, true, true);
			Vh("The key is revoked");
			@as = new GrowableByteBuffer();
			((FEa)((object)ar)).nY((aq as GrowableByteBuffer).i(), (GrowableByteBuffer)@as);
			FEY.v(settings.w, (@as as GrowableByteBuffer).w(), (@as as GrowableByteBuffer).O(), 1);
			at = (System.IEquatable<string>)settings.w.i();
			return (string)((object)at);
		}

		/// <summary>
		/// Requires a current key with its secret part. A key matching ac itself is rejected with
		/// code 138 before any lookup.
		/// </summary>
		private void AddRevoker(string ac)
		{
			object al = new GrowableByteBuffer();
			(al as GrowableByteBuffer).m("Adding revoker \"");
			((GrowableByteBuffer)al).S(ac);
			((GrowableByteBuffer)al).S("\" to current key");
			Vh((al as GrowableByteBuffer).i());
			byte am;
			byte ao;
			object aq;
			bool ar = !(settings.i == null);
			if (!ar)
			{
				throw new CodedException(114, "The key is empty.");
			}
			ar = settings.i.f();
			if (!ar)
			{
				throw new CodedException(114, "The secret key is not available in the current key.");
			}
			ar = !settings.i.JJ(ac);
			if (!ar)
			{
				throw new CodedException(138, "You cannot appoint a key as its own designated revoker.");
			}
			am = FgL.Qu(settings.D.i());
			ar = !settings.O;
			if (!ar)
			{
				ao = FgL.X(settings.i.y(), settings.i.S(), am);
				ar = ao == am;
				if (!ar)
				{
					am = ao;
					(al as GrowableByteBuffer).m("Auto change signature hash algorithm to \"");
					((GrowableByteBuffer)al).S(FgL.QW(am));
					(al as GrowableByteBuffer).S("\"");
					Vh((al as GrowableByteBuffer).i());
				}
			}
			ar = FgL.w(OpenPgpConstants.HashAlgorithmIds, 7, am);
			if (!ar)
			{
				(al as GrowableByteBuffer).m("Unsupported hash: ");
				((GrowableByteBuffer)al).S(FgL.QW(am));
				((GrowableByteBuffer)al).S(".");
				throw new CodedException(126, ((GrowableByteBuffer)al).i());
			}
			// The revoker is looked up in the keyring through Vs. A miss raises code 114.
			aq = Vs(ac);
			ar = !(aq as FEa == null);
			if (!ar)
			{
				throw new CodedException(114, "Revoker public key is not found.");
			}
			VM("Revoker key:");
			Yl((FEa)aq, true, true);
			// The revoker is added to the current key with false and the chosen hash id.
			settings.i.E((FEa)aq, false, am);
			VM("Current key:");
			Yl(settings.i, true, true);
			Vh("The revoker is added to current key");
		}

		/// <summary>
		/// Configuration such as key length, file names and algorithms is left unchanged. Only the
		/// key, the keyring contents, A and the output buffers are cleared.
		/// </summary>
		private void Reset()
		{
			Vh("Resetting");
			this.a((FEa)null);
			A.D();
			base.f.T();
			iyb.D();
			settings.w.D();
			Vh("Finished reset");
		}

		/// <summary>
		/// Called only from the constructor. The log level 1 means only Vh messages reach the
		/// listener.
		/// </summary>
		private void InitDefaults()
		{
			settings.D.m("SHA256");
			keyEncryptionAlgorithm.m("CAST5");
			settings.U.m("pubring.gpg");
			secretKeyringFile.m("secring.gpg");
			iyc.m("RSA");
			A.D();
			iyb.D();
			settings.w.D();
			settings.j = 1024;
			dsaSubKeyLength = 0;
			keyUsage = 15;
			G = 365;
			this.d = 1;
			base.n = true;
			settings.O = true;
			settings.b = 0;
			revocationReason.D();
		}

		/// <summary>
		/// Writes a keyring section and, when a current key exists, a key section. Each section
		/// starts with a header line, followed by nXk.Y output.
		/// </summary>
		private void DumpRawKeyData(GrowableByteBuffer ac)
		{
			ac.S("=Keyring====================\r\n");
			ac.S(nXk.Y<object>(base.f, 936, 'ϥ'));
			bool al = settings.i == null;
			if (!al)
			{
				ac.S("=Key====================\r\n");
				ac.S(nXk.Y<object>(settings.i, 439, 'Ǻ'));
			}
		}

		/// <summary>
		/// Appends one line for a row of cells, using iyb.y with each cell's w and a values. For
		/// three cells the result is "c0\tc1\tc2\r\n", and an empty row appends nothing.
		/// </summary>
		private void AppendRow(Fpv ac)
		{
			int al;
			bool am = ac.r() > 0;
			if (am)
			{
				for (al = 0; al < ac.r(); al++)
				{
					iyb.y(ac.w(al), ac.a(al));
					am = al >= ac.r() - 1;
					if (!am)
					{
						iyb.SD('\t');
					}
				}
				iyb.S("\r\n");
			}
		}

		/// <summary>
		/// An IOException on open or write is wrapped in CodedException so Execute reports it.
		/// </summary>
		private void WriteToFile(string ac, GrowableByteBuffer al)
		{
			object am = null;
			try
			{
				try
				{
					am = new RiM(ac);
					((RiM)am).ck(al.w(), 0, al.O());
				}
				catch (System.IO.IOException aq)
				{
					object ao = aq;
					throw new CodedException((System.Exception)(ao as System.IO.IOException));
				}
			}
			finally
			{
				bool ar = am as RiM == null;
				if (!ar)
				{
					// A failure while closing is ignored, so it cannot replace an exception from
					// the write or the wrapped CodedException.
					try
					{
						(am as RiM).bF();
					}
					catch (System.IO.IOException)
					{
					}
				}
			}
		}

		/// <summary>
		/// Looks up a key in the keyring by selector. The result is null or an FEa as the keyring
		/// returns it.
		/// </summary>
		public override FEa Vs(string ac)
		{
			RdE al = base.f.J(ac);
			return (FEa)(object)al;
		}

		/// <summary>
		/// Not routed through Execute, so it reports the error through FF itself and then throws
		/// with the same code 114.
		/// </summary>
		public override void Vb(string ac)
		{
			object al = new GrowableByteBuffer();
			((GrowableByteBuffer)al).m("Changing current key to \"");
			(al as GrowableByteBuffer).S(ac);
			((GrowableByteBuffer)al).S("\"");
			Vh((al as GrowableByteBuffer).i());
			object am = base.f.J(ac);
			bool ao = !(am as FEa == null);
			if (!ao)
			{
				this.FF(114, FgL.pH(114));
				throw new CodedException(114, FgL.pH(114));
			}
			Vh("Finished changing key");
			this.a((FEa)am);
		}

		public override void YA(string ac, string al, string[] am)
		{
			this.C(ac, al, am);
		}

		public override void I(string ac, string al, string am, int ao, int aq, string ar, string @as, string at, bool ax)
		{
			this.E(ac, al, am, ao, aq, ar, @as, at, ax);
		}

		public override void l(string ac, string al, string am, string ao, string aq, string ar, int @as, int at)
		{
			S(ac, al, am, ao, aq, ar, @as, at);
		}

		/// <summary>
		/// Logs at level 1 and above. The default is 1, and level 0 silences everything.
		/// </summary>
		public override void Vh(string ac)
		{
			bool al = this.d < 1;
			if (!al)
			{
				ae(ac);
			}
		}

		/// <summary>
		/// Detail messages appear only at level 2 or higher.
		/// </summary>
		public override void VM(string ac)
		{
			bool al = this.d < 2;
			if (!al)
			{
				ae(ac);
			}
		}

		public override void VF(string ac)
		{
			bool al = this.d < 3;
			if (!al)
			{
				ae(ac);
			}
		}

		/// <summary>
		/// At level 3 or above FRS.X gets true for fuller output. Below level 2 nothing is
		/// formatted.
		/// </summary>
		public override void VV(ObjectVector ac)
		{
			object al;
			bool am = this.d < 2;
			if (!am)
			{
				al = new GrowableByteBuffer();
				FRS.X((GrowableByteBuffer)al, ac, (this.d >= 3));
				ae((al as GrowableByteBuffer).i());
			}
		}

		public override void VV(FRS ac)
		{
			bool al = this.d < 2;
			if (!al)
			{
				ae(this.d >= 3 ? nXk.Y<object>(ac, 195, '\u008E') : ac.vg());
			}
		}

		/// <summary>
		/// At level 3 or above the key text is built in its fuller form. al and am are passed
		/// through to K unchanged.
		/// </summary>
		public override void Yl(FEa ac, bool al, bool am)
		{
			bool ao = this.d < 2;
			if (!ao)
			{
				ae(ac.K((this.d >= 3), al, am));
			}
		}

		/// <summary>
		/// Builds a log line for one signature, then notifies the listener and appends an
		/// eight-cell row using the key id reformatted by FgL.L.
		/// </summary>
		protected internal void S(string ac, string al, string am, string ao, string aq, string ar, int @as, int at)
		{
			object ax = new GrowableByteBuffer();
			object ay = new Fpv();
			object az = new GrowableByteBuffer();
			((GrowableByteBuffer)az).m("Found signature info. User id is \"");
			((GrowableByteBuffer)az).S(ac);
			(az as GrowableByteBuffer).S("\", issuer key id is \"");
			(az as GrowableByteBuffer).S(al);
			(az as GrowableByteBuffer).S("\", issuer user id is \"");
			(az as GrowableByteBuffer).S(am);
			((GrowableByteBuffer)az).S("\", public key algorithm is \"");
			((GrowableByteBuffer)az).S(ao);
			(az as GrowableByteBuffer).S("\", hash algorithm is \"");
			(az as GrowableByteBuffer).S(aq);
			((GrowableByteBuffer)az).S("\", creation time is \"");
			((GrowableByteBuffer)az).S(ar);
			(az as GrowableByteBuffer).S("\", signature class is \"");
			int ba = @as;
			// Classes 16 to 19 have names. Any other value leaves the quotes empty in the log
			// text, while the row still holds the number.
			switch (ba)
			{
				case 16:
				{
					((GrowableByteBuffer)az).S("Generic Signature");
					break;
				}

				case 17:
				{
					((GrowableByteBuffer)az).S("Personal Signature");
					break;
				}

				case 18:
				{
					(az as GrowableByteBuffer).S("Casual Signature");
					break;
				}

				case 19:
				{
					(az as GrowableByteBuffer).S("Positive Signature (self-signed)");
					break;
				}
			}
			((GrowableByteBuffer)az).S("\", validity status is \"");
			ba = at;
			// Validity codes 1 to 3 are named. Other codes add no text.
			switch (ba)
			{
				case 1:
				{
					(az as GrowableByteBuffer).S("Invalid");
					break;
				}

				case 2:
				{
					((GrowableByteBuffer)az).S("Valid");
					break;
				}

				case 3:
				{
					(az as GrowableByteBuffer).S("Unknown (the issuer's public key could not be found)");
					break;
				}
			}
			((GrowableByteBuffer)az).S("\"");
			VM((az as GrowableByteBuffer).i());
			(ax as GrowableByteBuffer).m(al);
			FgL.L(ax as GrowableByteBuffer);
			W(ac, (ax as GrowableByteBuffer).i(), am, ao, aq, ar, @as, at);
			((Fpv)ay).C(ac);
			(ay as Fpv).C(((GrowableByteBuffer)ax).i());
			(ay as Fpv).C(am);
			((Fpv)ay).C(ao);
			((Fpv)ay).C(aq);
			((Fpv)ay).C(ar);
			((Fpv)ay).Q(@as);
			(ay as Fpv).Q(at);
			this.AppendRow((Fpv)ay);
		}

		/// <summary>
		/// The listener and the row get the key id reformatted by FgL.L. The row has six cells,
		/// with the secret flag as "True" or "False".
		/// </summary>
		public void C(string ac, string al, string am, bool ao, string aq, int ar)
		{
			object @as = new GrowableByteBuffer();
			object at = new Fpv();
			object ax = new GrowableByteBuffer();
			((GrowableByteBuffer)ax).m("Found a key.  User id is \"");
			((GrowableByteBuffer)ax).S(ac);
			((GrowableByteBuffer)ax).S("\", key id is \"");
			(ax as GrowableByteBuffer).S(al);
			((GrowableByteBuffer)ax).S("\", fingerprint is \"");
			((GrowableByteBuffer)ax).S(am);
			((GrowableByteBuffer)ax).S("\", ");
			((GrowableByteBuffer)ax).S(ao ? "has" : "no");
			((GrowableByteBuffer)ax).S(" secret key, public key algorithm is \"");
			((GrowableByteBuffer)ax).S(aq);
			((GrowableByteBuffer)ax).S("\", key length is \"");
			((GrowableByteBuffer)ax).T(ar);
			(ax as GrowableByteBuffer).S("\"");
			VM(((GrowableByteBuffer)ax).i());
			(@as as GrowableByteBuffer).m(al);
			FgL.L((GrowableByteBuffer)@as);
			Q(ac, ((GrowableByteBuffer)@as).i(), am, ao, aq, ar);
			((Fpv)at).C(ac);
			(at as Fpv).C(((GrowableByteBuffer)@as).i());
			(at as Fpv).C(am);
			((Fpv)at).C(ao ? "True" : "False");
			(at as Fpv).C(aq);
			(at as Fpv).Q(ar);
			this.AppendRow((Fpv)at);
		}

		/// <summary>
		/// Only logs and notifies. No row is added to iyb.
		/// </summary>
		public void C(string ac, string al, string[] am)
		{
			object ao = new GrowableByteBuffer();
			object aq = new GrowableByteBuffer();
			((GrowableByteBuffer)aq).m("Trying passphrase for key(");
			(aq as GrowableByteBuffer).S(ac);
			((GrowableByteBuffer)aq).S(", id=");
			((GrowableByteBuffer)aq).S(al);
			(aq as GrowableByteBuffer).S(")");
			VM(((GrowableByteBuffer)aq).i());
			(ao as GrowableByteBuffer).m(al);
			FgL.L(ao as GrowableByteBuffer);
			H(ac, (ao as GrowableByteBuffer).i(), am);
		}

		/// <summary>
		/// The row holds eight cells: id, fingerprint, algorithm, length, flags, creation,
		/// expiration and revoked. The usage text appears only in the log line and the
		/// notification.
		/// </summary>
		public void E(string ac, string al, string am, int ao, int aq, string ar, string @as, string at, bool ax)
		{
			object ay = new GrowableByteBuffer();
			object az = new Fpv();
			object ba = new GrowableByteBuffer();
			(ba as GrowableByteBuffer).m("Found a subkey. Key id is \"");
			(ba as GrowableByteBuffer).S(ac);
			(ba as GrowableByteBuffer).S("\", fingerprint is \"");
			(ba as GrowableByteBuffer).S(al);
			(ba as GrowableByteBuffer).S("\", public key algorithm is \"");
			((GrowableByteBuffer)ba).S(am);
			((GrowableByteBuffer)ba).S("\", key length is \"");
			((GrowableByteBuffer)ba).T(ao);
			((GrowableByteBuffer)ba).S("\", key flags is \"");
			((GrowableByteBuffer)ba).T(aq);
			((GrowableByteBuffer)ba).S("\", key usage is \"");
			(ba as GrowableByteBuffer).S(ar);
			(ba as GrowableByteBuffer).S("\", creation time is \"");
			(ba as GrowableByteBuffer).S(@as);
			(ba as GrowableByteBuffer).S("\", expiration time is \"");
			((GrowableByteBuffer)ba).S(at);
			(ba as GrowableByteBuffer).S("\", revoked is \"");
			(ba as GrowableByteBuffer).S(ax ? "True" : "False");
			((GrowableByteBuffer)ba).S("\"");
			VM(((GrowableByteBuffer)ba).i());
			(ay as GrowableByteBuffer).m(ac);
			FgL.L(ay as GrowableByteBuffer);
			b(((GrowableByteBuffer)ay).i(), al, am, ao, aq, ar, @as, at, ax);
			(az as Fpv).C((ay as GrowableByteBuffer).i());
			((Fpv)az).C(al);
			((Fpv)az).C(am);
			(az as Fpv).Q(ao);
			(az as Fpv).Q(aq);
			(az as Fpv).C(@as);
			(az as Fpv).C(at);
			((Fpv)az).C(ax ? "True" : "False");
			this.AppendRow((Fpv)az);
		}

		/// <summary>
		/// The error is logged at level 1 and then forwarded to the listener through YI.
		/// </summary>
		public void FF(int ac, string al)
		{
			object am = new GrowableByteBuffer();
			((GrowableByteBuffer)am).m("Error[");
			((GrowableByteBuffer)am).T(ac);
			((GrowableByteBuffer)am).S("]: ");
			(am as GrowableByteBuffer).S(al);
			Vh((am as GrowableByteBuffer).i());
			YI(ac, al);
		}

		/// <summary>
		/// Every forwarder from here down checks eventSink first, so a missing listener makes
		/// notifications no-ops and never an exception.
		/// </summary>
		public override void YI(int ac, string al)
		{
			bool am = eventSink == null;
			if (!am)
			{
				eventSink.nI(ac, al);
			}
		}

		public void W(string ac, string al, string am, string ao, string aq, string ar, int @as, int at)
		{
			bool ax = eventSink == null;
			if (!ax)
			{
				eventSink.x(ac, al, am, ao, aq, ar, @as, at);
			}
		}

		public void Q(string ac, string al, string am, bool ao, string aq, int ar)
		{
			bool @as = eventSink == null;
			if (!@as)
			{
				eventSink.V(ac, al, am, ao, aq, ar);
			}
		}

		public void H(string ac, string al, string[] am)
		{
			bool ao = eventSink == null;
			if (!ao)
			{
				eventSink.Yx(ac, al, am);
			}
		}

		public void b(string ac, string al, string am, int ao, int aq, string ar, string @as, string at, bool ax)
		{
			bool ay = eventSink == null;
			if (!ay)
			{
				eventSink.R(ac, al, am, ao, aq, ar, @as, at, ax);
			}
		}

		public void ae(string ac)
		{
			bool al = eventSink == null;
			if (!al)
			{
				eventSink.zx(ac);
			}
		}
	}
}
