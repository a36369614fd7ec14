using System;

namespace Cysania.FileSystem
{
	/// <summary>
	/// TypeColumn 的摘要说明。
	/// </summary>
	[Serializable()]
	public class TypeColumn
	{
		public TypeColumn()
		{
		}
		private int _ID;
		/// <summary> 
		/// 栏目ID。 
		/// </summary> 
		public int ID
		{
			get { return this._ID; }
			set { this._ID = value; }
		}

		private string _Title = null;
		/// <summary> 
		/// 栏目名称。 
		/// </summary> 
		public string Title
		{
			get { return this._Title; }
			set { this._Title = value; }
		}

		/// <summary>
		/// Path is stored exactly as assigned. TypeInfo.Path and CustomProperty.Path repair theirs
		/// with CheckRepairPath.
		/// </summary>
		private string _Path = null;
		/// <summary> 
		/// 栏目路径。 
		/// </summary> 
		public string Path
		{
			get { return this._Path; }
			set { this._Path = value; }
		}

	}
}
