namespace kwo170n
{
	/// <summary>
	/// The events a component raises to its listener; XmlEncryptionEvents is the adapter with empty bodies.
	/// </summary>
	internal interface IXmlEncryptionEvents
	{
		void Yd(string tablename, int recordSize, string fieldInfo);
		void qp(int tableidx, string message);
		void ex(long value, int recordidx, int dim2, bool[] cached);
		void zz(string message);
	}
}
