namespace	SqlFunctions
{
	/// <summary>
	/// Abstract class for constructed ASN types.
	/// </summary>
	
	abstract class Asn1Constructed : Asn1Element
	{
		public Asn1Constructed()
		{
			// Default tag 49 is a constructed SET (0x31).
			Tag = 49;
		}

		
		abstract	public	override	void	WriteTo(Asn1Stream	stream);
		
		///<summary>Adds a child element.</summary>
		
		public	void	AddChild(Asn1Element child)
		{
			Children.Add(child);
		}

		
		///<summary>Gets the number of child elements.</summary>
		
		public	new	int	VerifyTag()
		{
			int value = Children.C();
			return		value;
		}

		///<summary>Gets the child element at the given index.</summary>
		
		public	Asn1Element	GetChild(int index)
		{
			Asn1Element value = (Asn1Element) Children.f(index);
			return	value;
		}

		
		
		/// <summary>
		/// Decodes children one after another. An incomplete last child is resumed on the next call
		/// instead of being replaced.
		/// </summary>
		protected internal override int	ReadContent(byte[] data,int offset)
		{
			while (!Complete)
			{
				int count = Children.C();
				Asn1Element child;
				bool cmpVal = count <= 0 || GetChild(count - 1).Complete;
				if(!cmpVal)
				{
					child = GetChild(count - 1);
				}
				else
				{
					child = CreateChild();
					Children.Add(child);
				}
				// Child tags are not checked; after decoding, each child takes on the tag it read.
				child.SetCheckTag(false);
				int start = offset;
				offset = child.ReadFrom(data, offset);
				this.consumedLength += offset - start;

				cmpVal = child.Complete;
				if(!cmpVal)
				{
					return offset;
				}
				else
				{
					child.AdoptDecodedTag();
					// The child's full encoded size was counted as its bytes were read; this only
					// checks whether this element has ended.
					offset = AdvanceChild(data, offset);
				}

			}
			return offset;
		}

		
		protected internal int	AdvanceChild(byte[] data,int offset)
		{
			int value;
			bool cmpVal = !this.Indefinite;
			if(!cmpVal)
			{
				// In indefinite form, the element ends only when two zero bytes follow a child.
				cmpVal = ((data.Length <= offset + 1) || (ReadByteAt(data,offset) != 0) || (ReadByteAt(data,offset +
					 1) != 0));
				if(!cmpVal)
				{
					Complete = true;
					offset += 2;
				}
			}
			else if(this.consumedLength >= this.ContentLength)
			{
				Complete = true;
			}

			value = offset;

			return	value;
		}


		
		
		
		protected internal abstract	Asn1Element	CreateChild();

		
		/// <summary>
		/// Running total of child bytes consumed, used for definite-length completion.
		/// </summary>
		private	int	consumedLength = 0;

		
		
		/* child elements */
		internal	NodeList	Children = new NodeList();

		
	}
}
