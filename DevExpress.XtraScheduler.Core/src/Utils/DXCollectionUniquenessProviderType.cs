namespace DevExpress.Utils {
	/// <summary>
	/// Whether a collection may hold the same item twice.
	/// </summary>
	public enum DXCollectionUniquenessProviderType {
		None,
		PersistentUniqueness
	}
}
