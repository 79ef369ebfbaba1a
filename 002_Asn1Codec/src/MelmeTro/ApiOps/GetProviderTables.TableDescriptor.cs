using System;
using Asn1Codec;

namespace MelmeTro.ApiOps
{
public partial class GetProviderTables
{
	internal sealed class TableDescriptor
	{
		internal FieldValue[] Columns;
		internal string Caption;

		internal TableDescriptor()
		{
		}
	}
}

}
