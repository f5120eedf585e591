using System;
using System.Collections.Generic;

namespace DevExpress.XtraScheduler {
	/// <summary>
	/// A resource (a person, a room) that appointments are assigned to by its Id.
	/// </summary>
	public class Resource {
		public Resource(object id, string caption) {
			Id = id;
			Caption = caption;
		}
		public object Id { get; }
		public string Caption { get; }
	}
	/// <summary>
	/// The resource of appointments assigned to none; its Id is one shared object.
	/// </summary>
	public static class ResourceEmpty {
		static readonly Resource resource = new Resource(new object(), "(Any)");
		public static object Id { get { return resource.Id; } }
		public static Resource Resource { get { return resource; } }
	}
	public class ResourceBaseCollection : List<Resource> {
		/// <summary>
		/// The resource with the given Id, or ResourceEmpty.Resource when none has it.
		/// </summary>
		public Resource GetResourceById(object id) {
			return Find(resource => Equals(resource.Id, id)) ?? ResourceEmpty.Resource;
		}
	}
}
