using System;

namespace DevExpress.XtraScheduler {
	/// <summary>
	/// A period of time from Start to End; two intervals with the same bounds are equal.
	/// </summary>
	public class TimeInterval {
		DateTime start;
		DateTime end;
		public TimeInterval(DateTime start, TimeSpan duration) : this(start, start + duration) {
		}
		public TimeInterval(DateTime start, DateTime end) {
			this.start = start;
			this.end = end < start ? start : end;
		}
		public DateTime Start { get { return start; } }
		public DateTime End { get { return end; } set { end = value < start ? start : value; } }
		public TimeSpan Duration { get { return end - start; } }
		/// <summary>
		/// True for an all-day appointment's interval, whose bounds name dates, not moments.
		/// </summary>
		public bool AllDay { get; set; }
		/// <summary>
		/// True when the two intervals share more than a bound. A zero-length interval intersects
		/// an interval that holds its moment, counting the start but not the end, and an equal one.
		/// </summary>
		public bool IntersectsWithExcludingBoundsEx(TimeInterval interval) {
			if (Duration == TimeSpan.Zero)
				return interval.Duration == TimeSpan.Zero ? start == interval.start : start >= interval.start && start < interval.end;
			if (interval.Duration == TimeSpan.Zero)
				return interval.start >= start && interval.start < end;
			return start < interval.end && end > interval.start;
		}
		public override bool Equals(object obj) {
			TimeInterval interval = obj as TimeInterval;
			return interval != null && interval.start == start && interval.end == end;
		}
		public override int GetHashCode() {
			return start.GetHashCode() ^ end.GetHashCode();
		}
		public override string ToString() {
			return string.Format("{0:g} - {1:g}", start, end);
		}
	}
}
