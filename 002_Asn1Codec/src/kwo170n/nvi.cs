namespace kwo170n
{
	/// <summary>
	/// Base for the built-in SQL functions, with the argument-count check they share.
	/// </summary>
	public abstract class nvi : nvO
	{
		private readonly string name;

		private readonly int returnType;

		private readonly int minArgs;

		private readonly int maxArgs;

		protected static nvV b = new nvV();

		public nvi(string name, int returnType, int minArgs, int maxArgs)
		{
			this.name = name;
			this.returnType = returnType;
			this.minArgs = minArgs;
			this.maxArgs = maxArgs;
		}

		public string tv()
		{
			return name;
		}

		public int tx()
		{
			return returnType;
		}

		public virtual bool tR()
		{
			return false;
		}

		public int tn()
		{
			return maxArgs;
		}

		public int tX()
		{
			return minArgs;
		}

		public virtual bool tI()
		{
			return false;
		}

		public abstract object kF(object[] args);

		protected void T(object[] args)
		{
			// A null argument array counts as zero arguments.
			int count = args == null ? 0 : args.Length;
			if (minArgs == maxArgs)
			{
				if (count != minArgs)
				{
					switch (minArgs)
					{
						case 0: throw nXj.f("Function", nXj.S("No parameters are accepted."));
						case 1: throw nXj.f("Function", nXj.S("You must set one parameter."));
						case 2: throw nXj.f("Function", nXj.S("Two parameters are required."));
						case 3: throw nXj.f("Function", nXj.S("You must set three parameters."));
						case 4: throw nXj.f("Function", nXj.S("You must set four parameters."));
						case 5: throw nXj.f("Function", nXj.S("You must set five parameters."));
						case 7: throw nXj.f("Function", nXj.S("You must set seven parameters."));
						case 8: throw nXj.f("Function", nXj.S("Eight parameters are required."));
					}
				}
			}
			else
			{
				// A bound of -1 or less leaves that side open.
				if (minArgs > -1 && count < minArgs || maxArgs > -1 && count > maxArgs)
				{
					throw nXj.f("Function", nXj.S("You must set {0} to {1} parameters.", minArgs, maxArgs));
				}
			}
		}
	}
}
