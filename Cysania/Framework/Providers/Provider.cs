using System;
using System.Xml;
using System.Collections.Specialized;

namespace Cysania.Framework.Providers
{
	/// <summary>
	/// Provider provides basic information about a provider which
	/// is used by the Provider Framework. 
	/// </summary>
	public class Provider
	{
        string _ProviderName;
        string _ProviderType;
        NameValueCollection _ProviderAttributes = new NameValueCollection();

		/// <summary>
		/// Creates a new Provider instance.
		/// </summary>
		/// <param name="attributes">Attributes of the provider supplied in the configuration</param>
		public Provider(XmlAttributeCollection attributes)
		{
            // The "name" and "type" attributes are required. A missing one leaves the indexer
            // null, and reading Value throws NullReferenceException.
            _ProviderName = attributes["name"].Value;
            _ProviderType = attributes["type"].Value;
            foreach (XmlAttribute attribute in attributes)
            {
                // Every other attribute becomes a provider setting. The names are compared
                // case-sensitively.
                if (attribute.Name != "name" && attribute.Name != "type")
                {
                    _ProviderAttributes.Add(attribute.Name, attribute.Value);
                }
            }
		}

		/// <summary>
		/// Gets the name of the provider.
		/// </summary>
        public string Name
        {
            get {return _ProviderName;}
        }

		/// <summary>
		/// Gets the type of the provider.
		/// </summary>
        public string Type
        {
            get {return _ProviderType;}
        }
	
		/// <summary>
		/// Gets the collection of the provider-specific attributes supplied in the configuration.
		/// </summary>
		public NameValueCollection Attributes
        {
            get {return _ProviderAttributes;}
        }
	}
}
