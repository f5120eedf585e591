using System;

namespace DevExpress.XtraReports.Native.Data {
	/// <summary>
	/// A designer service with a base address, a folder or URL, against which image addresses
	/// are stored relative where they can be.
	/// </summary>
	public class UrlResolver {
		readonly Uri baseUri;
		public UrlResolver(string baseAddress) {
			baseUri = new Uri(baseAddress.EndsWith("/") || baseAddress.EndsWith("\\") ? baseAddress : baseAddress + "/", UriKind.Absolute);
		}
		/// <summary>
		/// The address relative to the base, when it is absolute and lies under it; else false.
		/// </summary>
		public bool TryGetRelativePath(string address, out string relativePath) {
			relativePath = null;
			Uri uri;
			if (string.IsNullOrEmpty(address) || !Uri.TryCreate(address, UriKind.Absolute, out uri) || !baseUri.IsBaseOf(uri))
				return false;
			relativePath = Uri.UnescapeDataString(baseUri.MakeRelativeUri(uri).ToString());
			return relativePath != "" && !relativePath.StartsWith("../");
		}
	}
}
