using System;
using System.Collections;

using Asn1Codec;

namespace Asn1Codec
{
	/// <summary>
	/// Splits a dotted or bracketed path into its parts and steps
	/// through them.
	/// </summary>
	internal sealed class PathEnumerator
	{
		internal sealed class TableState {
		  internal ObjectStack2 Context;
		  internal int Position;
		}

		private TableState state;

		public PathEnumerator() {
			this.state = new TableState();
			state.Context = null;
			state.Position = 0;
		}

		public void Reset() {
			TableInfoCollection.ClearList<System.Collections.ArrayList>( state.Context, 1010, 981 );
			state.Position = 0;
		}

		public void Load( string c ) {
			state.Context =	PathEnumerator.Tokenize( c );
			state.Position = 0;
		}
		
		public string NextValue() {
			// Returns null once the parts are used up or nothing was loaded.
			return ( state.Context != null && HasNext() ? (string)state.Context[state.Position++] : null );
		}

		public bool HasNext() {
			return( state.Context != null && state.Position < state.Context.GetCount() );
		}

		public static bool IsSimplePath( string c ) {
			if( string.IsNullOrEmpty( c ) ) {
				return (false);
			}
			if( c[0] == '$' ) {
				/*
				 * a function tried to serialize a table-level column.  Most often, 
				 * this comes in the form of a sort clause starting with a '$'.  
				 */
				return (true);
			}

			// Slash-leading names are rejected before the bracket and dot checks.
			if( c[0] == '/' ) {
				return (false);
			}
			// Both the opening and closing quoted-bracket pairs must appear for this to count.
			if( c.IndexOf( "['" ) >= 0 && c.IndexOf( "']" ) > 0 ) {
				//contains holy brackets
				return (true);
			}
			int d = c.IndexOf('.');
			// A dot counts only when it is neither first nor last and is not followed by another
			// dot or a slash, so "a.b" is a path but "a..b", "./x" and "a." are not.
			if( d > 0 && (d + 1) < c.Length && (c[d+1] != '.' && c[d+1] != '/') ) {
				//contains a . -- this is really just a special case, but is 
				//more fluid for what we want than a regexp
				return (true);
			}
			
			return (false);
		}

		private static ObjectStack2 Tokenize( string c ) {
			ObjectStack2 d = new ObjectStack2();

			int f = 0;
			int j = c.Length;
			char l = '0';
			char k;
			for( int n = 0; n < j; n++ ) {
				k = c[n];
				switch( k ) {
				case '.': 
					// A dot inside an open bracket belongs to the bracketed name.
					if( c[f] == '[' ) {
						break;
					}
					// Two dots in a row add a ".." token; the part before the first dot was added
					// already.
					if( l == '.' ) {
						//CHECK FOR WILDCARD
						d.Add( ".." );
					} else if( (n-f) > 0 ) {
						d.Add( PemEncodingHelper.SubstringRange( c, f, n ) );
						//no need to trim--can't have a space in it at this point.
					}
					f = n + 1;
					break;
				case '[':
					if( (n-f) > 0 ) {
						d.Add( PemEncodingHelper.SubstringRange( c, f, n ) );
					}
					// The start stays on the bracket so an unquoted part keeps it.
					f = n;
					break;
				case ']':
					// A quote before the bracket marks the ['name'] form, so the bracket and
					// quotes are stripped; a["x"] or a[0] keeps its brackets.
					if( l =='\'' ) {	//check if it's an escaped quote
						d.Add( PemEncodingHelper.SubstringRange( c, f+2, n - 1 ) );
					} else {
						d.Add( PemEncodingHelper.SubstringRange( c, f, n + 1 ) );
					}
					f = n + 1;
					break;
				case '\\':
					break;
				default:
					break;
				}
				l = k;
			}
			// The text after the last separator becomes the final part; "a.b" yields "a" and "b".
			if( f < j ) {
				d.Add( c.Substring(f) );
			}
			return (d);
		}

		internal static bool ReadCounter( ref long counter, short key1, short key2 ) {
			return nsoftware.Sys.Internal.Public.NSSystem.QueryPerformanceCounter( ref counter );
		}
	}
}
