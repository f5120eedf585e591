using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.XtraScheduler.Native {
	/// <summary>
	/// A condition on appointments.
	/// </summary>
	public class AppointmentPredicate {
		readonly Func<Appointment, bool> condition;
		public AppointmentPredicate(Func<Appointment, bool> condition) {
			this.condition = condition;
		}
		public bool Calculate(Appointment apt) {
			return condition(apt);
		}
	}
	/// <summary>
	/// Which appointments a view shows: those of its resources (or of none), that pass its
	/// external filter and, where a resource has one, that resource's own condition.
	/// </summary>
	public class AppointmentResourcesMatchFilter {
		public AppointmentResourcesMatchFilter(ResourceBaseCollection resources, TimeZoneHelper timeZoneHelper) {
			Resources = resources;
			TimeZoneHelper = timeZoneHelper;
		}
		public ResourceBaseCollection Resources { get; }
		public TimeZoneHelper TimeZoneHelper { get; }
		public AppointmentPredicate AppointmentExternalFilter { get; set; }
		public Dictionary<object, AppointmentPredicate> ResourceAppointmentPredicateDictionary { get; set; }
		/// <summary>
		/// True when the appointment belongs to no resource or to one of the filter's resources.
		/// </summary>
		public bool MatchAppointmentResourceIds(Appointment apt) {
			return apt.ResourceIds.Any(id => id == ResourceEmpty.Id || Resources.GetResourceById(id) != ResourceEmpty.Resource);
		}
	}
}
