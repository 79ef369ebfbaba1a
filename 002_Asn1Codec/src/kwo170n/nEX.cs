/*
 * Routes each item of provider output either to a callback sink or to a formatter picked from the
 * requested format name, and can also keep every item in a list. lq, D and T share one start step:
 * with no sink, SelectFormatter picks the formatter, then formatter.Iq runs once and state.i
 * records that output has begun. lq handles one item, D ends the output and first reports any
 * pending format error, and T reports an error through the formatter. The expected order is y when
 * a list is wanted, lq for each item, then D.
 */
#pragma warning disable 1591
namespace kwo170n
{
	// Take output from a provider and format it using the final output format
	// which was requested by the client.
	internal sealed class nEX : iu
	{
		/// <summary>
		/// When non-null, items go to kx and SelectFormatter is never called, so formatter stays
		/// null.
		/// </summary>
		private IItemCallback resultSink;

		/// <summary>
		/// Set when a format name cannot be resolved; D reports it through T before closing the
		/// output.
		/// </summary>
		private ua formatError;

		private iZ formatter;

		private nnS outputOperation;

		/// <summary>
		/// state.i is true once formatter.Iq has run; state.l holds the item list created by
		/// y(true).
		/// </summary>
		private Egu.a state;

		public nEX(IItemCallback sink)
		{
			state = new Egu.a();
			this.resultSink = null;
			this.state.i = false;
			this.formatError = null;
			this.formatter = null;
			this.state.l = null;
			this.outputOperation = null;
			this.resultSink = sink;
		}

		// Start collecting the results in a list.
		public void y(bool collect)
		{
			// Each y(true) call starts a new empty list, replacing items collected so far;
			// y(false) leaves the current list as it is.
			if (collect == true)
			{
				this.state.l = new p();
			}
		}

		// Return any list created by this object.
		public p Q()
		{
			// Null unless y(true) was called.
			return this.state.l as p;
		}

		// Copy the data from connector to outputstream 
		public void lq(nnH requestInfo, IFeedElement output)
		{
			// With a sink the formatter stays null, so state.i is never set and this block,
			// including the _opname lookup, runs for every item.
			if (!this.state.i)
			{
				if (this.resultSink == null)
				{
					this.SelectFormatter(requestInfo);
				}
				var nexturi = (IFeedElement)requestInfo.bb();
				// look for _opname to be used 
				var nexturi_output = nexturi.xW("_opname", false) as string;
				// The operation named by "_opname" is looked up in cty.Y and receives the request
				// element; the last one found is kept for later calls.
				if (nexturi_output != null)
				{
					this.outputOperation = (nnS)requestInfo.cty.Y.K(nexturi_output);
				}
				if (this.outputOperation != null)
				{
					this.outputOperation.K(nexturi);
				}
				if (this.formatter != null)
				{
					this.state.i = true;
					this.formatter.Iq(requestInfo);
				}
			}
			IFeedElement output_ziggy = null;
			// When cty.W is set, a copy from IFeedElement.r is collected and sent on instead of
			// output, and RW("*") is then applied to the original.
			if (requestInfo.cty.W)
			{
				output_ziggy = IFeedElement.r(output, false);
				output.RW("*");
			}

			if (this.state.l != null)
			{
				// Without a copy, a new element is filled from output by xY, marked by K(true)
				// when output.g() holds, and added wrapped in nnQ.
				if (output_ziggy == null)
				{
					var newziggy = new IFeedElement();
					if (output.g())
					{
						newziggy.K(true);
					}
					newziggy.xY(output, false);
					this.state.l.Add(new nnQ(newziggy));
				}
				else
				{
					this.state.l.Add(output_ziggy);
				}
			}
			// Sink and formatter are exclusive: an item is sent to kx or to formatter.lq, never to
			// both.
			if (this.resultSink != null)
			{
				nnQ ker = null;
				if (output_ziggy != null)
				{
					ker = new nnQ(output_ziggy);
				}
				else
				{
					ker = new nnQ(output);
				}
				this.resultSink.kx(ker);
			}
			else
			{
				if (this.formatter != null)
				{
					this.formatter.lq(requestInfo, output);
				}
			}
		}

		public void D(nnH requestInfo)
		{
			if (!this.state.i)
			{
				if (this.resultSink == null)
				{
					this.SelectFormatter(requestInfo);
				}
				if (this.formatter != null)
				{
					this.state.i = true;
					this.formatter.Iq(requestInfo);
				}
			}
			// A pending format error is written before Io closes the output. With no sink,
			// selection always leaves some formatter, so this error is reported.
			if (this.formatError != null && this.formatter != null)
			{
				this.T(requestInfo, this.formatError);
			}
			if (this.formatter != null)
			{
				this.formatter.Io(requestInfo);
			}
		}

		// This function picks the formatter for the format requested.
		private void SelectFormatter(nnH requestInfo)
		{
			// Selection runs only while no formatter is set and requestInfo.cub is non-null;
			// otherwise the formatter stays null.
			if (this.formatter == null && requestInfo.cub != null)
			{
				string formatName = requestInfo.cty.cns as string;
				// Names are matched exactly and case-sensitively. Several names share nnv, and csv
				// and tsv share ZX.
				if (formatName != null && !formatName.Equals(""))
				{
					if (formatName.Equals("html"))
					{
						this.formatter = new nkM();
					}
					else
					{
						if (formatName.Equals("json"))
						{
							this.formatter = new nnX();
						}
						else
						{
							if (formatName.Equals("jsonp"))
							{
								this.formatter = new nnM();
							}
							else
							{
								if (formatName.Equals("atom"))
								{
									this.formatter = new uT();
								}
								else
								{
									if (formatName.Equals("rss"))
									{
										this.formatter = new nEi();
									}
									else
									{
										if (formatName.Equals("iqy"))
										{
											this.formatter = new nnv();
										}
										else
										{
											if (formatName.Equals("infoxml"))
											{
												this.formatter = new nnv();
											}
											else
											{
												if (formatName.Equals("info-j"))
												{
													this.formatter = new nnv();
												}
												else
												{
													if (formatName.Equals("raw_response_bytes"))
													{
														this.formatter = new nnv();
													}
													else
													{
														if (formatName.Equals("console"))
														{
															this.formatter = new Zd();
														}
														else
														{
															if (formatName.Equals("dsmetadata"))
															{
																this.formatter = new uL();
															}
															else
															{
																if (formatName.Equals("wsdl"))
																{
																	this.formatter = new nnv();
																}
																else
																{
																	if (formatName.Equals("googlegadgetinfo"))
																	{
																		this.formatter = new nnv();
																	}
																	else
																	{
																		if (formatName.Equals("csv") || formatName.Equals("tsv"))
																		{
																			this.formatter = new ZX();
																		}
																		else
																		{
																			if (formatName.Equals("soap"))
																			{
																				this.formatter = new nRw();
																			}
																			else
																			{
																				if (formatName.Equals("odata"))
																				{
																					this.formatter = new uE();
																				}
																				else
																				{
																					if (formatName.Equals("odata_json"))
																					{
																						this.formatter = new uR();
																					}
																					else
																					{
																						if (formatName.Equals("dsdefault"))
																						{
																							this.formatter = new ug();
																						}
																						else
																						{
																							if (formatName.Equals("dsdefault_json"))
																							{
																								this.formatter = new ud();
																							}
																							else
																							{
																								if (formatName.Equals("odata_action"))
																								{
																									this.formatter = new un();
																								}
																								else
																								{
																									if (formatName.Equals("odata_action_json"))
																									{
																										this.formatter = new uF();
																									}
																									else
																									{
																										if (formatName.Equals("phone"))
																										{
																											this.formatter = new nEp();
																										}
																										else
																										{
																											if (formatName.Equals("phoneinfo") || formatName.Equals("null"))
																											{
																												this.formatter = new nnv();
																											}
																											else
																											{
																												if (formatName.Equals("sharepoint"))
																												{
																													this.formatter = new uS();
																												}
																												else
																												{
																													if (formatName.Equals("swagger"))
																													{
																														this.formatter = new nRE();
																													}
																													else
																													{
																														// Unmatched names go to requestInfo.m. Any exception
																														// there is swallowed, and only an iT result is used,
																														// wrapped in nEw.
																														var customFormatter = null as object;
																														try
																														{
																															customFormatter = requestInfo.m(formatName);
																														}
																														catch (System.Exception)
																														{

																														}
																														if (customFormatter as iT != null)
																														{
																															this.formatter = new nEw(customFormatter as iT);
																														}
																														else
																														{
																															this.formatError = new ua("format", "Feed formatter " + formatName + " could not be found. Using rss to report error.");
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
									}
								}
							}
						}
					}
				}
				// Fallback: a null or empty name gives rss with no error, while an unknown name
				// such as "xyz" gives formatError plus nEi, and cns is rewritten to "rss".
				if (this.formatter == null)
				{
					this.formatter = new nEi();
					requestInfo.cty.cns = "rss";
				}
				CO.bz(requestInfo);
			}
		}

		// Output error messages based on the format 

		public void T(nnH requestInfo, ua err)
		{
			if (!this.state.i)
			{
				if (this.resultSink == null)
				{
					this.SelectFormatter(requestInfo);
				}
				if (this.formatter != null)
				{
					this.state.i = true;
					this.formatter.Iq(requestInfo);
				}
			}
			// With no formatter, which happens when a sink is set or cub was null, the error is
			// thrown to the caller instead of formatted.
			if (this.formatter != null)
			{
				this.formatter.lG(requestInfo, err);
			}
			else
				throw err;
		}

		internal sealed class Y
		{
			internal int G;

			internal byte[] h;
		}

		internal sealed class v
		{
			internal nX<string, execmodel.ISourceList> S;

			internal int B;
		}
	}
}
#pragma warning restore 1591
