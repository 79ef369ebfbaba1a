/*
 * Holds six filter strings, an on/off flag and an event-type number, with one setter and one
 * getter for each value. It also turns the comma-separated text stored by a(string) into two
 * parallel lists of names and values when m() is called. Some values live inside the extra member
 * rather than in plain fields, so setters and getters pair up by the field they touch, not by
 * their names. T and gpr are built only by m(), so a(string) must run before m() for the lists to
 * reflect the current text.
 */
namespace kwo170n
{
	internal sealed class CalendarReportFilter
	{
		private const int EventType0 = 0;
		private const int EventType1 = 1;
		private const int EventType2 = 2;
		private const int EventType3 = 3;
		private const int EventType4 = 4;
		private const int EventType5 = 5;
		private string first;
		private string second;
		private string third;
		private string fourth;
		private string fifth;
		private string sixth;
		private int eventType;
		public ObjectVector T;
		public ObjectVector gpr;
		private EHZ.L extra;

		public CalendarReportFilter()
		{
			first = "";
			extra.i = "";
			second = "";
			third = "";
			fourth = "";
			extra.p = "";
			extra.Q = "";
			fifth = "";
			sixth = "";
			eventType = 0;
			// The flag starts true, so v() returns true until Q(bool) sets it otherwise.
			extra.u = true;
			eventType = 0;
			extra.u = true;
		}

		public void Q(bool flag)
		{
			extra.u = flag;
		}

		public void J(string value)
		{
			first = value;
		}

		public void i(string value)
		{
			extra.i = value;
		}

		public void v(string value)
		{
			second = value;
		}

		public void L(string value)
		{
			third = value;
		}

		public void O(string value)
		{
			fourth = value;
		}

		public void S(string value)
		{
			extra.p = value;
		}

		public void a(string value)
		{
			extra.Q = value;
		}

		public void B(string value)
		{
			fifth = value;
		}

		public void WQ(string value)
		{
			sixth = value;
		}

		public void WJ(int value)
		{
			// Accepted values run 0 through 4; 5 or any negative number raises CodedException 222
			// and leaves the stored type unchanged.
			bool valid = value >= 0 && value < 5;
			if (!valid)
				throw new CodedException(222, "Invalid EventType enumeration.");
			eventType = value;
		}

		public bool v()
		{
			return extra.u;
		}

		public string P()
		{
			return first;
		}

		public string w()
		{
			return extra.i;
		}

		public string Q()
		{
			return second;
		}

		public string N()
		{
			return third;
		}

		public string i()
		{
			return fourth;
		}

		public string f()
		{
			return extra.p;
		}

		public string K()
		{
			return extra.Q;
		}

		public string S()
		{
			return fifth;
		}

		public string O()
		{
			return sixth;
		}

		public int r()
		{
			return eventType;
		}

		public void m()
		{
			this.T = new ObjectVector();
			gpr = new ObjectVector();

			// Each comma-delimited token becomes one entry, and both lists are replaced on every
			// call, so entry i of T always pairs with entry i of gpr.
			var headerParams = new Asn1Codec.StringTokenizer(this.extra.Q, ",", false);

			while (headerParams.HasMoreTokens())
			{
				string param = headerParams.NextToken();
				int idx = MelmeTro.OdataOps.DeleteTable.t<string, string>(param, "=", 49, 123);
				// A result of -1 means no separator was found, so the whole trimmed token is the
				// name and its value is the empty string; otherwise the name is taken from before
				// idx and the value from after it, both trimmed.
				if (idx == -1)
				{
					this.T.Add(param.Trim());
					this.gpr.Add("");
				}
				else
				{
					this.T.Add(TextByteUtil.Sk(param, 0, idx).Trim());
					this.gpr.Add(TextByteUtil.BI(param, idx + 1).Trim());
				}
			}
		}

		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <returns></returns>
		public object E()
		{
			// The copy is shallow: reference-typed fields such as T and gpr are copied as
			// references, not duplicated.
			return MemberwiseClone();
		}
	}
}
