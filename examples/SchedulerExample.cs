/*
 * Fills a scheduler appointment tree controller through a minimal storage whose operation time is
 * UTC and whose one client shows Tokyo time, then prints what the controller answers. Run adds two
 * single appointments, an all-day one and a five-occurrence pattern with occurrence 1 moved and
 * occurrence 3 deleted. It then asks for a week with patterns expanded, the nearest appointments
 * per resource around a search period, and the days that have appointments. Lunch is moved between
 * RegisterChangingAppointment and ProcessChangingAppointment before the week is asked for again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DevExpress.XtraScheduler;
using DevExpress.XtraScheduler.Internal;
using DevExpress.XtraScheduler.Native;

namespace Weldetra.Examples
{
	/// <summary>A storage handed to the appointment index, which is filled and asked.</summary>
	static class SchedulerExample
	{
		/// <summary>The caller's storage: operation time is UTC, one client shows Tokyo time.</summary>
		class Storage : IInternalSchedulerStorageBase, IStorageVisualClient
		{
			public TimeZoneEngine TimeZoneEngine { get; } = new TimeZoneEngine(TimeZoneInfo.Utc);
			/// <summary>
			/// The id must be known to the platform's time-zone data, or FindSystemTimeZoneById
			/// throws TimeZoneNotFoundException.
			/// </summary>
			public TimeZoneInfo ClientTimeZone { get; } = TimeZoneInfo.FindSystemTimeZoneById("Asia/Tokyo");
			public HashSet<IStorageVisualClient> GetClientControls() { return new HashSet<IStorageVisualClient> { this }; }
			/// <summary>
			/// Tokyo is UTC+9 with no daylight saving, so 09:00–10:00 client time gives 00:00–01:00
			/// UTC; the times need Unspecified kind, because ConvertTime rejects Local or Utc times
			/// against a Tokyo source.
			/// </summary>
			public TimeInterval FromClientTime(TimeInterval p_interval)
			{
				return new TimeInterval(TimeZoneInfo.ConvertTime(p_interval.Start, ClientTimeZone, TimeZoneInfo.Utc),
					TimeZoneInfo.ConvertTime(p_interval.End, ClientTimeZone, TimeZoneInfo.Utc));
			}
		}

		public static void Run()
		{
			Storage storage = new Storage();
			AppointmentTreeController controller = new AppointmentTreeController(storage);
			// Midnight of a Monday, with Unspecified kind; every time below is an offset from it.
			DateTime monday = new DateTime(2026, 12, 14);

			Appointment review = new Appointment(AppointmentType.Normal, monday.AddHours(9), monday.AddHours(10), 1) { Subject = "Review" };
			Appointment lunch = new Appointment(AppointmentType.Normal, monday.AddDays(1).AddHours(12), monday.AddDays(1).AddHours(13), 2) { Subject = "Lunch" };
			Appointment standup = new Appointment(AppointmentType.Pattern, monday.AddHours(8.5), monday.AddHours(8.75), 1, 2) { Subject = "Standup" };
			standup.RecurrenceInfo.Range = RecurrenceRange.OccurrenceCount;
			standup.RecurrenceInfo.OccurrenceCount = 5;
			Appointment moved = standup.CreateException(AppointmentType.ChangedOccurrence, 1);
			// The moved occurrence keeps its 15 minutes but runs 2.5 hours later: 11:00–11:15
			// instead of 08:30–08:45.
			moved.Start = moved.Start.AddHours(2.5);
			moved.End = moved.End.AddHours(2.5);
			standup.CreateException(AppointmentType.DeletedOccurrence, 3);
			Appointment holiday = new Appointment(AppointmentType.Normal, monday.AddDays(3), monday.AddDays(4), 2) { Subject = "Holiday", AllDay = true };
			controller.AddRange(new[] { review, lunch, standup, holiday });

			TimeInterval week = new TimeInterval(monday, TimeSpan.FromDays(7));
			Print("Week in UTC, patterns expanded:", controller.GetAppointments(week, "UTC", true, new OccurrenceCache()));

			// Tuesday 10:00 to Thursday 10:00, so Lunch at Tuesday noon falls inside it.
			TimeInterval search = new TimeInterval(monday.AddDays(1).AddHours(10), monday.AddDays(3).AddHours(10));
			Console.WriteLine("Search period: " + search);
			PrintNearest("Nearest ending last before its end:", controller.GetNearestEarlierThanEndAppointments(search, "UTC", null, CancellationToken.None));
			PrintNearest("Nearest starting first after its start:", controller.GetNearestLaterThanStartAppointments(search, "UTC", null, CancellationToken.None));

			ResourceBaseCollection resources = new ResourceBaseCollection { new Resource(1, "Anna"), new Resource(2, "Ben") };
			AppointmentResourcesMatchFilter filter = new AppointmentResourcesMatchFilter(resources, new TimeZoneHelper(TimeZoneInfo.Utc, storage.ClientTimeZone));
			Console.WriteLine("Days with appointments in Tokyo time: " + string.Join(", ",
				controller.GetAppointmentDates(week, "UTC", filter).OrderBy(day => day).Select(day => day.ToString("ddd dd"))));

			controller.RegisterChangingAppointment(lunch);
			lunch.Start = monday.AddDays(4).AddHours(12);
			lunch.End = monday.AddDays(4).AddHours(13);
			controller.ProcessChangingAppointment(lunch);
			Print("After Lunch moved to Friday:", controller.GetAppointments(week, "UTC", true, null));
		}

		static void Print(String p_title, IEnumerable<Appointment> p_appointments)
		{
			Console.WriteLine(p_title);
			foreach (Appointment apt in p_appointments.OrderBy(apt => apt.Start))
				Console.WriteLine("  {0,-28} {1:ddd dd HH:mm} - {2:ddd dd HH:mm}", apt.Subject + " (" + apt.Type + ")", apt.Start, apt.End);
		}

		static void PrintNearest(String p_title, Dictionary<object, Appointment> p_byResource)
		{
			Console.WriteLine(p_title);
			// Keys are ordered by the default object comparer, so every key in one dictionary must
			// be comparable with the others.
			foreach (KeyValuePair<object, Appointment> pair in p_byResource.OrderBy(pair => pair.Key))
				Console.WriteLine("  resource {0}: {1} {2:ddd dd HH:mm} - {3:ddd dd HH:mm}", pair.Key, pair.Value.Subject, pair.Value.Start, pair.Value.End);
		}
	}
}
