using execmodel;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Web;
using System.Windows.Forms;

namespace kwo170n
{
internal interface FHQ
{
	void zp(int first);

	void zn(bool first);

	/// <summary>
	/// zo has two overloads, one taking an FHp and one with no arguments. A call with a null
	/// literal resolves to the FHp overload.
	/// </summary>
	void zo(FHp fHp);

	/// <summary>
	/// Overloads zn(bool). Implementers must supply both.
	/// </summary>
	void zn();

	void zq(bool first);

	void ck(byte[] first, int second, int third);

	void jY(int first);

	void zo();

	void bF();

	void zG(string first);

	void zd(long first);
}
}
