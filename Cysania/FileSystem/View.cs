/*
 * Holds a document name, its path and a view count; the constructor sets the name and path, and
 * the count starts at 0.
 */
namespace Cysania.FileSystem
{
	public class View
	{
		private int _viewCount;

		private string _DocumentName;

		private string _path;

		public View(string documentName, string path)
		{
			this.DocumentName = documentName;
			this.Path = path;
		}

		public int ViewCount
		{
			get
			{
				return this._viewCount;
			}
			set
			{
				this._viewCount = value;
			}
		}

		public string DocumentName
		{
			get
			{
				return this._DocumentName;
			}
			set
			{
				this._DocumentName = value;
			}
		}

		public string Path
		{
			get
			{
				return this._path;
			}
			set
			{
				this._path = value;
			}
		}
	}
}
