// Stand-in for the host CMS: its configuration sections, kept in memory for the life of the process.
// Written from the calls that the migration module makes; not the host's real code.
using System;
using System.Collections.Generic;
using Telerik.Sitefinity.Configuration;
using Telerik.Sitefinity.Data;

namespace Telerik.Sitefinity.Configuration
{
    /// <summary>
    /// Hands out copies of the saved sections; a change counts once SaveSection stores it.
    /// </summary>
    public class ConfigManager
    {
        private static readonly Dictionary<Type, ConfigSection> s_Sections = new Dictionary<Type, ConfigSection>();
        private static readonly DataProviderBase s_Provider = new DataProviderBase();

        public DataProviderBase Provider
        {
            get { return s_Provider; }
        }

        public static ConfigManager GetManager()
        {
            return new ConfigManager();
        }

        public T GetSection<T>() where T : ConfigSection, new()
        {
            lock (s_Sections)
            {
                ConfigSection section;
                if (!s_Sections.TryGetValue(typeof(T), out section))
                    s_Sections[typeof(T)] = section = new T();
                return (T)section.Copy();
            }
        }

        public void SaveSection(ConfigSection section)
        {
            lock (s_Sections)
                s_Sections[section.GetType()] = section.Copy();
        }
    }

    public abstract class ConfigElement
    {
        protected ConfigElement(ConfigElement parent)
        {
        }

        /// <summary>
        /// The key under which a dictionary of elements holds this element.
        /// </summary>
        protected internal virtual object Key
        {
            get { return null; }
        }
    }

    public abstract class ConfigSection : ConfigElement
    {
        protected ConfigSection() : base(null)
        {
        }

        internal ConfigSection Copy()
        {
            return (ConfigSection)MemberwiseClone();
        }
    }

    public class ConfigElementDictionary<TKey, TElement> : ConfigElement where TElement : ConfigElement
    {
        private readonly Dictionary<TKey, TElement> m_Elements = new Dictionary<TKey, TElement>();

        public ConfigElementDictionary(ConfigElement parent) : base(parent)
        {
        }

        public bool ContainsKey(TKey key)
        {
            return m_Elements.ContainsKey(key);
        }

        public void Add(TElement element)
        {
            m_Elements.Add((TKey)element.Key, element);
        }
    }

    /// <summary>
    /// The cultures that the site's content may be kept in.
    /// </summary>
    public class ResourcesConfig : ConfigSection
    {
        public ResourcesConfig()
        {
            Cultures = new ConfigElementDictionary<string, CultureElement>(this);
        }

        public ConfigElementDictionary<string, CultureElement> Cultures { get; private set; }
    }

    public class CultureElement : ConfigElement
    {
        public CultureElement(ConfigElement parent) : base(parent)
        {
        }

        public string Culture { get; set; }

        protected internal override object Key
        {
            get { return Culture; }
        }
    }
}

namespace Telerik.Sitefinity.Modules.Pages.Configuration
{
    public class PagesConfig : ConfigSection
    {
        public Guid HomePageId { get; set; }
    }
}

namespace Telerik.Sitefinity.Web.Configuration
{
    public class AppearanceConfig : ConfigSection
    {
        public AppearanceConfig()
        {
            FrontendThemes = new ConfigElementDictionary<string, ThemeElement>(this);
            BackendThemes = new ConfigElementDictionary<string, ThemeElement>(this);
        }

        public ConfigElementDictionary<string, ThemeElement> FrontendThemes { get; private set; }

        public ConfigElementDictionary<string, ThemeElement> BackendThemes { get; private set; }
    }

    public class ThemeElement : ConfigElement
    {
        public ThemeElement(ConfigElement parent) : base(parent)
        {
        }

        public string Name { get; set; }
        public string Namespace { get; set; }
        public string AssemblyInfo { get; set; }
        public string Path { get; set; }

        protected internal override object Key
        {
            get { return Name; }
        }
    }
}
