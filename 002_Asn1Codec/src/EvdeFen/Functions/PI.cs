/*
 * Returns a fixed double constant after the base class parameter check.
 */
namespace EvdeFen.Functions
{
	public class PI : DbFunction
	{
		public PI() : base("PI", 8, 0, 0) { }

		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);

			return 3.141592653589793;
		}
	}
}
