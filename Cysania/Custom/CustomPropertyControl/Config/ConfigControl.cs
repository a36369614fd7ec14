namespace Cysania.Custom.CustomPropertyControl.Config
{
	/// <summary>
	/// Summary description for ConfigControl.
	/// </summary>
	public class ConfigControl
	{
		#region Variables

		/// <summary>
		/// Plain configuration data for one editor control; the values are copied directly from the
		/// config attributes with no checks.
		/// </summary>
		private string _ControlName;
		private string _SettingFile;
		private string _ControlType;
		
		#endregion
	
		#region Constructor and Private Methods
		/// <summary>
		/// Default Constructor
		/// </summary>
		public ConfigControl()
		{
		}		

		#endregion

		#region Properties
		/// <summary>
		///  Get or Set the name of ControlName
		/// </summary>
		public string ControlName
		{
			get { return _ControlName; }
			set { _ControlName = value; }
		}
		/// <summary>
		///  Get or Set the name of SettingFile
		/// </summary>
		public string SettingFile
		{
			get { return _SettingFile; }
			set { _SettingFile = value; }
		}
		/// <summary>
		///  Get or Set the name of ControlType
		/// </summary>
		public string ControlType
		{
			get { return _ControlType; }
			set { _ControlType = value; }
		}
		#endregion
	}
}
