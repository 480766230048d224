/*
 * Lets .NET configuration turn a provider section's XML into a ProviderConfiguration by loading
 * the section node into a new instance.
 */
using System.Configuration;
using System.Xml;

namespace Common.Framework
{
	internal class ProviderConfigurationHandler : IConfigurationSectionHandler
	{
		public object Create(object parent, object configContext, XmlNode section)
		{
			Common.Framework.ProviderConfiguration pc = new ProviderConfiguration();

			pc.LoadValuesFromConfigurationXml(section);

			return pc;
		}
	}
}
