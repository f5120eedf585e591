using System;
using System.Collections.Generic;

namespace DevExpress.XtraScheduler.Native {
	public interface IInternalAppointment {
		TimeInterval GetInterval();
	}
	/// <summary>
	/// What the appointment index needs of the storage: its time-zone engine and the controls
	/// that show it.
	/// </summary>
	public interface IInternalSchedulerStorageBase : ISchedulerStorageBase {
		TimeZoneEngine TimeZoneEngine { get; }
		HashSet<IStorageVisualClient> GetClientControls();
	}
	/// <summary>
	/// Converts between the storage's operation time zone and other time zones.
	/// </summary>
	public class TimeZoneEngine {
		public TimeZoneEngine(TimeZoneInfo operationTimeZone) {
			OperationTimeZone = operationTimeZone;
		}
		public TimeZoneInfo OperationTimeZone { get; }
		/// <summary>
		/// The interval, given in operation time, as local time of the time zone with the given id.
		/// </summary>
		public TimeInterval FromOperationTime(TimeInterval interval, string timeZoneId) {
			TimeZoneInfo target = timeZoneId == OperationTimeZone.Id ? OperationTimeZone : TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
			return Convert(interval, OperationTimeZone, target);
		}
		internal static TimeInterval Convert(TimeInterval interval, TimeZoneInfo source, TimeZoneInfo target) {
			return new TimeInterval(Convert(interval.Start, source, target), Convert(interval.End, source, target));
		}
		/// <summary>
		/// The open bounds (DateTime.MinValue and MaxValue) stay as they are.
		/// </summary>
		static DateTime Convert(DateTime dateTime, TimeZoneInfo source, TimeZoneInfo target) {
			if (dateTime == DateTime.MinValue || dateTime == DateTime.MaxValue || source.Id == target.Id)
				return dateTime;
			return TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified), source, target);
		}
	}
	/// <summary>
	/// Converts operation time to a client's time zone.
	/// </summary>
	public class TimeZoneHelper {
		readonly TimeZoneInfo operationTimeZone;
		public TimeZoneHelper(TimeZoneInfo operationTimeZone, TimeZoneInfo clientTimeZone) {
			this.operationTimeZone = operationTimeZone;
			ClientTimeZone = clientTimeZone;
		}
		public TimeZoneInfo ClientTimeZone { get; }
		/// <summary>
		/// The interval in client time. With keepWholeDays, an all-day interval names dates, not
		/// moments, and stays as it is.
		/// </summary>
		public TimeInterval ToClientTime(TimeInterval interval, bool keepWholeDays) {
			if (keepWholeDays && interval.AllDay)
				return interval;
			return TimeZoneEngine.Convert(interval, operationTimeZone, ClientTimeZone);
		}
	}
}
