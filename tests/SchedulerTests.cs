/*
 * Tests AppointmentTreeController and AppointmentTree directly, with a small Storage class that
 * supplies UTC as the operation time zone and Asia/Tokyo as the client one. Appointments are
 * placed in hours from the fixed Day. Pattern builds a recurring series with one moved and one
 * deleted occurrence, and Days builds intervals of whole days. Queries take an interval and a time
 * zone id, plus a flag for expanding patterns and an optional occurrence cache, filter or
 * cancellation token. Check walks a tree and checks the balance, the ordering and the MaxEnd field
 * of each node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.XtraScheduler;
using DevExpress.XtraScheduler.Internal;
using DevExpress.XtraScheduler.Native;
using DevExpress.XtraScheduler.Utils;
using Xunit;

namespace Weldetra.Tests
{
	/// <summary>The appointment index through AppointmentTreeController.</summary>
	public class SchedulerTests
	{
		class Storage : IInternalSchedulerStorageBase, IStorageVisualClient
		{
			public TimeZoneEngine TimeZoneEngine { get; } = new TimeZoneEngine(TimeZoneInfo.Utc);
			public TimeZoneInfo ClientTimeZone { get; } = TimeZoneInfo.FindSystemTimeZoneById("Asia/Tokyo");
			/// <summary>
			/// The storage reports itself as its only client control.
			/// </summary>
			public HashSet<IStorageVisualClient> GetClientControls() { return new HashSet<IStorageVisualClient> { this }; }
			/// <summary>
			/// Start and end are each converted from Tokyo time to UTC.
			/// </summary>
			public TimeInterval FromClientTime(TimeInterval p_interval)
			{
				return new TimeInterval(TimeZoneInfo.ConvertTime(p_interval.Start, ClientTimeZone, TimeZoneInfo.Utc), TimeZoneInfo.ConvertTime(p_interval.End, ClientTimeZone, TimeZoneInfo.Utc));
			}
		}

		static readonly DateTime Day = new DateTime(2026, 12, 14);
		readonly Storage m_storage = new Storage();
		readonly AppointmentTreeController m_controller;

		public SchedulerTests()
		{
			m_controller = new AppointmentTreeController(m_storage);
		}

		static Appointment Normal(double p_fromHour, double p_toHour, params object[] p_resources)
		{
			// Hours can pass 24 to reach later days: 30 gives 06:00 on the next day.
			return new Appointment(AppointmentType.Normal, Day.AddHours(p_fromHour), Day.AddHours(p_toHour), p_resources);
		}

		/// <summary>Daily 9:00-10:00, five times; the second moved to 14:00, the fourth deleted.</summary>
		static Appointment Pattern(params object[] p_resources)
		{
			// The occurrences fall at hours 9, 33, 57, 81 and 105. Index 1 is moved 5 hours to 38,
			// and index 3, at 81, is deleted.
			Appointment pattern = new Appointment(AppointmentType.Pattern, Day.AddHours(9), Day.AddHours(10), p_resources);
			pattern.RecurrenceInfo.Range = RecurrenceRange.OccurrenceCount;
			pattern.RecurrenceInfo.OccurrenceCount = 5;
			Appointment changed = pattern.CreateException(AppointmentType.ChangedOccurrence, 1);
			changed.Start = changed.Start.AddHours(5);
			changed.End = changed.End.AddHours(5);
			pattern.CreateException(AppointmentType.DeletedOccurrence, 3);
			return pattern;
		}

		static TimeInterval Days(int p_from, int p_count)
		{
			return new TimeInterval(Day.AddDays(p_from), TimeSpan.FromDays(p_count));
		}

		[Fact]
		public void ListsAppointmentsWithPatternsExpandedOrNot()
		{
			Appointment pattern = Pattern();
			Appointment normal = Normal(30, 31);
			m_controller.AddRange(new[] { pattern, normal });

			// Unexpanded, the first day holds only the pattern; the normal appointment at hour 30
			// falls on the next day.
			Assert.Equal(new[] { pattern }, m_controller.GetAppointments(Days(0, 1), "UTC", false, null));
			OccurrenceCache cache = new OccurrenceCache();
			List<Appointment> week = m_controller.GetAppointments(Days(0, 7), "UTC", true, cache).ToList();
			// The expected starts are the four remaining occurrences and the normal one, both
			// sorted so that order doesn't matter.
			Assert.Equal(new[] { Day.AddHours(9), Day.AddHours(38), Day.AddHours(57), Day.AddHours(105), Day.AddHours(30) }.OrderBy(d => d), week.Select(a => a.Start).OrderBy(d => d));
			Assert.Equal(AppointmentType.ChangedOccurrence, week.Single(a => a.Start == Day.AddHours(38)).Type);
			// A second query with the same cache hands back the same occurrence object.
			Assert.Same(week[0], m_controller.GetAppointments(Days(0, 7), "UTC", true, cache).First());
			// Day 3 spans hours 72 to 96, where the only occurrence, at 81, was deleted.
			Assert.Empty(m_controller.GetAppointments(Days(3, 1), "UTC", true, null));
		}

		[Fact]
		public void FindsNearestAppointmentsPerResourceWithAndWithoutFilter()
		{
			Appointment early = Normal(1, 2, 1), late = Normal(20, 22, 1), other = Normal(3, 4, 2), pattern = Pattern(2);
			m_controller.AddRange(new[] { early, late, other, pattern });
			// Resource 1 has appointments at hours 1 and 20; resource 2 has one at hour 3 and
			// occurrences at 9 and 38. The search runs from 1.5 to 40.
			TimeInterval search = new TimeInterval(Day.AddHours(1.5), Day.AddHours(40));

			Dictionary<object, Appointment> earlier = m_controller.GetNearestEarlierThanEndAppointments(search, "UTC", null, CancellationToken.None);
			// The latest start before the search end wins: hour 20 for resource 1 and the moved
			// occurrence at 38 for resource 2.
			Assert.Same(late, earlier[1]);
			Assert.Equal(Day.AddHours(38), earlier[2].Start);
			Dictionary<object, Appointment> later = m_controller.GetNearestLaterThanStartAppointments(search, "UTC", null, CancellationToken.None);
			// The first start at or after 1.5 wins: hour 20, since hour 1 is too early, and hour 3
			// for resource 2.
			Assert.Same(late, later[1]);
			Assert.Same(other, later[2]);

			AppointmentResourcesMatchFilter filter = new AppointmentResourcesMatchFilter(new ResourceBaseCollection { new Resource(2, "B") }, null);
			// Limiting to resource 2 leaves only that key.
			Assert.Equal(new object[] { 2 }, m_controller.GetNearestLaterThanStartAppointments(search, "UTC", filter, CancellationToken.None).Keys);
			filter.AppointmentExternalFilter = new AppointmentPredicate(apt => apt.Type != AppointmentType.Normal);
			// Excluding Normal appointments makes the 9:00 occurrence the nearest later one.
			Assert.Equal(Day.AddHours(9), m_controller.GetNearestLaterThanStartAppointments(search, "UTC", filter, CancellationToken.None)[2].Start);
			filter.AppointmentExternalFilter = null;
			// A per-resource predicate keeping only base appointments drops the occurrences, so
			// the normal one at hour 3 is found.
			filter.ResourceAppointmentPredicateDictionary = new Dictionary<object, AppointmentPredicate> { { 2, new AppointmentPredicate(apt => apt.IsBase) } };
			Assert.Same(other, m_controller.GetNearestLaterThanStartAppointments(search, "UTC", filter, CancellationToken.None)[2]);
		}

		[Fact]
		public void ListsTheClientDaysThatHoldAppointments()
		{
			m_controller.AddRange(new[] { Normal(16, 17, 1), Normal(48, 72, 1), Normal(50, 51, 3), new Appointment(AppointmentType.Normal, Day.AddDays(4), Day.AddDays(5), 1) { AllDay = true } });
			AppointmentResourcesMatchFilter filter = new AppointmentResourcesMatchFilter(new ResourceBaseCollection { new Resource(1, "A") }, new TimeZoneHelper(TimeZoneInfo.Utc, m_storage.ClientTimeZone));

			// Tokyo is 9 hours ahead of UTC, so for resource 1, hours 16-17 fall on day 1 and
			// 48-72 on days 2 and 3. The all-day item stays on day 4, and the resource 3
			// appointment is filtered out.
			Assert.Equal(new[] { Day.AddDays(1), Day.AddDays(2), Day.AddDays(3), Day.AddDays(4) }, m_controller.GetAppointmentDates(Days(0, 7), "UTC", filter).OrderBy(d => d));
		}

		[Fact]
		public void ReindexesChangedAppointments()
		{
			Appointment first = Normal(1, 2), second = Normal(3, 4), pattern = Pattern();
			m_controller.AddRange(new[] { first, second, pattern });

			// The appointment is registered before its times change and processed after; queries
			// then find it only on its new day.
			m_controller.RegisterChangingAppointment(first);
			first.Start = Day.AddDays(2);
			first.End = Day.AddDays(2).AddHours(1);
			m_controller.ProcessChangingAppointment(first);
			Assert.DoesNotContain(first, m_controller.GetAppointments(Days(0, 1), "UTC", false, null));
			Assert.Contains(first, m_controller.GetAppointments(Days(2, 1), "UTC", false, null));

			// Several changes are registered and then reindexed together; the second becomes a
			// zero-length item on day -3, and the pattern moves to day 10.
			m_controller.RegisterChangingAppointment(second);
			m_controller.RegisterChangingAppointment(pattern);
			second.Start = second.End = Day.AddDays(-3);
			pattern.Start = Day.AddDays(10).AddHours(9);
			pattern.End = Day.AddDays(10).AddHours(10);
			m_controller.ProcessAllChangingAppointments();
			Assert.Empty(m_controller.GetAppointments(Days(0, 1), "UTC", true, null));
			Assert.Contains(second, m_controller.GetAppointments(Days(-3, 1), "UTC", false, null));
			Assert.Equal(Day.AddDays(10).AddHours(9), m_controller.GetAppointments(Days(10, 1), "UTC", true, null).Single().Start);
		}

		[Fact]
		public void FindsAllDayAppointmentsInOperationAndClientTime()
		{
			Appointment holiday = new Appointment(AppointmentType.Normal, Day, Day.AddDays(1)) { AllDay = true };
			Appointment daily = new Appointment(AppointmentType.Pattern, Day, Day.AddDays(1)) { AllDay = true };
			daily.RecurrenceInfo.Range = RecurrenceRange.EndByDate;
			daily.RecurrenceInfo.End = Day.AddDays(2);
			m_controller.AddRange(new[] { holiday, daily });
			// 23:00 UTC on the 13th is 8:00 on the 14th in Tokyo.
			TimeInterval tokyoMorning = new TimeInterval(Day.AddHours(-1), TimeSpan.FromHours(1));

			// Read as UTC, this hour lies on the previous day, so nothing matches.
			Assert.Empty(m_controller.GetAppointments(tokyoMorning, "UTC", true, null));
			List<Appointment> found = m_controller.GetAppointments(tokyoMorning, "Asia/Tokyo", true, null).ToList();
			Assert.Contains(holiday, found);
			Assert.Equal(Day, found.Single(a => a.Type == AppointmentType.Occurrence).Start);
			// An hour on the end date finds the occurrence starting on that date, so the series
			// still yields one there.
			Assert.Equal(Day.AddDays(2), m_controller.GetAppointments(new TimeInterval(Day.AddDays(2).AddHours(1), TimeSpan.FromHours(1)), "UTC", true, null).Single().Start);
		}

		[Fact]
		public void TreeStaysBalancedAndRemovesNodesWithTwoChildren()
		{
			AppointmentTree tree = new AppointmentTree();
			// 64 two-hour appointments start one hour apart, so their intervals overlap.
			List<Appointment> apts = Enumerable.Range(0, 64).Select(i => Normal(i, i + 2)).ToList();
			foreach (Appointment apt in apts)
				tree.Add(new TimeInterval(apt.Start, apt.End), "", apt);
			// 64 nodes need at least 7 levels, so a height of 7 is as flat as possible.
			Assert.Equal(7, tree.Root.Height);

			// Each node keys its appointments by resource; the empty key was used when adding. The
			// root has two children, so the removal takes the two-child path.
			Appointment rootApt = tree.Root[""].Single();
			Assert.NotNull(tree.Root.Left);
			Assert.NotNull(tree.Root.Right);
			tree.Remove(new TimeInterval(rootApt.Start, rootApt.End), "", rootApt);

			Check(tree.Root);
			// The five days from day -1 cover all 64 items, so every item except the removed one
			// is still found, in start order.
			Assert.Equal(apts.Where(a => a != rootApt), tree.GetAppointments(Days(-1, 5), "").OrderBy(a => a.Start));
		}

		static void Check(AppointmentTreeNode p_node)
		{
			if (p_node == null)
				return;
			// Each node must be within one level of balance, its left child must not start later,
			// and its MaxEnd must equal the largest of its own end and its children's MaxEnd.
			Assert.InRange(p_node.GetBalanceFactor(), -1, 1);
			Assert.True(p_node.Left == null || p_node.Left.Start <= p_node.Start);
			Assert.Equal(new[] { p_node, p_node.Left, p_node.Right }.Where(n => n != null).Max(n => n == p_node ? n.Interval.End : n.MaxEnd), p_node.MaxEnd);
			Check(p_node.Left);
			Check(p_node.Right);
		}

		[Fact]
		public void StopsWhenCancelled()
		{
			m_controller.AddRange(new[] { Normal(1, 2, 1), Pattern(1) });
			CancellationTokenSource cancel = new CancellationTokenSource();
			// The token is cancelled before any call, so each query returns empty.
			cancel.Cancel();

			Assert.Empty(m_controller.GetAppointments(Days(0, 7), "UTC", true, null, cancel.Token));
			Assert.Empty(m_controller.GetNearestLaterThanStartAppointments(Days(0, 7), "UTC", null, cancel.Token));
			Assert.Empty(m_controller.GetNearestEarlierThanEndAppointments(Days(0, 7), "UTC", null, cancel.Token));
		}

		[Fact]
		public void ReflectionUtilsCreatesReadsAndWritesOnTwoThreads()
		{
			// Two tasks use ReflectionUtils at once, each building a Resource and a TimeInterval
			// by constructor arguments and setting End by name.
			Task<object>[] runs = Enumerable.Range(0, 2).Select(i => Task.Run(() =>
			{
				Resource resource = (Resource)ReflectionUtils.CreateInstance(typeof(Resource), i, "R" + i);
				TimeInterval interval = (TimeInterval)ReflectionUtils.CreateInstance(typeof(TimeInterval), Day, Day);
				ReflectionUtils.SetPropertyValue(interval, "End", Day.AddHours(i + 1));
				return (object)Tuple.Create(ReflectionUtils.GetPropertyValue(resource, "Caption"), interval.Duration, ReflectionUtils.GetDefaultValue(typeof(int)), ReflectionUtils.GetDefaultValue(typeof(string)));
			})).ToArray();

			// Task 0 gives caption R0 and a one-hour duration, task 1 gives R1 and two hours; the
			// default of int is 0 and of string is null.
			Assert.Equal(Tuple.Create((object)"R0", TimeSpan.FromHours(1), (object)0, (object)null), runs[0].Result);
			Assert.Equal(Tuple.Create((object)"R1", TimeSpan.FromHours(2), (object)0, (object)null), runs[1].Result);
			// An unknown property name throws ArgumentException.
			Assert.Throws<ArgumentException>(() => ReflectionUtils.GetPropertyValue(Day, "Nothing"));
			// The Point is boxed, so setting X by reflection changes the boxed copy, and that copy
			// is read back.
			object point = new System.Drawing.Point();
			ReflectionUtils.SetPropertyValue(point, "X", 5);
			Assert.Equal(5, ((System.Drawing.Point)point).X);
		}
	}
}
