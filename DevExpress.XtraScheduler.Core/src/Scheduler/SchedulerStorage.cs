using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DevExpress.Utils;
using DevExpress.XtraScheduler.Utils;

namespace DevExpress.XtraScheduler {
	/// <summary>
	/// The storage that holds the appointments; the caller hands it in.
	/// </summary>
	public interface ISchedulerStorageBase {
	}
	/// <summary>
	/// A control that shows a storage's appointments in its own time zone.
	/// </summary>
	public interface IStorageVisualClient {
		TimeZoneInfo ClientTimeZone { get; }
		/// <summary>
		/// The interval, read as this client's local time, in the storage's operation time.
		/// </summary>
		TimeInterval FromClientTime(TimeInterval interval);
	}
	/// <summary>
	/// Keeps the occurrences made for each pattern and index, so that expanding the same pattern
	/// again gives the same objects while they stand where they are calculated.
	/// </summary>
	public class OccurrenceCache {
		readonly Dictionary<Appointment, Dictionary<int, Appointment>> occurrences = new Dictionary<Appointment, Dictionary<int, Appointment>>();
		internal Appointment GetOccurrence(Appointment pattern, int index, TimeInterval interval) {
			Dictionary<int, Appointment> patternOccurrences = occurrences.GetOrAdd(pattern, () => new Dictionary<int, Appointment>());
			Appointment occurrence;
			if (!patternOccurrences.TryGetValue(index, out occurrence) || occurrence.Start != interval.Start || occurrence.End != interval.End)
				patternOccurrences[index] = occurrence = pattern.CreateOccurrence(index, interval);
			return occurrence;
		}
	}
	/// <summary>
	/// Dates in the order added; with PersistentUniqueness a date already held is not added again.
	/// </summary>
	public class DateCollection : Collection<DateTime> {
		readonly HashSet<DateTime> dates;
		public DateCollection(int capacity, DXCollectionUniquenessProviderType uniqueness) : base(new List<DateTime>(capacity)) {
			if (uniqueness == DXCollectionUniquenessProviderType.PersistentUniqueness)
				dates = new HashSet<DateTime>();
		}
		protected override void InsertItem(int index, DateTime item) {
			if (dates != null && !dates.Add(item))
				return;
			base.InsertItem(index, item);
		}
		protected override void RemoveItem(int index) {
			if (dates != null)
				dates.Remove(this[index]);
			base.RemoveItem(index);
		}
		protected override void ClearItems() {
			if (dates != null)
				dates.Clear();
			base.ClearItems();
		}
	}
}
