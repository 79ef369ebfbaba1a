namespace Asn1Codec
{
    internal partial class CNo
    {
        /// <summary>A cron expression's text, its @reboot flag and its hour and day-of-week tables.</summary>
        internal sealed class CronState
        {
            /// <summary>The expression's text.</summary>
            internal string S;
            /// <summary>Whether it is @reboot.</summary>
            internal bool j;
            /// <summary>The selected hours.</summary>
            internal int[] O;
            /// <summary>The selected days of the week.</summary>
            internal int[] G;
        }
    }
}
