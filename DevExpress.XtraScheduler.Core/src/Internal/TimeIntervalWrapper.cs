/*
 * Gives an interval value equality for use as a key, passing Equals and GetHashCode to the wrapped
 * TimeInterval, which compares Start and End.
 */
using System;

namespace DevExpress.XtraScheduler.Internal {
	/// <summary>
	/// An interval used as a key: equal when its bounds are.
	/// </summary>
	class TimeIntervalWrapper : IEquatable<TimeIntervalWrapper> {
		readonly TimeInterval interval;
		public TimeIntervalWrapper(TimeInterval interval) {
			this.interval = interval;
		}
		public DateTime Start { get { return interval.Start; } }
		public DateTime End { get { return interval.End; } }
		public bool Equals(TimeIntervalWrapper other) {
			// AllDay takes no part, so all-day and timed intervals with equal bounds match.
			return other != null && interval.Equals(other.interval);
		}
		public override bool Equals(object obj) {
			return Equals(obj as TimeIntervalWrapper);
		}
		public override int GetHashCode() {
			return interval.GetHashCode();
		}
	}
}
