namespace Asn1Codec
{
	internal sealed partial class RequestFinisher
	{
		internal sealed class ConnectionContext
		{
			internal ConnectionContext()
			{
			}


			internal EvdeFen.Sql.IDataAccess DataAccess;

			internal string ConnectionText;

			internal ConnectionSettings2 FirstOption;

			internal ConnectionOptions3 SecondOption;

			internal EvdeFen.Sql.DbOption DbOption;

			internal FormulaFactory ThirdOption;

			internal SqlValueConverter FourthOption;

			internal int RetryCount;
		}
	}
}
