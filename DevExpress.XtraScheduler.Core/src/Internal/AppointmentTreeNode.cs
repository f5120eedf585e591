using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraScheduler.Utils;

namespace DevExpress.XtraScheduler.Internal {
	/// <summary>
	/// A node of the AVL tree of intervals: the appointments of one interval, by time-zone id,
	/// and the bounds of its subtree.
	/// </summary>
	class AppointmentTreeNode {
		readonly Dictionary<string, List<Appointment>> appointments = new Dictionary<string, List<Appointment>>();
		public AppointmentTreeNode(TimeInterval interval, Appointment apt, string timeZoneId) {
			Interval = interval;
			AddAppointment(apt, timeZoneId);
			CalcNodeParams();
		}
		public TimeInterval Interval { get; }
		public DateTime Start { get { return Interval.Start; } }
		public AppointmentTreeNode Left { get; set; }
		public AppointmentTreeNode Right { get; set; }
		public int Height { get; private set; }
		/// <summary>
		/// The earliest start and the latest end in this node's subtree.
		/// </summary>
		public DateTime MinStart { get; private set; }
		public DateTime MaxEnd { get; private set; }
		public bool IsEmpty { get { return appointments.Count == 0; } }
		/// <summary>
		/// The appointments that a lookup in the given time zone finds here: those kept without a
		/// time zone ("") and the all-day ones kept for that zone.
		/// </summary>
		public IEnumerable<Appointment> this[string timeZoneId] {
			get {
				IEnumerable<Appointment> result = Enumerable.Empty<Appointment>();
				foreach (string key in timeZoneId == "" ? new[] { "" } : new[] { "", timeZoneId }) {
					List<Appointment> list;
					if (appointments.TryGetValue(key, out list))
						result = result.Concat(list);
				}
				return result.ToList();
			}
		}
		public void AddAppointment(Appointment apt, string timeZoneId) {
			List<Appointment> list = appointments.GetOrAdd(timeZoneId, () => new List<Appointment>());
			if (!list.Contains(apt))
				list.Add(apt);
		}
		public void RemoveAppointment(Appointment apt, string timeZoneId) {
			List<Appointment> list;
			if (appointments.TryGetValue(timeZoneId, out list) && list.Remove(apt) && list.Count == 0)
				appointments.Remove(timeZoneId);
		}
		/// <summary>
		/// Recalculates the height and the subtree's bounds from the children.
		/// </summary>
		public void CalcNodeParams() {
			Height = 1 + Math.Max(HeightOf(Left), HeightOf(Right));
			MinStart = Left == null ? Start : (Left.MinStart < Start ? Left.MinStart : Start);
			MaxEnd = Interval.End;
			foreach (AppointmentTreeNode child in new[] { Left, Right }) {
				if (child != null && child.MaxEnd > MaxEnd)
					MaxEnd = child.MaxEnd;
			}
		}
		/// <summary>
		/// The right subtree's height less the left one's.
		/// </summary>
		public int GetBalanceFactor() {
			return HeightOf(Right) - HeightOf(Left);
		}
		static int HeightOf(AppointmentTreeNode node) {
			return node == null ? 0 : node.Height;
		}
	}
}
