/*
 * Implements SYSUTCDATETIME. Iq returns the descriptor markup. Wq rejects any argument and returns
 * the text of the value produced by MelmeTro.AppOps.UpdateUser.W(941, 930).
 */
namespace kwo170n
{
	/// <summary>
	/// Returns the current system date and time as a UTC datetime value.
	/// </summary>
	public class EkH : TemplateFunctionBase, iw
	{
		/// <summary>
		/// Virtual so that Ekp, which derives from this class, can replace the descriptor while
		/// inheriting Wq unchanged.
		/// </summary>
		public virtual string Iq()
		{
			object t58c21 = @"<mirorel:info title='SYSUTCDATETIME()' desc='Returns the current system date and time as a UTC datetime value. It is equal to GETUTCDATE.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><output desc='The current system date formatted as specified.' xs:type='datetime'/></mirorel:info>";

			return t58c21 as string;
		}

		public override string Wq(string[] args)
		{
			if (args.Length > 0)
				throw SqlFunctionMessages.f(StringTools.FA(this), "No parameters are accepted."); 

			object result = MelmeTro.AppOps.UpdateUser.W (941, 930).ToString();
			return (result as string);
		}
	}
}
