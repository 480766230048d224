/*
 * Captures one provider entry from configuration XML: its name and type attributes, plus every
 * other attribute in a name-to-value dictionary.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Common.Framework
{
	/// <summary>
	/// 提供者Attribute间的属性
	/// </summary>
	public class Provider
	{
		#region Properties

		private string _ProviderName;
		private string _ProviderType;
		private Dictionary<string, string> _ProviderAttributes = new Dictionary<string, string>();


		#endregion



		#region Methods

		public Provider(XmlAttributeCollection Attributes)
		{
			// If name or type is missing, the indexer returns null and the Value access throws.
			_ProviderName = Attributes["name"].Value;
			_ProviderType = Attributes["type"].Value;

			foreach (XmlAttribute oAttribute in Attributes)
			{
				// Attribute names are unique within one XML element, so this Add never meets a
				// duplicate key.
				if (oAttribute.Name != "name" && oAttribute.Name != "type")
				{
					_ProviderAttributes.Add(oAttribute.Name, oAttribute.Value);
				}
			}
		}



		/// <summary>
		/// 系统别名
		/// </summary>
		public string Name
		{
			get { return _ProviderName; }
		}

		public string Type
		{
			get { return _ProviderType; }
		}

		public Dictionary<string, string> Attributes
		{
			get { return _ProviderAttributes; }
		}

		#endregion
	}
}
