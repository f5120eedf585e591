using System;
using System.Collections.Generic;
using DevExpress.XtraScheduler.Native;

namespace DevExpress.XtraScheduler {
	public enum AppointmentType {
		Normal,
		Pattern,
		Occurrence,
		ChangedOccurrence,
		DeletedOccurrence
	}
	/// <summary>
	/// An appointment: a normal one, a recurrence pattern, or one occurrence of a pattern (as
	/// calculated, changed or deleted).
	/// </summary>
	public class Appointment : IInternalAppointment {
		readonly AppointmentBaseCollection exceptions = new AppointmentBaseCollection();
		DateTime start;
		/// <summary>
		/// A normal appointment, or, with AppointmentType.Pattern, a pattern that recurs daily from
		/// its start. With no resource ids it belongs to ResourceEmpty.
		/// </summary>
		public Appointment(AppointmentType type, DateTime start, DateTime end, params object[] resourceIds) {
			if (type != AppointmentType.Normal && type != AppointmentType.Pattern)
				throw new ArgumentException("Occurrences are created by their pattern.", "type");
			Type = type;
			Start = start;
			End = end;
			ResourceIds = new List<object>(resourceIds.Length == 0 ? new object[] { ResourceEmpty.Id } : resourceIds);
			if (type == AppointmentType.Pattern)
				RecurrenceInfo = new RecurrenceInfo(start);
		}
		Appointment(Appointment pattern, AppointmentType type, int recurrenceIndex, TimeInterval interval) {
			Type = type;
			Start = interval.Start;
			End = interval.End;
			AllDay = pattern.AllDay;
			Subject = pattern.Subject;
			ResourceIds = pattern.ResourceIds;
			RecurrencePattern = pattern;
			RecurrenceIndex = recurrenceIndex;
		}
		public AppointmentType Type { get; }
		/// <summary>
		/// A pattern's recurrence starts where the pattern does.
		/// </summary>
		public DateTime Start {
			get { return start; }
			set {
				start = value;
				if (RecurrenceInfo != null)
					RecurrenceInfo.Start = value;
			}
		}
		public DateTime End { get; set; }
		public bool AllDay { get; set; }
		public string Subject { get; set; }
		/// <summary>
		/// Normal appointments and patterns are stored themselves; occurrences belong to their pattern.
		/// </summary>
		public bool IsBase { get { return Type == AppointmentType.Normal || Type == AppointmentType.Pattern; } }
		public List<object> ResourceIds { get; }
		public RecurrenceInfo RecurrenceInfo { get; }
		public Appointment RecurrencePattern { get; }
		public int RecurrenceIndex { get; }
		/// <summary>
		/// The changed and deleted occurrences of a pattern.
		/// </summary>
		public AppointmentBaseCollection GetExceptions() {
			return new AppointmentBaseCollection(exceptions);
		}
		/// <summary>
		/// Makes the occurrence at the given index of this pattern a changed or deleted one; a
		/// changed occurrence starts where the calculated one does, and can then be moved.
		/// </summary>
		public Appointment CreateException(AppointmentType type, int recurrenceIndex) {
			if (Type != AppointmentType.Pattern || (type != AppointmentType.ChangedOccurrence && type != AppointmentType.DeletedOccurrence))
				throw new InvalidOperationException("Only a pattern has changed or deleted occurrences.");
			exceptions.RemoveAll(exception => exception.RecurrenceIndex == recurrenceIndex);
			Appointment result = new Appointment(this, type, recurrenceIndex, OccurrenceCalculator.CreateInstance(RecurrenceInfo).CalcOccurrenceByIndex(recurrenceIndex, this));
			exceptions.Add(result);
			return result;
		}
		internal Appointment CreateOccurrence(int recurrenceIndex, TimeInterval interval) {
			return new Appointment(this, AppointmentType.Occurrence, recurrenceIndex, interval);
		}
		TimeInterval IInternalAppointment.GetInterval() {
			return new TimeInterval(Start, End) { AllDay = AllDay };
		}
		public override string ToString() {
			return string.Format("{0} ({1:g} - {2:g})", Subject, Start, End);
		}
	}
	public class AppointmentBaseCollection : List<Appointment> {
		public AppointmentBaseCollection() {
		}
		public AppointmentBaseCollection(IEnumerable<Appointment> appointments) : base(appointments) {
		}
	}
}
