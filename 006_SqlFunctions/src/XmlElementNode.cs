namespace SqlFunctions
{
	using System;
	/// <summary>
	///  Element XML.
	/// </summary>
	internal sealed class XmlElementNode : JsonNodeBase
	{
		/// <summary>
		///  Espace de noms de l'element.
		/// </summary>
		internal ObjectList Namespaces;
		/// <summary>
		///  Attributs de l'element;
		/// </summary>
		internal ObjectList Attributes;
		/// <summary>
		///  Noeuds retires avant d'etre ajoutes a la liste des fils.
		/// </summary>
		internal ObjectList removedNodes = new ObjectList();
		/// <summary>
		///  Element parent.
		/// </summary>
		private XmlElementNode parent;
		/// <summary>
		///  Noeud precedent.
		/// </summary>
		private XmlElementNode previousSibling;
		/// <summary>
		///  Noeud suivant.
		/// </summary>
		private XmlElementNode nextSibling;
		/// <summary>
		///  Premier fils de l'element.
		/// </summary>
		private XmlElementNode firstChild;
		/// <summary>
		///  Dernier fils de l'element.
		/// </summary>
		private XmlElementNode lastChild;
		/// <summary>
		///  Ligne source de l'element.
		/// </summary>
		internal int SourceLine;
		/// <summary>
		///  Indicateurs de l'element.
		/// </summary>
		internal int Flags;
		/// <summary>
		///  Colonne source de l'element.
		/// </summary>
		internal int SourceColumn;
		/// <summary>
		///  Position du noeud.
		/// </summary>
		internal int Ordinal;
		/// <summary>
		///  Profondeur de l'element. 
		/// </summary>
		internal int Depth;
		/// <summary>
		///  Nombre de noeuds fils.
		/// </summary>
		private int childCount;
		/// <summary>
		///  Vrai si le nom de l'element a ete cree par l'element.
		/// </summary>
		private bool ownsName;
		/// <summary>
		///  Nom de l'element.
		/// </summary>
		private UrlRoute name;
		internal TextBuilder TextBuffer = new TextBuilder(16);
		/// <summary>
		///  Donnee utilisateur associee a l'element.
		/// </summary>
		internal object UserData = null;
		/// <summary>
		///  Document source de l'element.
		/// </summary>
		internal SqlFunctions.MarkupReader Document = null;
		/// <summary>
		///  Constructeur publique cree un element vide.
		/// </summary>
		public XmlElementNode()
		{
			this.Namespaces = new ObjectList();
			this.Attributes = new ObjectList();
			this.name = new SqlFunctions.UrlRoute();
			this.ownsName = true;
		}
		/// <summary>
		///  Constructeur publique cree un element by parameter.
		/// </summary>
		/// <param name="parent">Element parent.</param>
		/// <param name="localName">Nom sans prefix.</param>
		/// <param name="prefix">Prefix d'espace de noms.</param>
		/// <param name="namespaceUri">Espace de noms.</param>
		/// <param name="qualifiedName">Nom complet avec prefix.</param>
		/// <param name="attributes">Liste des attributs.</param>
		/// <param name="namespaces">Liste des espaces de noms.</param>
		/// <param name="sourceLine">Ligne source.</param>
		/// <param name="sourceColumn">Colonne source.</param>
		/// <param name="document">Document source.</param>
		/// <param name="depth">Profondeur de l'element.</param>
		public XmlElementNode(SqlFunctions.XmlElementNode parent, string localName, string prefix, string namespaceUri, string qualifiedName, SqlFunctions.ObjectList attributes, SqlFunctions.ObjectList namespaces, int sourceLine, int sourceColumn, SqlFunctions.MarkupReader document, int depth)
		{
			this.parent = parent;
			this.name = new SqlFunctions.UrlRoute(namespaceUri, qualifiedName, localName, prefix);
			this.ownsName = true;
			this.Attributes = attributes;
			this.Namespaces = namespaces;
			this.SourceLine = sourceLine;
			this.SourceColumn = sourceColumn;
			this.Document = document;
			this.Depth = depth;
		}
		/// <summary>
		///  Constructeur interne cree un element avec un nom existant.
		/// </summary>
		/// <param name="parent">Element parent.</param>
		/// <param name="name">Nom de l-element.</param>
		/// <param name="attributes">Liste d'attribut.</param>
		/// <param name="namespaces">Espace de noms de l'element.</param>
		/// <param name="sourceLine">Ligne source.</param>
		/// <param name="sourceColumn">Colonne source.</param>
		/// <param name="document">Document source.</param>
		/// <param name="depth">Profondeur de l'element.</param>
		internal XmlElementNode(SqlFunctions.XmlElementNode parent, SqlFunctions.UrlRoute name, SqlFunctions.ObjectList attributes, SqlFunctions.ObjectList namespaces, int sourceLine, int sourceColumn, SqlFunctions.MarkupReader document, int depth)
		{
			this.parent = parent;
			this.name = name;
			this.ownsName = false;
			this.Attributes = attributes;
			this.Namespaces = namespaces;
			this.SourceLine = sourceLine;
			this.SourceColumn = sourceColumn;
			this.Depth = depth;
			this.Document = document;
		}
		/// <summary>
		///  Indique si l'element est l'un des elements fils.
		/// </summary>
		/// <param name="child">Element a determiner.</param>
		/// <returns>Resultat de l'evaluation.</returns>
		public bool ContainsChild(SqlFunctions.XmlElementNode child)
		{
			bool result = false;
			SqlFunctions.XmlElementNode current = this.firstChild;
			while ((current != null))
			{
				if (((object)child == (object)current))
				{
					result = (true);
					break;
				}
				current = current.nextSibling;
			}
			return (result);
		}
		/// <summary>
		///  Retourne l'alias du nom d'element.
		/// </summary>
		/// <returns>Alias du nom d'element.</returns>
		public string GetPrefix()
		{
			string alias = this.name.Alias;
			return (alias);
		}
		/// <summary>
		///  Retourne le nom d'element.
		/// </summary>
		/// <returns>Nom d'element.</returns>
		public string GetLocalName()
		{
			string localName = this.name.BaseAddress;
			return (localName);
		}
		/// <summary>
		///  Retourne l'espace de nom de l'element.
		/// </summary>
		/// <returns>Espace de nom de l'element.</returns>
		public string GetNamespaceUri()
		{
			string namespaceUri = this.name.RelativePath;
			return (namespaceUri);
		}
		/// <summary>
		///  Retourne le chemin de l'element.
		/// </summary>
		/// <returns>Chemin de l'element.</returns>
		public string GetPath()
		{
			string parentPath = "";
			if ((this.parent != null))
			{
				parentPath = this.parent.GetPath();
			}
			string path = (parentPath + "/" + this.GetPrefix());
			return (path);
		}
		/// <summary>
		///  Retourne l'element parent.
		/// </summary>
		/// <returns>Element parent.</returns>
		public SqlFunctions.XmlElementNode GetParent()
		{
			SqlFunctions.XmlElementNode result = this.parent;
			return (result);
		}
		/// <summary>
		///  Modifie le noeud parent.
		/// </summary>
		/// <param name="parent">Nouveau noeud parent.</param>
		public void SetParent(SqlFunctions.XmlElementNode parent)
		{
			this.parent = parent;
		}
		/// <summary>
		///  Retourne le nombre de element fils.
		/// </summary>
		/// <returns>Nombre d'element fils.</returns>
		public int GetChildCount()
		{
			int count = this.childCount;
			return (count);
		}
		/// <summary>
		///  Retourne la liste des elements fils.
		/// </summary>
		/// <returns>Liste des elements fils.</returns>
		public SqlFunctions.ObjectList GetChildren()
		{
			SqlFunctions.ObjectList children = new SqlFunctions.ObjectList(this.childCount);
			SqlFunctions.XmlElementNode current = this.firstChild;
			while ((current != null))
			{
				children.Add((object)current);
				current = current.nextSibling;
			}
			return (children);
		}
		/// <summary>
		///  Retourne l'espace de nom d'un prefixe donne.
		/// </summary>
		/// <param name="prefix">Prefixe associe a un espace de nom.</param>
		public string LookupNamespace(string prefix)
		{
			for (int i = 0; (i < this.Namespaces.GetCount()); i++)
			{
				SqlFunctions.XmlNamespaceDecl decl = (SqlFunctions.XmlNamespaceDecl)this.Namespaces.PeekAt(i);
				if (((decl.GetPrefix().Equals(prefix)) || (decl.GetNamespaceUri().Equals(prefix))))
				{
					return (decl.GetNamespaceUri());
				}
			}
			string result = ((this.parent != null) ? this.parent.LookupNamespace(prefix) : "");
			return (result);
		}
		/// <summary>
		///  Retourne l'element.
		/// </summary>
		/// <param name="path">Chemin de l'element a retourner.</param>
		/// <param name="strict">Contexte strict</param>
		/// <returns>Element selectionne, ou null.</returns>
		public SqlFunctions.XmlElementNode Select(SqlFunctions.StringTokenizer path, bool strict)
		{
			string token = path.ReadToken();
			SqlFunctions.XmlElementNode result = null;
			if ((token.Equals(".")))
			{
				result = this;
			}
			else
			{
				if ((token.Equals("..")))
				{
					result = this.parent;
				}
				else
				{
					int index = 0;
					int end = 0;
					string filter = "";
					if (((index = token.IndexOf('\u005B')) > (-1)))
					{
						end = token.IndexOf('\u005D', index);
						filter = SqlFunctions.StringUtil.h(token, index + 1, end).Trim();
						token = SqlFunctions.StringUtil.h(token, 0, index).Trim();
					}
					if (((index = token.IndexOf((':'))) != (-1)))
					{
						string ns = LookupNamespace(SqlFunctions.StringUtil.h(token, 0, index).Trim());
						if (ns.Length.Equals(0))
						{
							return null;
						}
						if (!ns.EndsWith("/"))
						{
							ns += "/";
						}
						token = ns + SqlFunctions.StringUtil.u(token, (index + 1)).Trim();
					}
					if (((token.Length > 0) && (strict) && (!this.MatchesName(token))))
					{
						return null;
					}
					if (((filter.Length > 0) && (this.firstChild != null)))
					{
						if (IsDigits(filter))
						{
							index = ParseNumber(filter);
							if (((index < 1) || (index > this.childCount)))
							{
								return null;
							}
							if (!strict)
							{
								result = this.firstChild;
								while ((result != null))
								{
									if (result.MatchesName(token))
									{
										index--;
									}
									if (index.Equals(0))
									{
										break;
									}
									result = result.nextSibling;
								}
							}
							else
							{
								if (!index.Equals(1))
								{
									return null;
								}
							}
						}
						else
						{
							if (filter.StartsWith("@"))
							{
								string attributeName = "";
								string attributeValue = "";
								if (((index = filter.IndexOf('=', 1)) > 1))
								{
									attributeName = SqlFunctions.StringUtil.h(filter, 1, index).Trim();
									index++;
									end = filter.Length - 1;
									char quote = filter[end];
									if (((quote.Equals('"')) || (quote.Equals('\u0027'))))
									{
										while (((index < end) && (filter[index].Equals(quote))))
										{
											index++;
										}
										end = filter.Length - 1;
									}
									quote = filter[end];
									if (((quote.Equals('"')) || (quote.Equals('\u0027'))))
									{
										while (((end >= index) && (filter[end].Equals(quote))))
										{
											end--;
										}
									}
									attributeValue = SqlFunctions.StringUtil.h(filter, index, (end + 1)).Trim();
								}
								else
								{
									attributeName = SqlFunctions.StringUtil.u(filter, 1).Trim();
								}
								if (strict)
								{
									if (!this.HasAttribute(attributeName, attributeValue))
									{
										return null;
									}
								}
								else
								{
									result = this.firstChild;
									while ((result != null))
									{
										if (((result.MatchesName(token)) && (result.HasAttribute(attributeName, attributeValue))))
										{
											break;
										}
										result = result.nextSibling;
									}
								}
							}
							else
							{
								if (filter.StartsWith("last()"))
								{
									end = 0;
									if (((index = filter.IndexOf('-')) > (-1)))
									{
										string offset = SqlFunctions.StringUtil.u(filter, index + 1).Trim();
										if (IsDigits(offset))
										{
											end = ParseNumber(offset);
										}
										else
										{
											return null;
										}
									}
									result = this.lastChild;
									while ((result != null))
									{
										if (result.MatchesName(token))
										{
											if (end.Equals(0))
											{
												break;
											}
											end--;
										}
										result = result.previousSibling;
									}
								}
								else
								{
									return null;
								}
							}
						}
					}
					else
					{
						if (!strict)
						{
							result = this.firstChild;
							while ((result != null))
							{
								if (result.MatchesName(token))
								{
									break;
								}
								result = result.nextSibling;
							}
						}
					}
				}
			}
			if (strict)
			{
				result = this;
			}
			if (((path.HasMoreTokens()) && (result != null)))
			{
				result = result.Select(path, false);
			}
			return (result);
		}
		/// <summary>
		///  Indique si le nom de l'element correspond a l'argument.
		/// </summary>
		/// <param name="candidate">Nom a comparer.</param>
		/// <returns>Resultat de l'evaluation.</returns>
		public bool MatchesName(string candidate)
		{
			bool result;
			if (((candidate.Length.Equals(0)) || (candidate.Equals("*"))))
			{
				result = (true);
			}
			else
			{
				result = (this.name.Matches(candidate));
			}
			return (result);
		}
		/// <summary>
		///  Test d-une chaine digit.
		/// </summary>
		/// <param name="value">Chaine a evaluer.</param>
		/// <returns>Resultat de l-evaluation.</returns>
		private static bool IsDigits(string value)
		{
			for (int i = 0; (i < value.Length); i++)
			{
				if (!char.IsDigit(value[i]))
				{
					return (false);
				}
			}
			return (true);
		}
		/// <summary>
		///  Convertit une chaine en un entier.
		/// </summary>
		/// <param name="text">Chaine a convertir.</param>
		/// <returns>Resultat entier de la conversion.</returns>
		private static int ParseNumber(string text)
		{
			int number = 0;
			for (int i = 0; (i < text.Length); i++)
			{
				number = (number * 10) + (text[i] - 48);
			}
			return (number);
		}
		/// <summary>
		///  Indique si l'element possede un attribut de la valeur donnee.
		/// </summary>
		/// <param name="attributeName">Nom de l'attribut.</param>
		/// <param name="attributeValue">Valeur de l'attribut.</param>
		/// <returns>Resultat de l'evaluation.</returns>
		public bool HasAttribute(string attributeName, string attributeValue)
		{
			string prefix = "";
			int index = attributeName.IndexOf((':'));
			if ((index >= 0))
			{
				prefix = SqlFunctions.StringUtil.h(attributeName, 0, index);
				attributeName = SqlFunctions.StringUtil.u(attributeName, index + 1);
			}
			for (int i = 0; (i < this.Attributes.GetCount()); i++)
			{
				SqlFunctions.XmlAttributeNode attribute = (SqlFunctions.XmlAttributeNode)this.Attributes.GetAt(i);
				if (((prefix.Length > 0) && (!attribute.GetPrefix().Equals(prefix))))
				{
					continue;
				}
				if ((attribute.GetLocalName().Equals(attributeName)) && (attribute.GetValue().Equals(attributeValue)))
				{
					return (true);
				}
			}
			return (false);
		}
		/// <summary>
		///  Ajout d'un element enfant.
		/// </summary>
		/// <param name="child">Element a ajouter.</param>
		public void AppendChild(SqlFunctions.XmlElementNode child)
		{
			child.SetParent(this);
			this.InsertAfter(this.lastChild, child);
		}
		/// <summary>
		///  Insertion au sein de la liste d'element fils.
		/// </summary>
		/// <param name="previous">Noeud element apres lequel inserer.</param>
		/// <param name="node">Noeud element a ajouter.</param>
		private void InsertAfter(SqlFunctions.XmlElementNode previous, SqlFunctions.XmlElementNode node)
		{
			if (0 <= this.removedNodes.IndexOf((object)node))
			{
				return;
			}
			this.childCount++;
			if (((this.firstChild == null) || (this.lastChild == null) || (previous == null)))
			{
				this.AddFirst(node);
				return;
			}
			SqlFunctions.XmlElementNode next = previous.nextSibling;
			previous.nextSibling = node;
			node.previousSibling = previous;
			node.nextSibling = next;
			if ((next == null))
			{
				this.lastChild = node;
			}
		}
		/// <summary>
		///  Ajoute en tete de la liste d'element fils.
		/// </summary>
		/// <param name="node">Noeud element a ajouter.</param>
		private void AddFirst(SqlFunctions.XmlElementNode node)
		{
			SqlFunctions.XmlElementNode current = this.firstChild;
			if ((current == null))
			{
				this.lastChild = (this.firstChild = node);
				node.nextSibling = (node.previousSibling = null);
			}
			else
			{
				node.nextSibling = this.firstChild;
				this.firstChild.previousSibling = node;
				this.firstChild = node;
			}
		}
		/// <summary>
		///  Supprime un element de la liste d'element fils.
		/// </summary>
		/// <param name="child">Noeud element a supprimer.</param>
		public void RemoveChild(SqlFunctions.XmlElementNode child)
		{
			if (((object)child.parent != (object)this))
			{
				return;
			}
			if (false == this.ContainsChild(child))
			{
				this.removedNodes.Add((object)child);
				return;
			}
			this.childCount--;
			SqlFunctions.XmlElementNode previous = child.previousSibling;
			SqlFunctions.XmlElementNode next = child.nextSibling;
			if (previous == null)
			{
				this.firstChild = next;
			}
			else
			{
				previous.nextSibling = next;
			}
			if (next == null)
			{
				this.lastChild = previous;
			}
			else
			{
				next.previousSibling = previous;
			}
		}
		/// <summary>
		///  Retourne le noeud positionne dans la liste.
		/// </summary>
		/// <param name="index">Position du noeud.</param>
		/// <returns>Noeud element.</returns>
		public SqlFunctions.XmlElementNode GetChildAt(int index)
		{
			SqlFunctions.XmlElementNode current = this.firstChild;
			while (((index-- > 0) && (current != null)))
			{
				current = current.nextSibling;
			}
			return (current);
		}
		/// <summary>
		///  Retourne le contenu de l'element.
		/// </summary>
		/// <returns>Contenu de l'element.</returns>
		public string GetText()
		{
			string text = this.TextBuffer.ToString();
			return (text);
		}
		/// <summary>
		///  Surcouche de la methode 'clone'.
		/// </summary>
		/// <returns>Element XML identique a l'element source.</returns>
		public override object Clone()
		{
			object copy = this.MemberwiseClone();
			return (copy);
		}
	}
}
