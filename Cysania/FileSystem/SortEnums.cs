namespace Cysania.FileSystem
{
	#region ViewCounterType
	/// <summary>
	/// Defines the options for retrieving the "most viewed documents" from a folder.
	/// </summary>
	public enum ViewCounterType
	{
		/// <summary>
		/// Last View Date is this day
		/// </summary>
		Day,
		/// <summary>
		/// Last View Date is this week
		/// </summary>
		Week, 
		/// <summary>
		/// Last View Date is this month
		/// </summary>
		Month, 
		/// <summary>
		/// Last View Date is this quarter
		/// </summary>
		Quarter, 
		/// <summary>
		/// Last View Date is this year
		/// </summary>
		Year, 
		/// <summary>
		/// Total views, regardless of the Last View Date
		/// </summary>
		Total
	}
	#endregion
 
	#region RelationOrderBy
	/// <summary>
	/// Specifies sorting Primary to Foreign or Foreign to Primary keys.
	/// </summary>
	public enum RelationOrderBy
	{
		/// <summary>
		/// Primary to Foreign
		/// </summary>
		PrimaryToForeign,

		/// <summary>
		/// Foreign to Primary
		/// </summary>
		ForeignToPrimary
	}
	#endregion

	#region SortOrder
	/// <summary>
	/// Specifies Sort Order.
	/// </summary>
	public enum SortOrder
	{
		/// <summary>
		/// Ascending.
		/// </summary>
		Ascending,

		/// <summary>
		/// Descending.
		/// </summary>
		Descending
	}
	#endregion

	#region SortDocumentsBy
	/// <summary>
	/// Specifies a sort field for Sorting Documents.
	/// </summary>
	public enum SortDocumentsBy 
	{
		/// <summary>
		/// Sorted by document creation date
		/// </summary>
		CreationDate,

		/// <summary>
		/// Sorted by document name
		/// </summary>
		Name,

		/// <summary>
		/// Sored by number of document views
		/// </summary>
		TotalViews,

		/// <summary>
		/// Sored by number of document ratings
		/// </summary>
		TotalRatings,

		/// <summary>
		/// Sorted by document display order
		/// </summary>
		DisplayOrder
	}
	#endregion
}
