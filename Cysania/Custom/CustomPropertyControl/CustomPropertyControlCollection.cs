using System;
using System.Collections;

namespace Cysania.Custom.CustomPropertyControl
{
	/// <summary>
	/// 自定义属性控件定义的集合，按加入顺序保存。
	/// </summary>
	[Serializable]
	public class CustomPropertyControlCollection : IEnumerable
	{
		private ArrayList _Controls = new ArrayList();

		public void Add(CustomPropertyControlInfo control)
		{
			_Controls.Add(control);
		}

		public int Count
		{
			get { return _Controls.Count; }
		}

		/// <summary>
		/// The control of the property with this CustomPropertyID, or null when none has it
		/// (CustomPropertyControlController.GetCustomPropertyControl and Exists rely on the null).
		/// </summary>
		public CustomPropertyControlInfo this[int customPropertyID]
		{
			get
			{
				foreach (CustomPropertyControlInfo control in _Controls)
				{
					if (control.CustomPropertyID == customPropertyID)
						return control;
				}
				return null;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return _Controls.GetEnumerator();
		}
	}
}
