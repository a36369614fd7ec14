/*
 * A job that rebuilds the search index for the path named in its node's "path" attribute.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Web;
using Cysania.Framework.Jobs;

namespace Cysania.IndexEngine
{
	public class IndexDocumentJob : IJob, IIndex
	{
		public void Execute(XmlNode node)
		{
			try
			{
				IndexManager indexManager = new IndexManager(new IndexDocuments());

				indexManager.BuildIndex(node.Attributes["path"].Value);
			}
			catch (Exception exception)
			{
				// Failures, including a missing attribute, go to an error text file rather than
				// being thrown.
				System.IO.File.AppendAllText(System.Web.HttpRuntime.AppDomainAppPath + "cysania_searchIndexFile/Error.txt", exception.Message + exception.StackTrace + "\n");
			}
		}
	}
}
