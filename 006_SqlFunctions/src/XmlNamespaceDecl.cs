namespace SqlFunctions
{
	using System;
	/// <summary>
	///  Espace de nom du document XML.
	/// </summary>
	internal sealed class XmlNamespaceDecl : JsonNodeBase
	{
		/// <summary>
		///  Valeur de l'espace de nom.
		/// </summary>
		private string namespaceUri;
		/// <summary>
		///  Prefixe de l'espace de nom.
		/// </summary>
		private string prefix;
		/// <summary>
		///  Constructeur public de la classe.
		/// </summary>
		public XmlNamespaceDecl() : this("", "")
		{
		}
		/// <summary>
		///  Constructeur publique de la classe.
		/// </summary>
		/// <param name="namespaceUri">Valeur de l'espace de nom.</param>
		/// <param name="prefix">Prefixe de l'objet.</param>
		public XmlNamespaceDecl(string namespaceUri, string prefix)
		{
			this.namespaceUri = namespaceUri;
			this.prefix = prefix;
		}
		/// <summary>
		///  Retourne la valeur de l'espace de nom.
		/// </summary>
		/// <returns>Valeur de l'espace de nom.</returns>
		public string GetNamespaceUri()
		{
			string uri = this.namespaceUri;
			return (uri);
		}
		/// <summary>
		///  Retourne le nom de l'espace de nom.
		/// </summary>
		/// <returns>Nom de l'espace de nom.</returns>
		public string GetPrefix()
		{
			string result = this.prefix;
			return (result);
		}
		/// <summary>
		///  Surcouche de la methode 'equals'.
		/// </summary>
		/// <param name="obj">Objet a comparer.</param>
		/// <returns>Vraie, si les valeur ou noms sont semblables.</returns>
		public override bool Equals(object obj)
		{
			bool result;
			if ((obj is string))
			{
				string text = (string)obj;
				if (((text).IndexOf((':')) <= 0))
				{
					result = (text.Equals(this.namespaceUri));
				}
				else
				{
					result = ((this.prefix + ":" + text).Equals(this.prefix + ":" + this.namespaceUri));
				}
			}
			else
			{
				result = (base.Equals(obj));
			}
			return (result);
		}
		/// <summary>
		///  Surcouche de la methode 'hashCode'.
		/// </summary>
		/// <returns>Code hash de l'espace de nom.</returns>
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
			builder.TO("");
			if (!(this.prefix.Equals("xmlns")))
			{
				builder.TO((":") + this.prefix);
			}
			builder.TO(("=") + '"' + this.namespaceUri + '"');
			string text = builder.ToString();
			return (text);
		}
		/// <summary>
		///  Surcouche de la methode 'clone'.
		/// </summary>
		/// <returns>Clone de l'objet utilisateur.</returns>
		public override object Clone()
		{
			object copy = this.MemberwiseClone();
			return (copy);
		}
	}
}
