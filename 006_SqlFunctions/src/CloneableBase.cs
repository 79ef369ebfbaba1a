/*
 * Base for copyable objects. Clone returns a shallow MemberwiseClone, Equals and GetHashCode keep
 * object's reference semantics, and Describe and CopyFrom do nothing until overridden.
 */
using System;

namespace	SqlFunctions
{
	
	abstract class CloneableBase : Platform2, ICloneable
	{
		
		
		public	virtual	object	Clone()
		{
            object value = MemberwiseClone();
			return	value;
		}

	
		public	override	bool	Equals(object other)
		{
			bool value = base.Equals(other);
			return	value;
		}

		
		public	override	int	GetHashCode()
		{
			int value = base.GetHashCode();
			return	value;
		}

	
		public	virtual	string	Describe()
		{
			string value = null;
			return value;
		}

		public	virtual	void CopyFrom(CloneableBase source)
		{
		}
	}
}
