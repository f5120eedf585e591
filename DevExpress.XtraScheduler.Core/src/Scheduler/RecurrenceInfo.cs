using System;

namespace DevExpress.XtraScheduler {
	public enum RecurrenceRange {
		NoEndDate,
		OccurrenceCount,
		EndByDate
	}
	/// <summary>
	/// When a pattern recurs: every Periodicity days from Start, without end, OccurrenceCount
	/// times, or while an occurrence starts on or before End.
	/// </summary>
	public class RecurrenceInfo {
		int periodicity = 1;
		public RecurrenceInfo(DateTime start) {
			Start = start;
		}
		public DateTime Start { get; set; }
		public RecurrenceRange Range { get; set; }
		public int OccurrenceCount { get; set; } = 1;
		public DateTime End { get; set; }
		public int Periodicity { get { return periodicity; } set { periodicity = Math.Max(1, value); } }
		/// <summary>
		/// The end of the pattern's last occurrence.
		/// </summary>
		public static DateTime CalcRecurrenceEndDate(Appointment pattern) {
			if (pattern.RecurrenceInfo.Range == RecurrenceRange.NoEndDate)
				return DateTime.MaxValue;
			Native.OccurrenceCalculator calculator = Native.OccurrenceCalculator.CreateInstance(pattern.RecurrenceInfo);
			int lastIndex = calculator.CalcLastOccurrenceIndex(pattern);
			return lastIndex < 0 ? pattern.RecurrenceInfo.Start : calculator.CalcOccurrenceByIndex(lastIndex, pattern).End;
		}
	}
}
