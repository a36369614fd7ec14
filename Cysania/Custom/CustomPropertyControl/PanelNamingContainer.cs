using System.Web.UI;
using System.Web.UI.WebControls;

namespace Cysania.Custom.CustomPropertyControl
{
	/// <summary>Models the class of panel naming container。</summary>
	public class PanelNamingContainer : Panel, INamingContainer
	{
		/// <summary>
		/// Being a naming container gives child controls unique IDs inside this panel.
		/// </summary>
		public PanelNamingContainer() { }
	}
}
