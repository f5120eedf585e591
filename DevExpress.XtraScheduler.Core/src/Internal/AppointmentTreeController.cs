/*
 * Keeps base appointments in an AppointmentTree interval index and answers time-range queries from
 * it. Each appointment is stored under one or more interval and time zone id keys from
 * CalcActualAppointmentIntervals. Patterns cover their whole recurrence range plus exceptions, and
 * all-day entries get an extra key for each client time zone. Queries read the tree and expand
 * patterns into occurrences on the fly. Edits follow a set order: RegisterChangingAppointment
 * captures the keys before a change, then ProcessChangingAppointment or
 * ProcessAllChangingAppointments removes those old keys and inserts the appointment under its new
 * ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Utils;
using DevExpress.XtraScheduler.Native;
using System.Threading;
using DevExpress.XtraScheduler.Internal;
using DevExpress.XtraScheduler.Utils;

namespace DevExpress.XtraScheduler.Internal {
	public sealed class AppointmentTreeController {
		IInternalSchedulerStorageBase internalStorage;
		AppointmentTree appointments;
		/// <summary>
		/// Maps each appointment being edited to the keys and type captured when it was registered.
		/// An entry is dropped once it is processed or unregistered.
		/// </summary>
		readonly Dictionary<Appointment, TreeAppointmentInfo> changingAppointments = new Dictionary<Appointment, TreeAppointmentInfo>();

		public AppointmentTreeController(ISchedulerStorageBase storage) {
			internalStorage = (IInternalSchedulerStorageBase)storage;
			appointments = new AppointmentTree();
		}
		public bool IsEmpty => (appointments.Root == null);
		/// <summary>
		/// Lazily yields tree hits. When expandPatterns is set, a pattern is replaced by its
		/// expanded occurrences; otherwise it is returned as is. Cancellation is checked once per
		/// tree hit and ends the sequence quietly instead of throwing.
		/// </summary>
		public IEnumerable<Appointment> GetAppointments(TimeInterval interval, string timeZoneId, bool expandPatterns, OccurrenceCache occurrenceCache, CancellationToken cancellation = default(CancellationToken)) {
			foreach (Appointment apt in appointments.GetAppointments(interval, timeZoneId)) {
				if (cancellation.IsCancellationRequested)
					break;
				if (apt.Type == AppointmentType.Pattern && expandPatterns) {
					TimeInterval newInterval = interval;
					// All-day patterns are indexed in operation time, so the period is converted
					// before expanding.
					if (apt.AllDay)
						newInterval = internalStorage.TimeZoneEngine.FromOperationTime(interval, timeZoneId);
					AppointmentBaseCollection expanded = new AppointmentPatternExpander(apt).Expand(newInterval, occurrenceCache);
					foreach (Appointment exApp in expanded) {
						yield return exApp;
					}
				} else {
					yield return apt;
				}
			}
        }
		public Dictionary<object, Appointment> GetNearestEarlierThanEndAppointments(TimeInterval searchInterval, string timeZoneId, AppointmentResourcesMatchFilter filter, CancellationToken token) {
			return appointments.GetEarlierThanEndAppointments(searchInterval, timeZoneId, filter, token);
		}
		public Dictionary<object, Appointment> GetNearestLaterThanStartAppointments(TimeInterval searchInterval, string timeZoneId, AppointmentResourcesMatchFilter filter, CancellationToken token) {
			return appointments.GetLaterThanStartAppointments(searchInterval, timeZoneId, filter, token);
		}
		public DateCollection GetAppointmentDates(TimeInterval interval, string timeZoneId, AppointmentResourcesMatchFilter filter) {
			IEnumerable<Appointment> appointmentEnumerator = GetAppointments(interval, timeZoneId, true, null);
			DateCollection result = new DateCollection(64, DXCollectionUniquenessProviderType.PersistentUniqueness);
			HashSet<TimeIntervalWrapper> iterated = new HashSet<TimeIntervalWrapper>();
			foreach (Appointment apt in appointmentEnumerator) {
				if (filter.MatchAppointmentResourceIds(apt)) {
					var intervalClientTime = filter.TimeZoneHelper.ToClientTime(((IInternalAppointment)apt).GetInterval(), true);
					// Widens the client-time span to whole days. For example, 9:00 Mon to 0:00 Wed
					// keeps Wed 0:00 as its end, so it covers Mon and Tue. 9:00 Mon to 10:00 Tue
					// also ends at Wed 0:00. A zero-length entry at Mon 0:00 ends at Tue 0:00, so
					// Mon is still counted.
					var dateTimeInterval = new TimeIntervalWrapper(
						new TimeInterval(intervalClientTime.Start.Date, (intervalClientTime.End.TimeOfDay == TimeSpan.Zero) && (intervalClientTime.Start != intervalClientTime.End) ? intervalClientTime.End : intervalClientTime.End.Date.AddDays(1)));
					// Entries with the same day span add their days only once.
					if (!iterated.Contains(dateTimeInterval)) {
						iterated.Add(dateTimeInterval);
						// Clamps to the queried interval. For example, a query from Tue 0:00 to
						// Thu 0:00 and an entry from Mon 0:00 to Wed 0:00 add only Tue.
						DateTime start = DateTimeHelper.Max(interval.Start, dateTimeInterval.Start);
						DateTime end = DateTimeHelper.Min(interval.End, dateTimeInterval.End);
						for (DateTime day = start; day < end; day = day.AddDays(1))
							result.Add(day);
					}
				}
			}
			iterated.Clear();
			return result;
		}
		public void Add(Appointment apt) {
			// Only base appointments are indexed. Occurrences are reached through their pattern.
			if ((apt == null) || (!apt.IsBase))
				return;
			// Keys come from the appointment's current state. Remove recomputes them the same way,
			// so it only finds entries whose keys have not changed since Add. That is why edits go
			// through registration.
			IEnumerable<TimeZoneTimeIntervalWrapper> intervals = CalcActualAppointmentIntervals(apt);
			foreach (var item in intervals) {
				AddCore(item.Interval, item.TimeZoneId, apt);
			}
		}
		public void Remove(Appointment apt) {
			if ((apt == null) || (!apt.IsBase))
				return;
			IEnumerable<TimeZoneTimeIntervalWrapper> intervals = CalcActualAppointmentIntervals(apt);
			foreach (var item in intervals) {
				RemoveCore(item.Interval, item.TimeZoneId, apt.Type, apt);
			}
		}
		public void AddRange(IEnumerable<Appointment> appointments) {
			foreach (Appointment apt in appointments)
				Add(apt);
		}
		public void RemoveRange(IEnumerable<Appointment> appointments) {
			foreach (Appointment apt in appointments)
				Remove(apt);
		}
		/// <summary>
		/// Replaces the whole index content with the given appointments.
		/// </summary>
		public void LoadAppointments(IEnumerable<Appointment> newAppointments) {
			ClearAll();
			AddRange(newAppointments);
		}
		public void ClearAll() {
			appointments.Clear();
		}
		public void RegisterChangingAppointment(Appointment apt) {
			// Keeps the intervals from the first registration, so that the original index position
			// can still be removed later.
			if (changingAppointments.ContainsKey(apt))
				return;
			IEnumerable<TimeZoneTimeIntervalWrapper> intervals = CalcActualAppointmentIntervals(apt);
			// TreeAppointmentInfo copies the lazy sequence into a set in its constructor. This
			// fixes the keys at registration time instead of recomputing them after the edit.
			changingAppointments.Add(apt, new TreeAppointmentInfo(apt, intervals));
		}
		public void UnregisterChangingAppointment(Appointment apt) {
			changingAppointments.Remove(apt);
		}
		public void ProcessChangingAppointment(Appointment apt) {
			Appointment actualApt = apt;
			if (actualApt.Type == AppointmentType.Occurrence || actualApt.Type == AppointmentType.ChangedOccurrence || actualApt.Type == AppointmentType.DeletedOccurrence) {
				// Occurrences are not stored themselves, so any change is applied through the
				// pattern that owns them.
				actualApt = apt.RecurrencePattern;
			}
			// An appointment that was never registered, or was unregistered, is left untouched.
			TreeAppointmentInfo info = changingAppointments.Get(actualApt);
			if (info == null)
				return;
			// Removes using the intervals stored before the change, because the appointment's
			// current intervals may no longer match its tree position.
			foreach (TimeZoneTimeIntervalWrapper item in info.OriginalIntervals) {
				RemoveCore(item.Interval, item.TimeZoneId, info.OriginalType, actualApt);
			}
			// Add computes fresh keys from the edited state. The registration is dropped only
			// after the appointment is inserted again.
			Add(actualApt);
			changingAppointments.Remove(actualApt);
		}
		public void ProcessAllChangingAppointments() {
			// Unlike ProcessChangingAppointment, this uses the registered appointments as they are
			// and does not map occurrences to their pattern. The dictionary is cleared after the
			// loop because it cannot change while it is being enumerated.
			foreach (KeyValuePair<Appointment, TreeAppointmentInfo> pair in changingAppointments) {
				foreach (TimeZoneTimeIntervalWrapper item in pair.Value.OriginalIntervals) {
					RemoveCore(item.Interval, item.TimeZoneId, pair.Value.OriginalType, pair.Key);
				}
				Add(pair.Key);
			}
			changingAppointments.Clear();
		}
		void AddCore(TimeInterval interval, string timeZoneId, Appointment apt) {
			appointments.Add(interval, timeZoneId, apt);
		}
		void RemoveCore(TimeInterval interval, string timeZoneId, AppointmentType aptType, Appointment apt) {
			appointments.Remove(interval, timeZoneId, apt);
		}
		/// <summary>
		/// A lazy iterator, so storage state such as the client list and time zones is read each
		/// time the result is enumerated.
		/// </summary>
		IEnumerable<TimeZoneTimeIntervalWrapper> CalcActualAppointmentIntervals(Appointment apt) {
			IInternalAppointment intApt = (IInternalAppointment)apt;
			TimeInterval aptInterval = new TimeInterval(intApt.GetInterval().Start, intApt.GetInterval().Duration);
			if (apt.Type == AppointmentType.Pattern) {
				switch (apt.RecurrenceInfo.Range) {
					// A pattern with no end date covers the period up to DateTime.MaxValue.
					case RecurrenceRange.NoEndDate: aptInterval = new TimeInterval(apt.RecurrenceInfo.Start, DateTime.MaxValue); break;
					// The end is the end of the last occurrence. For example, a daily pattern of
					// 10 occurrences from Jan 1, 9:00 to 10:00 ends at Jan 10, 10:00.
					case RecurrenceRange.OccurrenceCount: var calcr = OccurrenceCalculator.CreateInstance(apt.RecurrenceInfo);
						aptInterval = new TimeInterval(apt.RecurrenceInfo.Start, calcr.CalcOccurrenceByIndex(calcr.CalcLastOccurrenceIndex(apt), apt).End); break;
					default: aptInterval = new TimeInterval(apt.RecurrenceInfo.Start, RecurrenceInfo.CalcRecurrenceEndDate(apt)); break;
				}
				AppointmentBaseCollection exceptions = apt.GetExceptions();
				foreach (Appointment exception in exceptions) {
					// Exceptions can be moved outside the recurrence range, so the indexed
					// interval is widened to include them.
					if (exception.Start < aptInterval.Start)
						aptInterval = new TimeInterval(exception.Start, aptInterval.End);
					if (exception.End > aptInterval.End)
						aptInterval.End = exception.End;
				}
			}
			// An empty time zone id marks the non-all-day entry. All-day entries are keyed by the
			// operation time zone.
			yield return new TimeZoneTimeIntervalWrapper(aptInterval, apt.AllDay ? internalStorage.TimeZoneEngine.OperationTimeZone.Id : "");
			if (apt.AllDay) {
				// All-day entries are also indexed once for each client time zone, so that lookups
				// in client time find them.
				HashSet<IStorageVisualClient> clients = internalStorage.GetClientControls();
				// With no client controls, only the single entry above is yielded.
				foreach (IStorageVisualClient storageVisualClient in clients) {
					yield return new TimeZoneTimeIntervalWrapper(storageVisualClient.FromClientTime(aptInterval), storageVisualClient.ClientTimeZone.Id);
				}
			}
		}
	}
	/// <summary>
	/// A snapshot of an appointment's index keys and type, taken before an edit so the old tree
	/// entries can still be located.
	/// </summary>
	class TreeAppointmentInfo {
		/// <summary>
		/// A set, so duplicate intervals are removed only once.
		/// </summary>
		readonly HashSet<TimeZoneTimeIntervalWrapper> originalIntervals;
		readonly AppointmentType originalType;
		public TreeAppointmentInfo(Appointment apt, IEnumerable<TimeZoneTimeIntervalWrapper> originalIntervals) {
			this.originalIntervals = new HashSet<TimeZoneTimeIntervalWrapper>();
			this.originalType = apt.Type;
			foreach (TimeZoneTimeIntervalWrapper item in originalIntervals)
				this.originalIntervals.Add(item);
		}
		public HashSet<TimeZoneTimeIntervalWrapper> OriginalIntervals => originalIntervals;
		public AppointmentType OriginalType => originalType;
	}
	/// <summary>
	/// One index key: an interval paired with the time zone id it is stored under. The id is empty
	/// for entries that are not all-day.
	/// </summary>
	class TimeZoneTimeIntervalWrapper {
		TimeInterval interval;
		string timeZoneId;
		public TimeZoneTimeIntervalWrapper(TimeInterval interval, string tzId) {
			this.interval = interval;
			this.timeZoneId = tzId;
		}
		public TimeInterval Interval => interval;
		public string TimeZoneId => timeZoneId;
	}
}
