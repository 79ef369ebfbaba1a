/*
 * Holds export settings: twelve text fields that start as empty strings, plus an ArgumentTable of
 * further options.
 */
using MelmeTro;
using System;

namespace Ciphers
{
	internal sealed class ExportSettings
	{
		public string Title = "";

		public string Label = "";

		public string Text = "";

		public string Prefix = "";

		public string Suffix = "";

		public string Footer = "";

		public string Query = "";

		public string Keyword = "";

		public string Name = "";

		public string Filter = "";

		public string Range = "";

		public string Caption = "";

		public ArgumentTable Options = new ArgumentTable();

		public ExportSettings()
		{
		}
	}
}
