using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraScheduler.Utils;

namespace DevExpress.XtraScheduler.Native {
	/// <summary>
	/// Calculates the occurrences of a daily recurrence: occurrence i starts Periodicity * i days
	/// after the recurrence start and lasts as long as its pattern.
	/// </summary>
	public class OccurrenceCalculator {
		readonly RecurrenceInfo info;
		OccurrenceCalculator(RecurrenceInfo info) {
			this.info = info;
		}
		public static OccurrenceCalculator CreateInstance(RecurrenceInfo info) {
			return new OccurrenceCalculator(info);
		}
		public TimeInterval CalcOccurrenceByIndex(int index, Appointment pattern) {
			return new TimeInterval(info.Start.AddDays((double)index * info.Periodicity), pattern.End - pattern.Start);
		}
		/// <summary>
		/// The index of the last occurrence: int.MaxValue without an end, -1 when there is none.
		/// </summary>
		public int CalcLastOccurrenceIndex(Appointment pattern) {
			switch (info.Range) {
				case RecurrenceRange.NoEndDate: return int.MaxValue;
				case RecurrenceRange.OccurrenceCount: return info.OccurrenceCount - 1;
				default: return info.End < info.Start ? -1 : DaysToIndex(info.End - info.Start);
			}
		}
		/// <summary>
		/// The index of the last occurrence that starts within the given time after the recurrence start.
		/// </summary>
		internal int DaysToIndex(TimeSpan sinceStart) {
			return (int)Math.Max(-1, Math.Min(int.MaxValue, Math.Floor(sinceStart.TotalDays / info.Periodicity)));
		}
		/// <summary>
		/// The indexes, in order, of the occurrences that intersect the interval, whatever
		/// exceptions replace them.
		/// </summary>
		internal IEnumerable<int> GetIndexes(TimeInterval interval, Appointment pattern, bool descending) {
			TimeSpan duration = pattern.End - pattern.Start;
			int first = Math.Max(0, DaysToIndex(interval.Start - info.Start - duration));
			// An occurrence starts by the interval's end, and must end by DateTime.MaxValue.
			int last = Math.Min(CalcLastOccurrenceIndex(pattern), DaysToIndex(DateTimeHelper.Min(interval.End, DateTime.MaxValue - duration) - info.Start));
			for (int i = 0; i <= last - first; i++) {
				int index = descending ? last - i : first + i;
				if (CalcOccurrenceByIndex(index, pattern).IntersectsWithExcludingBoundsEx(interval))
					yield return index;
			}
		}
	}
	/// <summary>
	/// Lists the occurrences of a pattern in a period: changed occurrences stand in for theirs
	/// where they are, deleted ones are left out.
	/// </summary>
	public class AppointmentPatternExpander {
		readonly Appointment pattern;
		readonly OccurrenceCalculator calculator;
		readonly Dictionary<int, Appointment> exceptions;
		public AppointmentPatternExpander(Appointment pattern) {
			this.pattern = pattern;
			calculator = OccurrenceCalculator.CreateInstance(pattern.RecurrenceInfo);
			exceptions = pattern.GetExceptions().ToDictionary(exception => exception.RecurrenceIndex);
		}
		/// <summary>
		/// The occurrences and changed occurrences that intersect the interval, by start; with a
		/// cache, the same occurrence objects as before.
		/// </summary>
		public AppointmentBaseCollection Expand(TimeInterval interval, OccurrenceCache occurrenceCache) {
			AppointmentBaseCollection result = new AppointmentBaseCollection(ChangedExceptions(interval));
			foreach (int index in calculator.GetIndexes(interval, pattern, false)) {
				if (!exceptions.ContainsKey(index))
					result.Add(occurrenceCache == null ? CreateOccurrence(index) : occurrenceCache.GetOccurrence(pattern, index, calculator.CalcOccurrenceByIndex(index, pattern)));
			}
			result.Sort((first, second) => first.Start.CompareTo(second.Start));
			return result;
		}
		/// <summary>
		/// The earliest occurrence or changed occurrence that starts in the interval.
		/// </summary>
		public Appointment FindFirstOccurrenceOrChangedException(TimeInterval interval) {
			Appointment occurrence = calculator.GetIndexes(interval, pattern, false).Where(index => !exceptions.ContainsKey(index))
				.Select(CreateOccurrence).FirstOrDefault(apt => apt.Start >= interval.Start);
			return ChangedExceptions(interval).Where(apt => apt.Start >= interval.Start).Concat(new[] { occurrence })
				.Where(apt => apt != null).OrderBy(apt => apt.Start).FirstOrDefault();
		}
		/// <summary>
		/// The occurrence or changed occurrence in the interval that ends last.
		/// </summary>
		public Appointment FindLastOccurrenceOrChangedException(TimeInterval interval) {
			Appointment occurrence = calculator.GetIndexes(interval, pattern, true).Where(index => !exceptions.ContainsKey(index))
				.Select(CreateOccurrence).FirstOrDefault();
			return ChangedExceptions(interval).Concat(new[] { occurrence })
				.Where(apt => apt != null).OrderByDescending(apt => apt.End).FirstOrDefault();
		}
		IEnumerable<Appointment> ChangedExceptions(TimeInterval interval) {
			return exceptions.Values.Where(apt => apt.Type == AppointmentType.ChangedOccurrence && ((IInternalAppointment)apt).GetInterval().IntersectsWithExcludingBoundsEx(interval));
		}
		Appointment CreateOccurrence(int index) {
			return pattern.CreateOccurrence(index, calculator.CalcOccurrenceByIndex(index, pattern));
		}
	}
}
