/*
 * Contract for a job that runs with an XML node as input.
 */
using System.Web.UI;
using System.Xml;

namespace Cysania.Framework.Jobs
{
	public interface IJob
	{
		void	Execute( XmlNode node );
	}
}
