using System.Windows.Forms;

namespace Asn1Codec
{
	/// <summary>
	/// Tracks a whole-number percentage of a known total. The value reads -1 until a percentage has
	/// been computed.
	/// </summary>
	internal class ProgressTracker {

//START - Declaration
		internal long Total;
		private Support.ParseState progress;
//END - Declaration

		public ProgressTracker() {
			progress = new Support.ParseState();
			Total = 0;
			// -1 means no percentage yet, so callers can tell "not started" apart from 0 %.
			progress.Value = -1;
		}

//START - Methods

//START - SetMaxValue
		public void SetTotal(long total) {
			Total = total;
		}
//END - SetMaxValue

//START - Restart
		public void Reset() {
			Total = 0;
			// Goes back to the "not started" state, the same as a new instance.
			this.progress.Value=-1;
		}
//END - Restart

//START - GetPercentage
		internal int ComputePercent(long current) {
			
			// A zero total or a non-positive current leaves the last percentage unchanged. This
			// means no division by zero, and -1 stays until real progress arrives.
			if (Total > 0 && current > 0) {
				// The multiplication comes first so that integer division keeps precision. For
				// example, 250 of 1000 gives 100*250/1000 = 25.
				this.progress.Value=(int) (100*current / Total);
			}
			
			return progress.Value;
			
		}
//END - GetPercentage
//END - Methods
	}
}
