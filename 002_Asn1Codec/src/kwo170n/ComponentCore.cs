/*
 * ComponentCore holds a component's shared settings: a synchronization object, a charset handler,
 * a platform-API switch and two pending exceptions that later calls rethrow. The constructor needs
 * a non-null sync object, which SetSyncObject enforces, and then sets the charset mode from the
 * current code page. GetConfig reads or writes named settings through GetProperty. SetException
 * and SetLast store errors that ChkException later throws and clears under the sync lock. The
 * class also has ordinal string comparison helpers and a lenient integer parser.
 */
using System;

namespace kwo170n
{
	internal partial class ComponentCore: IDisposable
	{

		public bool featureFlag = false;
		protected internal Rjn charset = new Rjn(false);
		protected internal CodedException syncException  = null;
        protected internal CodedException lastException = null;
        protected internal bool disposed = false;
		protected internal object objSync = null;
        protected internal bool platformApi = false;

		internal string fileName;
		internal byte[] data;
		internal int value1;
		internal int value2;
		internal int value3;
		internal int value4;
		internal int value5;
		internal int value6;
		internal int value7;
		internal int value8;
		internal string text;
		internal FpS stateInfo;
		internal bool flag1;
		internal GrowableByteBuffer handler1;
		internal bool flag2;
		internal GrowableByteBuffer handler2;
		internal GrowableByteBuffer handler3;
		internal int value9;
		internal int value10;
		internal int value11;
		internal int value12;
		internal int value13;
		internal int value14;
		internal int value15;
		internal int value16;
		internal int value17;

		
		public void SetPlatformApi(bool enable)
		{
			platformApi = enable;
		}

		public bool UsesPlatformApi()	
		{
			// The result is true if this instance opted in or if the static useManaged flag is
			// false.
			return platformApi || !ComponentCore.useManaged;
		}

        protected internal ComponentCore(object objSync)
		{
			SetSyncObject(objSync);
            // GetDefCharset runs only after the sync object is stored, so a null argument throws
            // before any charset work.
            SetTransCharset(GetDefCharset());
		}

        ~ComponentCore()
        {
            // Exceptions from Dispose are swallowed here.
            try
            {
                Dispose();
            }
            catch
            {
            }
        }

        public void Dispose()
        {
            try
            {
                // The first call passes true and later calls pass false, because the finally block
                // sets disposed even if the override throws.
                Dispose(!disposed);
            }
            finally
            {
                disposed = true;
                GC.SuppressFinalize(this);
            }
        }

        public virtual void Dispose(bool _disposing)
        {
        }

        public object GetSyncObject()
        {
            return objSync;
        }

        public void SetSyncObject(object objSync)
        {
            if (objSync == null)
                throw new CodedException(NullReference, "Synchronization object cannot be null.");

            this.objSync = objSync;
        }

		protected internal virtual int GetDefCharset()
		{
			// Mode 1 is chosen only when the default code page is 932; every other code page gives
			// 0.
			return (TextByteUtil.u().CodePage == 932) ? 1 : 0;
		}

        public virtual void SetGui(bool _gui)
		{
		}

		public virtual bool GetGui()
		{
			return false;
		}

		public virtual void SetTransCharset(int param)
		{
            charset.v(param);
		}

		public virtual int GetTransCharset()
		{
            return charset.f();
		}

		public virtual void SetCharset(string param)
		{
            charset.P(param);
		}
		
		public virtual string GetCharset()
		{
            return charset.D() as string;
		}

		public virtual void SetException(Exception e)
		{
			lock (objSync)
			{
				// Passing null clears the pending error. Otherwise only the first error is kept
				// until it is cleared, and a non-CodedException is wrapped.
				if (e == null)
					syncException = null;
				else if (syncException == null)
				{
					syncException = e is CodedException ? (CodedException)e : new CodedException(e);
				}
			}
		}

		protected internal CodedException GetException()
		{
			return syncException;
		}

		protected internal void ChkException()
		{
			lock (objSync)
			{
				if (syncException != null)
				{
					try
					{
						// The pending error is thrown and then cleared in finally, so it is raised
						// only once. Because the throw leaves the method, lastException is only
						// checked on a call that finds no sync exception.
						throw syncException;
					}
					finally
					{
						syncException = null;
					}
				}

				if (lastException != null)
				{
					try
					{
						throw lastException;
					}
					finally
					{
						lastException = null;
					}
				}
			}
		}

		public void SetLast(CodedException e)
		{
			lastException = e;
		}

		protected internal virtual string GetProperty(RTZ propertyToken)
		{
			// Each branch follows the same rule: if a() is true it returns the current value as a
			// string, otherwise it applies the token's value and falls through to return "".
			if (propertyToken.y("UsePlatformSecurityAPI"))
			{
				if (propertyToken.a())
					return "" + useManaged;

				UsePlatformSecurityAPI(propertyToken.B());
			}
			else if (propertyToken.y("UseInternalSecurityAPI")
				|| propertyToken.y("UseManagedSecurityAPI"))
			{
				if (propertyToken.a())
					return "" + !useManaged;

				UsePlatformSecurityAPI(!propertyToken.B());
			}		
			else if (propertyToken.y("UseFIPSCompliantAPI"))
			{                
				if (propertyToken.a())
					return "" + useFIPS;

				useFIPS = propertyToken.B();
				EZS.u(useFIPS);
			}
			else if (propertyToken.y("CryptoProvider"))
			{
				if (propertyToken.a())
					return EZS.K().dj();

				EZS.X(propertyToken.C());
			}
            else if (propertyToken.y("charset") || propertyToken.y("encoding"))
			{
				if (propertyToken.a())
					return GetCharset();

				SetCharset(propertyToken.m());
			}
			else if (propertyToken.y("charsetmode"))
			{
				if (propertyToken.a())
					return "" + GetTransCharset();

				SetTransCharset(propertyToken.yx());
			}
			else throw new CodedException(NullReference, 
                               "Unknown config property name \"" +
                               propertyToken.L() + "\".");

			return "";
		}

		public string GetConfig(string param)
		{
            RTZ propertyToken = new RTZ(param);
			return GetProperty(propertyToken);
		}

		public void RaiseError(CodedException e)
		{
			if (e != null)
				HandleException(e.T(), e.B());
			else
				HandleException(0, "OK");
		}

		public virtual void HandleException(int code, string msg)
		{}

		public int GetLength(string s)
		{
			return s.Length;
		}

		public virtual int Compare(string a, string b)
		{
			return string.Compare(a, b, StringComparison.Ordinal);
		}

		public virtual int CompareNoCase(string a, string b)
		{
			return Compare(a.ToLower(), b.ToLower());
		}	

		/// <summary>
		/// Compares two strings case in-sensitively up to given length.
		/// </summary>
		/// <param name="param1">String to compare.</param>
		/// <param name="param2">String to compare to.</param>
		/// <param name="length">Length to compare.</param>
		public virtual int CompareNoCase(string param1, string param2, int length)
		{
			// Both strings are cut to at most length characters after lowercasing. For example,
			// "ABCdef" and "abcXYZ" with length 3 both become "abc" and compare as 0.
			int len1 = param1.Length;
			int len2 = param2.Length;
			
			if (len1 > length)
				len1 = length;

			if (len2 > length)
				len2 = length;

			// compare 'em

			return Compare(TextByteUtil.Sk(param1.ToLower(), 0, len1),
				TextByteUtil.Sk(param2.ToLower(), 0, len2));
		}

		public virtual int Compare(string a, string b, int n)
		{
			int s1Length = a.Length;
			int s2Length = b.Length;

			if (s1Length > n)
				s1Length = n;

			if (s2Length > n)
				s2Length = n;

			return Compare(TextByteUtil.Sk(a, 0, s1Length), TextByteUtil.Sk(b, 0, s2Length));
		}

        public int PatternToInt(string pattern)
        {
            int result = 0;

            // Null or empty input returns 0.
            if ((pattern != null) && (pattern.Length != 0))
            {
                int i = 0;
                int j = 0;

                // A leading '+' is skipped, and a leading '-' is skipped only while scanning.
                if ('-' == pattern[0])
                    i++;
                else if ('+' == pattern[0])
                    i++;

                j = i;

                // j stops at the first non-digit, so "-12ab" gives j = 3 and the trailing letters
                // are ignored.
                while (j < pattern.Length)
                {
                    if ((pattern[j] < '0') || (pattern[j] > '9'))
                        break;

                    j++;
                }

                try
                {
                    if ('-' == pattern[0])
                        i--;

                    result = Int32.Parse(TextByteUtil.Sk(pattern, i, j));
                }
                catch (Exception)
                {
                    // Parse failures, including values outside the Int32 range, give 0.
                    result = 0;
                }
            }

            return result;
        }

        public int PatternToLength(string str)
        {
            return PatternToInt(str);
        }

	}
}
