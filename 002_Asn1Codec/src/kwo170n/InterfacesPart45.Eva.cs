using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Security.Cryptography;

namespace kwo170n
{
internal interface Eva
{
	void pt(execmodel.IRow first);

	void pU(execmodel.IRow first);

	execmodel.IRow oc();

	int oR();

	void oI();
}
}
