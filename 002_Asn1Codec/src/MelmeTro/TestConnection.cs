/*
 * Exposes a connection test as an operation. Info lists the connectionstring, providerclass and
 * connectionname inputs, and Exec passes this instance, the context, the connection string and the
 * provider input to ConnectionTester.Test, which does the work.
 */
using MelmeTro.includes;
using Asn1Codec;

namespace MelmeTro
{
    namespace OdataOps
    {
        public class TestConnection : ConnectionBase3, MIRORELOperation
        {
            public string Info()
            {
                string info = "<mirorel:info desc='Test the connection.'>" +
                    "<input name='connectionstring' desc='The connection string.'/>" +
                    "<input name='providerclass' desc='The name of the ADO.NET provider.'/>" +
                    "<input name='connectionname' desc='The name of the Connection name, it is used for the UpdateOAuthSettings'/>" +
                    "<output name='*:*' desc='The table listing.'/>" +
                    "</mirorel:info>";
                return info;
            }

            public void Exec(MIRORELContext ctx)
            {
                ConnectionTester.Test(this, ctx, ctx.GetInput("connectionstring"), ctx.GetInput("providerClass"));
            }
        }
    }
}
