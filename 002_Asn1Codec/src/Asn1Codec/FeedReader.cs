/*
 * Fetches one side of a join and provides helpers for comparing and validating join values. A
 * FeedReader is built per feed with a prefix such as "master:". Its ExecuteCall reads that side's
 * prefixed auth inputs, registers connection settings when they are all present, then runs the
 * inherited call, which passes each fetched item to FireItem for copying into Items. JoinHelpers
 * tags its errors with one error code, tests strings for emptiness, and compares two attribute
 * strings as doubles, dates or text, keeping the parsed values in a cache the caller supplies.
 */
using System;
using MelmeTro;
namespace Asn1Codec{
	sealed class FeedReader: CallbackBase2{
		/// <summary>
		/// Holds copies of the fetched items in arrival order; Join reads it after the call has
		/// finished.
		/// </summary>
		public ObjectStack2 Items=new ObjectStack2();
		
		FtpSession.ScratchHolder m_prefix=new FtpSession.ScratchHolder();
		/// <summary>
		/// The prefix is kept so ExecuteCall can build input names such as "master:user" from it,
		/// and the url becomes eventName.
		/// </summary>
		internal FeedReader(MIRORELContext ctx,String url,String prefix){
			this.context=ctx;
			this.ownerContext=ctx;
			this.eventName=url;
			this.m_prefix.Payload=prefix;
		}
		
		public override void FireItem(MIRORELItem newitem){
			// If CopyFrom throws a MIRORELException, it is swallowed and the new item is still
			// added, so a partly copied item can reach Items.
			Object newo=ownerContext.CreateItem();
			try{
				((MIRORELItem)newo).CopyFrom(newitem);
			}catch(MIRORELException){}
			Items.Add((MIRORELItem)newo);
		}
		
		public override void ExecuteCall(){
			// The lock covers only the input reads and the handler registration on the shared
			// context; the inherited call runs outside it, so two readers serialize only this
			// setup.
			lock(context){
				//check if authentication properties are passed as inputs
				Object user=context.GetInput(this.m_prefix.Payload + "user");
				Object password=context.GetInput(this.m_prefix.Payload + "password");
				Object auth=context.GetInput(this.m_prefix.Payload + "auth");
				if (user is String && password is String && auth!=null) {
					//set up atuh
					ConnectionSettings7 a=new ConnectionSettings7();
					a.Domain=(String)user;
					a.ContentType=(String)password;
					a.Password=this.eventName;
					// Only "basic" and "digest", compared case-sensitively, set SocketHandle; any
					// other value leaves it as constructed.
					if (((String)auth).Equals("basic")) {
						a.SocketHandle=0;
					} else if (((String)auth).Equals("digest")) {
						a.SocketHandle=1;
					}
					((OperationContext)ownerContext).GetSource().RegisterHandler(a);
				}
			}

			base.ExecuteCall();
		}

	}
	sealed partial class JoinHelpers{
		private const string ErrorCode="feed:join";
		public static MIRORELException CreateException(String message){
			return new MIRORELException(ErrorCode,message);
		}

		public static MIRORELException WrapException(Exception a){
			return CreateException(a.Message);
		}

		/// <summary>
		/// Only null or zero length counts as empty, so a string of spaces is not empty.
		/// </summary>
		public static bool IsEmpty(String m){
			bool rtrn_b;
			if (m==null) {
				rtrn_b = true;
			} else if (m.Length<=0) {
				rtrn_b = true;
			} else {
				rtrn_b = false;
			}
			return rtrn_b;
		}

		private static Object ParseValue(String h){
			try{
				// The double parse is tried first, then the date parse, and the raw string is
				// returned only when both throw.
				return AsnNull.ParseDouble(h, 45, 26);
			}catch(Exception){
				try{
					return AlgorithmProvider.ParseDate(h, 907, 993);
				}catch(Exception){
					return h;
				}
			}
		}

		//Compares two objects that can be strings, doubles,dates
		public static int CompareValues(String mtemp, String dtemp, ObjectHashtable cache) {
			int rtrn_i=0;
			// A null sorts before any string and two nulls are equal, e.g. (null, "5") gives -1
			// and ("5", null) gives 1; nothing is parsed or cached unless both are present.
			if( mtemp==null){
				if (dtemp!=null) {
					rtrn_i=-1;
				}
			}else if (dtemp==null){
				rtrn_i=1;
			}else{
				Object master, detail;
				// A string seen before comes from the cache, so each distinct string is parsed
				// once per cache.
				if (cache.ContainsKey(mtemp)) {
					master = cache[mtemp];
				} else {
					master = ParseValue(mtemp);
				}
				if (cache.ContainsKey(dtemp)) {
					detail = cache[dtemp];
				} else {
					detail = ParseValue(dtemp);
				}
				//caching the parsing result because parsing result might not be the input string.
				if (master is Double && detail is Double) {
					// If both strings parse to Double, e.g. 10 and 9.5, the result is positive.
					rtrn_i = ((double)master).CompareTo((double)detail);
				} else if (master is System.DateTime && detail is System.DateTime) {
					rtrn_i= ((System.DateTime)master).CompareTo((System.DateTime)detail);
				} else {
					// Mixed kinds, such as a Double against a date or plain text, are compared as
					// the raw strings, not the parsed values.
					rtrn_i= SetElement.CompareValues(mtemp, dtemp, 'ǽ', 415);
				}
				if (!cache.ContainsKey(mtemp)){
					cache[mtemp]=master;
				}
				if (!cache.ContainsKey(dtemp)){
					cache[dtemp]=detail;
				}
			}
			
			return rtrn_i;
		}

		/// <summary>
		/// The name is trimmed before it is looked up among the headers.
		/// </summary>
		public static void ValidateColumn(String name, System.Collections.ArrayList headers) {
			if (name!=null) {
				name=name.Trim();
			}
			if (!headers.Contains(name)) {
				throw new LocalizedException("The column name " + name + " could not be found in the data. ");
			}
		}
	}
}
