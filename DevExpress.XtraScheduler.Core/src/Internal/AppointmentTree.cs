/*
 * Indexes appointments in a self-balancing binary search tree of time intervals, ordered by start
 * and then by duration, so that range queries can skip whole subtrees. Add and Remove rebuild the
 * path from the root and rebalance it on the way back up, and both store the returned subtree
 * root. Each node keeps the smallest start and largest end found in its subtree, and the queries
 * use these to prune. Two queries collect, for each resource key, either the earliest-starting or
 * the latest-ending appointment, with recurring patterns reduced to one occurrence.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using DevExpress.XtraScheduler;
using DevExpress.XtraScheduler.Native;

namespace DevExpress.XtraScheduler.Internal {
	using DevExpress.XtraScheduler.Utils;

	class AppointmentTree {
		/// <summary>
		/// Rotations can change which node is on top, so Add and Remove always store the subtree
		/// root returned by the recursion here.
		/// </summary>
		AppointmentTreeNode root;
		public AppointmentTreeNode Root { get { return root; } }
		public void Add(TimeInterval interval, string timeZoneId, Appointment apt) {
			root = InsertCore(Root, interval, timeZoneId, apt);
		}
		public void Remove(TimeInterval interval, string timeZoneId, Appointment apt) {
			root = RemoveCore(Root, interval, timeZoneId, apt);
		}
		public void Clear() {
			root = null;
		}
		/// <summary>
		/// The node indexer gives the appointments stored for that time zone, and SelectMany
		/// flattens them lazily in the node order that GetOverlappingNodes produces.
		/// </summary>
		public IEnumerable<Appointment> GetAppointments(TimeInterval interval, string timeZoneId, CancellationToken token = default(CancellationToken)) {
			return GetOverlappingNodes(Root, interval, token).SelectMany(node => node[timeZoneId]);
		}
		/// <summary>
		/// Results are keyed by resource id, and each key keeps the appointment with the earliest
		/// Start.
		/// </summary>
		public Dictionary<object, Appointment> GetLaterThanStartAppointments(TimeInterval searchInterval, string timeZoneId, AppointmentResourcesMatchFilter filter, CancellationToken token) {
			Dictionary<object, Appointment> result = new Dictionary<object, Appointment>();
			GetLaterThanStartAppointmentsCore(Root, searchInterval, timeZoneId, filter, result, token);
			return result;
		}
		/// <summary>
		/// Same keying as GetLaterThanStartAppointments, but each key keeps the appointment with
		/// the latest End.
		/// </summary>
		public Dictionary<object, Appointment> GetEarlierThanEndAppointments(TimeInterval searchInterval, string timeZoneId, AppointmentResourcesMatchFilter filter, CancellationToken token) {
			Dictionary<object, Appointment> result = new Dictionary<object, Appointment>();
			GetEarlierThanEndAppointmentsCore(Root, searchInterval, timeZoneId, filter, result, token);
			return result;
		}
		protected AppointmentTreeNode InsertCore(AppointmentTreeNode node, TimeInterval interval, string timeZoneId, Appointment apt) {
			if (node == null) {
				return new AppointmentTreeNode(interval, apt, timeZoneId);
			}
			// Sort key is (Start, Duration). For example, an interval at 9:00 lasting 1h goes left
			// of a node at 9:00 lasting 2h, while one lasting 3h goes right.
			if ((interval.Start < node.Start) || (interval.Start == node.Start && interval.Duration < node.Interval.Duration))
				node.Left = InsertCore(node.Left, interval, timeZoneId, apt);
			else {
				// Equal intervals share one node, which stores several appointments per time zone,
				// so no duplicate node is created.
				if (node.Interval.Equals(interval)) {
					node.AddAppointment(apt, timeZoneId);
					return node;
				}
				node.Right = InsertCore(node.Right, interval, timeZoneId, apt);
			}
			return Balance(node);
		}
		protected AppointmentTreeNode RemoveCore(AppointmentTreeNode node, TimeInterval interval, string timeZoneId, Appointment apt) {
			if (node == null) {
				return null;
			}
			if ((interval.Start < node.Start) || (interval.Start == node.Start && interval.Duration < node.Interval.Duration))
				node.Left = RemoveCore(node.Left, interval, timeZoneId, apt);
			else if (!node.Interval.Equals(interval)) {
				node.Right = RemoveCore(node.Right, interval, timeZoneId, apt);
			} else {
				// A node is unlinked only after its last appointment is gone. Otherwise only this
				// appointment is dropped from the shared node.
				node.RemoveAppointment(apt, timeZoneId);
				if (!node.IsEmpty)
					return node;
				if (node.Right == null)
					return node.Left;
				// The successor (the leftmost node of the right subtree) takes the removed node's
				// place. It is detached first, so its new Right subtree no longer contains it.
				AppointmentTreeNode temp = GetRightMinNode(node.Right);
				temp.Right = RemoveRightMinNode(node.Right);
				temp.Left = node.Left;
				return Balance(temp);

			}
			return Balance(node);
		}
		/// <summary>
		/// CalcNodeParams must run before the balance factor is read, because the children may have
		/// just changed. A factor of 2 means the right side is two levels deeper, and -2 means the
		/// left side is.
		/// </summary>
		protected AppointmentTreeNode Balance(AppointmentTreeNode node) {
			node.CalcNodeParams();
			if (node.GetBalanceFactor() == 2) {
				// Right-left case: the right child leans left, so it is rotated first, which turns
				// the imbalance into a single left rotation.
				if (node.Right.GetBalanceFactor() < 0)
					node.Right = RotateRight(node.Right);
				return RotateLeft(node);
			}
			if (node.GetBalanceFactor() == -2) {
				if (node.Left.GetBalanceFactor() > 0)
					node.Left = RotateLeft(node.Left);
				return RotateRight(node);
			}
			return node;
		}
		protected AppointmentTreeNode RotateRight(AppointmentTreeNode node) {
			AppointmentTreeNode leftNode = node.Left;
			node.Left = leftNode.Right;
			leftNode.Right = node;
			// The old parent is now the child, so its parameters are recomputed first. The new
			// top's values depend on them.
			node.CalcNodeParams();
			leftNode.CalcNodeParams();
			return leftNode;
		}
		protected AppointmentTreeNode RotateLeft(AppointmentTreeNode node) {
			AppointmentTreeNode rightNode = node.Right;
			node.Right = rightNode.Left;
			rightNode.Left = node;
			node.CalcNodeParams();
			rightNode.CalcNodeParams();
			return rightNode;
		}
		protected AppointmentTreeNode GetRightMinNode(AppointmentTreeNode node) {
			if (node.Left == null)
				return node;
			return GetRightMinNode(node.Left);
		}
		/// <summary>
		/// Removes the leftmost node and rebalances each ancestor on the way back up.
		/// </summary>
		protected AppointmentTreeNode RemoveRightMinNode(AppointmentTreeNode node) {
			if (node.Left == null)
				return node.Right;
			node.Left = RemoveRightMinNode(node.Left);
			return Balance(node);
		}
		protected List<AppointmentTreeNode> GetOverlappingNodes(AppointmentTreeNode node, TimeInterval interval, CancellationToken token) {
			List<AppointmentTreeNode> result = new List<AppointmentTreeNode>();
 			if (token.IsCancellationRequested)
				return result;
			// MinStart and MaxEnd cover the whole subtree, so if the query lies fully outside that
			// span, no node below can overlap it.
			if ((node == null) || (interval.Start > node.MaxEnd) || (interval.End < node.MinStart))
				return result;
			result.AddRange(GetOverlappingNodes(node.Left, interval, token));
			if (node.Interval.IntersectsWithExcludingBoundsEx(interval)) {
				if (result.Count == 0) 
					result.Add(node);
				else {
					AppointmentTreeNode prev = result.Last();
					// Traversal is in order, so at equal starts the shorter interval arrives
					// first. The longer node is moved ahead of the previous result only. For
					// example, [9:00, 1h] followed by [9:00, 2h] comes out as 2h, then 1h.
					if (prev.Start == node.Start && prev.Interval.Duration < node.Interval.Duration) {
						result.Insert(result.Count - 1, node);
					} else {
						result.Add(node);
					}
				}
			}
			// Nodes on the right start at or after node.Start. If the query ends before that, none
			// of them can overlap.
			if (interval.End >= node.Start)
				result.AddRange(GetOverlappingNodes(node.Right, interval, token));
			return result;
		}
		protected void GetEarlierThanEndAppointmentsCore(AppointmentTreeNode node, TimeInterval interval, string timeZoneId, AppointmentResourcesMatchFilter filter, Dictionary<object, Appointment> appointments, CancellationToken token) {
			if ((node == null) || (interval.Start > node.MaxEnd) || (interval.End < node.MinStart))
				return;
			// Visits the right subtree, then the node, then the left subtree, which is reverse
			// order. The right subtree is entered only if this node starts before the query end.
			if (node.Start < interval.End)
				GetEarlierThanEndAppointmentsCore(node.Right, interval, timeZoneId, filter, appointments, token);
			if (node.Interval.IntersectsWithExcludingBoundsEx(interval)) {
				IEnumerable<Appointment> apts = node[timeZoneId];
				foreach (Appointment apt in apts) {
					// Cancellation stops the loop for this node only. The dictionary returned to
					// the caller may hold partial results.
					if (token.IsCancellationRequested)
						return;
					Appointment appointment = null;
					if (apt.Type == AppointmentType.Pattern) {
						AppointmentPatternExpander patternExpander = new AppointmentPatternExpander(apt);
						// A recurring pattern is replaced by its last occurrence or changed
						// exception inside the interval. It is skipped if there is none.
						Appointment lastOccurenceInInterval = patternExpander.FindLastOccurrenceOrChangedException(interval);
						if (lastOccurenceInInterval != null)
							appointment = lastOccurenceInInterval;
					}
					else {
						appointment = apt;
					}
					if (appointment != null)
						PutAppointmentToDictionary(appointment, filter, (newApt, prevApt) => newApt.End > prevApt.End, appointments);
				}
			}
			GetEarlierThanEndAppointmentsCore(node.Left, interval, timeZoneId, filter, appointments, token);
		}
		protected void GetLaterThanStartAppointmentsCore(AppointmentTreeNode node, TimeInterval interval, string timeZoneId, AppointmentResourcesMatchFilter filter, Dictionary<object, Appointment> appointments, CancellationToken token) {
			if ((node == null) || (interval.Start > node.MaxEnd) || (interval.End < node.MinStart))
				return;
			GetLaterThanStartAppointmentsCore(node.Left, interval, timeZoneId, filter, appointments, token);
			if (node.Interval.IntersectsWithExcludingBoundsEx(interval)) {
				IEnumerable<Appointment> apts = node[timeZoneId];
				foreach (Appointment apt in apts) {
					if (token.IsCancellationRequested)
						return;
					Appointment appointment = null;
					if (apt.Type == AppointmentType.Pattern) {
						AppointmentPatternExpander patternExpander = new AppointmentPatternExpander(apt);
						Appointment firstOccurenceInInterval = patternExpander.FindFirstOccurrenceOrChangedException(interval);
						if (firstOccurenceInInterval != null)
							appointment = firstOccurenceInInterval;
					} else if (apt.Start >= interval.Start) {
						appointment = apt;
					}
					if (appointment != null)
						PutAppointmentToDictionary(appointment, filter, (newApt, prevApt) => newApt.Start < prevApt.Start, appointments);
				}
			}
			if (interval.End >= node.Start) {
				GetLaterThanStartAppointmentsCore(node.Right, interval, timeZoneId, filter, appointments, token);
			}
		}
		/// <summary>
		/// With no filter, the appointment goes under every resource id it has. Otherwise the
		/// external filter can reject it first. Without per-resource predicates, its ids are kept
		/// when they are the empty resource or resolve to a resource in the filter. With
		/// predicates, each filter resource whose predicate accepts the appointment becomes a key,
		/// whatever the appointment's own ids are.
		/// </summary>
		private void PutAppointmentToDictionary(Appointment apt, AppointmentResourcesMatchFilter filter, Func<Appointment, Appointment, bool> compareAptsIfAptExistsPredicate, Dictionary<object, Appointment> targetDictionary) {
			if(filter == null) {
				foreach (object key in apt.ResourceIds)
					PutAppointmentToDictionaryCore(apt, key, compareAptsIfAptExistsPredicate, targetDictionary);
				return;
			}
			if (filter.AppointmentExternalFilter != null && !filter.AppointmentExternalFilter.Calculate(apt))
				return;
			if (filter.ResourceAppointmentPredicateDictionary == null) {
				foreach (object apID in apt.ResourceIds) {
					if (apID == ResourceEmpty.Id || (filter.Resources.GetResourceById(apID) != ResourceEmpty.Resource))
						PutAppointmentToDictionaryCore(apt, apID, compareAptsIfAptExistsPredicate, targetDictionary);
				}
				return;
			}
			foreach (var resource in filter.Resources) {
				var predicate = filter.ResourceAppointmentPredicateDictionary.Get(resource.Id);
				if (predicate != null && predicate.Calculate(apt))
					PutAppointmentToDictionaryCore(apt, resource.Id, compareAptsIfAptExistsPredicate, targetDictionary);
			}
		}
		private void PutAppointmentToDictionaryCore(Appointment apt, object key, Func<Appointment, Appointment, bool> compareAptsIfAptExistsPredicate, Dictionary<object, Appointment> targetDictionary) {
			Appointment existingApt = targetDictionary.Get(key);
			// Replacement needs a strict comparison, so on a tie the appointment met first in
			// traversal stays.
			if (existingApt == null || compareAptsIfAptExistsPredicate(apt, existingApt))
				targetDictionary[key] = apt;
		}
	}

}
