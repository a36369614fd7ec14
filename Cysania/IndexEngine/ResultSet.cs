/*
 * Plain data holders for search results. ResultInfo carries the fields of one matching document,
 * and ResultSet groups a collection of results with a total count, an execution time and a page
 * index. Neither type computes anything; callers set the properties.
 */
using System;

namespace Cysania.IndexEngine
{
	/// <summary>
	/// Summary description for ResultInfo.
	/// </summary>
	public class ResultInfo
	{
		private string _CategoryName;
		public string CategoryName 
		{
			get {return _CategoryName;}
			set {_CategoryName = value;}
		}
		private string _Subject;
		public string Subject 
		{
			get {return _Subject;}
			set {_Subject = value;}
		}
		private string _Content;
		public string Content 
		{
			get {return _Content;}
			set {_Content = value;}
		}
		private string _UserName;
		public string UserName 
		{
			get {return _UserName;}
			set {_UserName = value;}
		}
		private string _Name;
		public string Name 
		{
			get {return _Name;}
			set {_Name = value;}
		}
		
		private DateTime _CreationDate;
		public DateTime CreationDate 
		{
			get {return _CreationDate;}
			set {_CreationDate = value;}
		}

		private string _Path;
		public string Path 
		{
			get {return _Path;}
			set {_Path = value;}
		}
		/// <summary>
		/// The document ID is held as text, not as a Guid.
		/// </summary>
		private string _DocumentID;
		public string DocumentID 
		{
			get {return _DocumentID;}
			set {_DocumentID = value;}
		}

		public ResultInfo()
		{
		}
	}

	public class ResultSet
	{
		#region Declaration
		private int _totalRecords;
		private long _executionTime;
		private ResultCollection _results;
		private int _pageIndex;
		
		#endregion

		#region Public Methods
		/// <summary>
		/// Only the total is set here; Results stays null and PageIndex stays 0 until assigned.
		/// </summary>
		public ResultSet(int totalRecords)
		{
			_totalRecords = totalRecords;
		}
		#endregion

		#region Public Properties
		public int TotalRecords
		{
			get { return _totalRecords; }
			set { _totalRecords = value; }
		}

		public long ExecutionTime
		{
			get { return _executionTime; }
			set { _executionTime = value; }
		}

		public ResultCollection Results
		{
			get { return _results; }
			set { _results = value; }
		}

		public int PageIndex
		{
			get { return _pageIndex; }
			set { _pageIndex = value; }
		}
		
		#endregion
	}
}
