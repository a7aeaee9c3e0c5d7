// Stand-in for the Unity.Configuration package, which the registry does not serve: it reads the
// app config's "unity" section and registers each <register type mapTo name> element in the
// container. Only the members the project calls are here.
using System;
using System.Configuration;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Unity;

namespace Microsoft.Practices.Unity.Configuration
{
    public class UnityConfigurationSection : ConfigurationSection
    {
        private XElement section;

        protected override void DeserializeSection(XmlReader reader)
        {
            section = XElement.Load(reader);
        }

        public void Configure(IUnityContainer container)
        {
            foreach (var register in section.Descendants().Where(e => e.Name.LocalName == "register"))
            {
                var from = Type.GetType((string)register.Attribute("type"), true);
                var mapTo = (string)register.Attribute("mapTo");
                container.RegisterType(from, mapTo == null ? from : Type.GetType(mapTo, true), (string)register.Attribute("name"));
            }
        }
    }

    public static class UnityContainerExtensions
    {
        public static IUnityContainer LoadConfiguration(this IUnityContainer container)
        {
            ((UnityConfigurationSection)ConfigurationManager.GetSection("unity")).Configure(container);
            return container;
        }
    }
}
