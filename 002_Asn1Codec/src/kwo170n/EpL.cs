using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Security.Cryptography;

namespace kwo170n
{
/// <summary>
/// Public, unlike the other contracts here, so code outside this assembly can implement it. Adding
/// or changing a member breaks those implementers.
/// </summary>
public interface EpL
{
	string ob();

	void pd(string first);

	string os();

	void pj(string first);

	string oh();

	void pb(string first);

	string oM();

	void ps(string first);

	int oF();

	void ph(int first);

	string oV();

	void oz();

	void qA();

	Epw ql();

	IDbConnection qx();
}
}
