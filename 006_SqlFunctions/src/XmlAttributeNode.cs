namespace SqlFunctions
{
	using System;
	/// <summary>
	///  Attributes de noeud du document XML.
	/// </summary>
	internal sealed class XmlAttributeNode : JsonNodeBase
	{
		/// <summary>
		///  Nom de l'attribut.
		/// </summary>
		internal string LocalName;
		/// <summary>
		///  Espace de nom de l'attribut.
		/// </summary>
		internal string NamespaceUri;
		/// <summary>
		///  Prefix d'espace de nom correspondant à l'attribut.
		/// </summary>
		internal string Prefix;
		/// <summary>
		///  Valeur de l'attribut.
		/// </summary>
		internal string Value;
		public XmlAttributeNode(string localName, string namespaceUri, string prefix, string value)
		{
			this.LocalName = localName;
			this.NamespaceUri = namespaceUri;
			this.Prefix = prefix;
			this.Value = value;
		}
		/// <summary>
		///  Constructeur publique cree un attribut vide.
		/// </summary>
		public XmlAttributeNode()
		{
			this.LocalName = "";
			this.NamespaceUri = "";
			this.Prefix = "";
			this.Value = "";
		}
		/// <summary>
		///  Retourne le nom de l-attribut.
		/// </summary>
		public string GetLocalName()
		{
			string name = this.LocalName;
			return (name);
		}
		/// <summary>
		///  Retourne le prefix d'espace de nom de l-attribut.
		/// </summary>
		public string GetPrefix()
		{
			string prefix = this.Prefix;
			return (prefix);
		}
		/// <summary>
		///  Retourne la valeur de l-attribut.
		/// </summary>
		public string GetValue()
		{
			string value = this.Value;
			return (value);
		}
		/// <summary>
		///  Examine si le nom de l-attribut est egal à celui en argument.
		/// </summary>
		/// <param name="name">Nom de l'attribut.</param>
		/// <returns>Vraie, si le nom de l'attribut est egal.</returns>
		public bool Matches(string name)
		{
			bool result;
			if (((name).IndexOf((':')) <= 0))
			{
				result = (name.Equals(this.LocalName));
			}
			else
			{
				result = (name.Equals(this.Prefix + (":") + this.LocalName));
			}
			return (result);
		}
		/// <summary>
		///  Surcouche de la methode 'equals'.
		/// </summary>
		/// <param name="obj">Objet a comparer.</param>
		/// <returns>Vraie, si les noms et espaces de noms sont semblables.</returns>
		public override bool Equals(object obj)
		{
			bool result;
			if ((obj is string))
			{
				result = (this.Matches((string)obj));
			}
			else
			{
				if ((obj is SqlFunctions.XmlAttributeNode))
				{
					SqlFunctions.XmlAttributeNode other = (SqlFunctions.XmlAttributeNode)obj;
					result = (this.NamespaceUri.Equals(other.NamespaceUri) && this.LocalName.Equals(other.LocalName));
				}
				else
				{
					result = (base.Equals(obj));
				}
			}
			return (result);
		}
		/// <summary>
		///  Surcouche de la methode 'hashCode'.
		/// </summary>
		/// <returns>Code hash de la chaine.</returns>
		public override int GetHashCode()
		{
			int hash = base.GetHashCode();
			return (hash);
		}
		/// <summary>
		///  Surcouche de la methode 'toString'.
		/// </summary>
		/// <returns>Chaine de la methode retournee.</returns>
		public override string ToString()
		{
			TextBuilder builder = new TextBuilder();
			if (!this.Prefix.Length.Equals(0))
			{
				builder.TO(this.Prefix + (":"));
			}
			char quote = '"';
			if ((this.Value.IndexOf('\u0022')) > 0)
			{
				quote = '\u0027';
			}
			builder.TO(this.LocalName + ("=") + quote + this.Value + quote);
			string text = builder.ToString();
			return (text);
		}
		/// <summary>
		///  Surcouche de la methode 'clone'.
		/// </summary>
		/// <returns>Un attribut XML egal a l-original.</returns>
		public override object Clone()
		{
			object copy = this.MemberwiseClone();
			return (copy);
		}
	}
}
