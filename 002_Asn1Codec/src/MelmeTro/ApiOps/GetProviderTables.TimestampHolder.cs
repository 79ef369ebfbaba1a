using System;

namespace MelmeTro.ApiOps
{
public partial class GetProviderTables
{
	internal sealed class TimestampHolder
	{
		internal DateTime Timestamp;

		internal TimestampHolder()
		{
		}
	}
}

}
