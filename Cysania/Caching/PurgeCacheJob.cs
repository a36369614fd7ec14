/*
 * Scheduled job that parses the node's required hours attribute as an integer and passes it to
 * DataCache.PurgeCache.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Xml;
using Cysania.Framework.Jobs;

namespace Cysania.Caching
{
	public class PurgeCacheJob : IJob
	{

		public void Execute(XmlNode node)
		{
			int hours = Int32.Parse(node.Attributes["hours"].Value);

			DataCache.PurgeCache(hours);
		}
	}
}
