/*
 * Builds, from a configuration section, the default provider name and a dictionary of Provider
 * entries by name. ProviderConfigurationHandler creates the object and calls
 * LoadValuesFromConfigurationXml. That method reads the defaultProvider attribute and passes each
 * providers child to GetProviders in document order.
 */
using System.Collections.Generic;

using System.Configuration;
using System.Xml;

namespace Common.Framework
{
	/// <summary>
	/// 节点配置项
	/// </summary>
	public class ProviderConfiguration
	{
		#region Private

		private Dictionary<string, Provider> _Providers = new Dictionary<string, Provider>();
		/// <summary>
		/// Keeps its initial value when the section has no defaultProvider attribute.
		/// </summary>
		private string _DefaultProvider = "";


		/// <summary>
		/// 默认节点值
		/// </summary>
		private const string defaultProvider = "defaultProvider";
		#endregion


		/// <summary>
		/// 默认提供者为定义节点时的originalValue
		/// </summary>
		public string DefaultProvider
		{
			get { return _DefaultProvider; }
		}


		public Dictionary<string, Provider> Providers
		{
			get { return _Providers; }
		}



		public static ProviderConfiguration GetProviderConfiguration(string sectionGroupName, string sectionName)
		{
			// The section path is group/section, for example "a" and "b" give "a/b"; the cast
			// throws if that section was not built by ProviderConfigurationHandler.
			return (ProviderConfiguration)ConfigurationManager.GetSection(string.Format("{0}/{1}", sectionGroupName, sectionName));
		}



		internal void LoadValuesFromConfigurationXml(XmlNode node)
		{
			XmlAttributeCollection Attributes = node.Attributes;

			if (Attributes[defaultProvider] != null)
			{
				_DefaultProvider = Attributes[defaultProvider].Value;
			}

			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.Name == "providers")
				{
					GetProviders(child);
				}
			}
		}




		internal void GetProviders(XmlNode node)
		{
			foreach (XmlNode child in node.ChildNodes)
			{
				// Elements apply in order: add throws on a name already present, remove of an
				// unknown name does nothing, clear drops everything added before it, and other
				// element names are ignored.
				switch (child.Name)
				{
					case "add":
						Providers.Add(child.Attributes["name"].Value, new Provider(child.Attributes));
						break;

					case "remove":
						Providers.Remove(child.Attributes["name"].Value);
						break;

					case "clear":
						Providers.Clear();
						break;
				}
			}
		}
	}

}
