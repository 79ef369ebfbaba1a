/*
 * Holds shared constants and small helpers. The constants are namespace declaration strings that
 * bind the rfc, mirorel, info, file, feed, date, html, misc, math, format and string prefixes,
 * plus the oplist.xml and evallist.xml file names. WriteErrorToConsole creates a folder at the
 * given path when NameValidator.N returns false and prints any failure to the console.
 * IsBinaryStale compares the write time of a name's .info file with its built .dll or .exe.
 * ConvertToText hands an operation to its own BuildInfoXml.
 */
using System;
using System.IO ;
using System.Web ;
using System.Web.Caching ;
using MelmeTro ;
namespace Asn1Codec
{
	internal sealed class MirorelSupport
	{

		/// <summary>
		/// The mirorel, info, file and feed declarations below all bind to one namespace URI, so
		/// names under any of those four prefixes resolve to the same namespace.
		/// </summary>
		internal static string RfcNamespaceDecl =
			"<ns prefix='rfc' name=http://www.melmetro.com/ns?rfc1123/>";

		internal static string MirorelNamespaceDecl =
			"<ns prefix='mirorel' name='http://www.melmetro.com/ns?BeldeVio/v2/'/>";
		internal static string InfoNamespaceDecl =
			"<ns prefix='info' name='http://www.melmetro.com/ns?BeldeVio/v2/'/>";
		internal static string FileNamespaceDecl =
			"<ns prefix='file' name='http://www.melmetro.com/ns?BeldeVio/v2/'/>";
		internal static string FeedNamespaceDecl =
			"<ns prefix='feed' name='http://www.melmetro.com/ns?BeldeVio/v2/'/>";

		internal static string DateNamespaceDecl =
			"<ns prefix='date' name='http://www.melmetro.com/formatters/date' />";
			
		internal static string HtmlNamespaceDecl =
			"<ns prefix='html' name='http://www.melmetro.com/formatters/html' />";

		internal static string MiscNamespaceDecl =
			"<ns prefix='misc' name='http://www.melmetro.com/formatters/misc' />";
			
		internal static string MathNamespaceDecl =
			"<ns prefix='math' name='http://www.melmetro.com/formatters/math' />";
			
		internal static string FormatNamespaceDecl =
			"<ns prefix='format' name='http://www.melmetro.com/formatters/format' />";
			
		internal static string StringNamespaceDecl =
			"<ns prefix='string' name='http://www.melmetro.com/formatters/string' />";

		internal static string OpListFile = @"oplist.xml" ;
		internal static string EvalListFile = @"evallist.xml" ;

		// --------------------------------------------------------------------------
		internal static void WriteErrorToConsole(string path)
		{
			try
			{
				if (!NameValidator.N(path, 209, 'ê'))
				{
					// create the folder
					Directory.CreateDirectory(path);
				}
			}
			catch (Exception	ex)
			{
				// Errors are only printed, so the caller is never told when the folder could not
				// be created.
				Console.WriteLine(ex.Message);
			}
		}

		// --------------------------------------------------------------------------
		internal static bool IsBinaryStale(string infoDirectory, string binaryDirectory, string name)
		{
			// Returns true only when the .info file is newer than the .dll, or newer than the .exe
			// when the .dll check fails. With neither binary, or on any exception, the result is
			// false.
			DateTime	 infoTime, binaryTime;

			try
			{
				// File.GetLastWriteTime does not throw for a missing file but returns a fixed
				// early date, so a missing .info file reads as older than any binary and gives
				// false.
				infoTime = File.GetLastWriteTime(Path.Combine(infoDirectory, name + ".info"));
				binaryTime = new DateTime(0);

				if (PathChecker.P(Path.Combine(binaryDirectory, name + ".dll"), 680, 705))
				{
					binaryTime = File.GetLastWriteTime(Path.Combine(binaryDirectory, name + ".dll"));
				}
				else if (PathChecker.P(Path.Combine(binaryDirectory, name + ".exe"), 893, 788))
				{
					binaryTime = File.GetLastWriteTime(Path.Combine(binaryDirectory, name + ".exe"));
				}
				else
				{
					return (false);
				}

				if (infoTime > binaryTime)
				{
					return (true);
				}
			}
			catch (Exception)
			{
			}

			return (false);
		}

		//==============================================================================
		internal static string ConvertToText(OperationInfo operation)
		{
			return operation.BuildInfoXml();
		}
	}
}
