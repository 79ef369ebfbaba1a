/*
 * Implements ISNULL. Wq requires exactly two arguments and returns the second when the first is
 * null or empty, otherwise the first. Q is a table-driven state machine that may assign path to
 * builder.Path.
 */
using System;

namespace kwo170n
{
	/// <summary>
	/// Replaces NULL with the specified replacement value.
	/// </summary>
	public class Ekw : TemplateFunctionBase, iw
	{
		public string Iq()
		{
			object result = @"<mirorel:info title='ISNULL ( check_expression , replacement_value )' desc='Replaces null with the specified replacement value.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='check_expression' desc='The expression to be checked for null.' required='true' /><input name='replacement_value' desc='The expression to be returned if check_expression is null.' required='true' /><output desc='Returns the value of check_expression if it is not null; otherwise, replacement_value is returned.'/></mirorel:info>";

			return (result as string);
		}
		public override string Wq(string[] args)
		{
			bool cgr = args.Length == 2;
			object result;

			if (!cgr)
				throw SqlFunctionMessages.f("isnull", "Two parameters are required.");
			
                        // Empty strings are treated like null here, so ISNULL('', 'x') returns
                        // 'x'.
                        cgr = !((args [0] != null) && ((args [0]).Length > 0));
                        
			if (cgr)			
				result = args [1];
						
			else
                                result = args [0];
				
			return (result as string);
		}

		/// <summary>
		/// Q starts in the default case (state 2). Its next states come from chars[135], table[82]
		/// and chars2[115], so whether case 6, which sets builder.Path, is reached depends on those
		/// tables. (j*j + j) is always even, so cases 3, 8 and 6 always move to state 1 and return.
		/// </summary>
		internal static void Q<T0, T1> (T1 builder, T0 path, short i, short j) where T0 : class where T1 : System.UriBuilder {
			int counter = 0;
			char[] chars = Rgd.DG;
			char[] chars2 = nBY.o;
			byte[] table = nYd.t;
			int state;
			for (state = 2; ; ) {
				switch (state) {
					case 1:
					case 9:
						return;
					case 3:
					case 8:
						++counter;
						state = ((j * j + j) % 2 == 0) ? 1 : 5;
						break;
					case 4:
						state = 3;
						break;
					case 5:
						state = 7;
						break;
					case 6:
						// The cast through object throws InvalidCastException if path is neither
						// null nor a string.
						builder.Path = (string) (object) path;
						++counter;
						state = ((j * j + j) % 2 == 0) ? 1 : 5;
						break;
					case 7:
						state = (((j ^ i) - 115 ^ counter) == 0) ? table [82] : chars2 [115] - 51223;
						break;
					default:
						counter = 0;
						state = chars [135] - 18503;
						break;
				}
			}
		}
	}
}
