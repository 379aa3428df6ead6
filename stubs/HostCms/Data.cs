// Stand-in for the host CMS: its data layer, kept in memory for the life of the process.
// Written from the calls that the migration module makes; not the host's real code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Telerik.Sitefinity.Model;

namespace Telerik.Sitefinity.Model
{
    /// <summary>
    /// An item that a data provider stores by its id.
    /// </summary>
    public interface IDataItem
    {
        Guid Id { get; set; }
    }

    /// <summary>
    /// A string with one value per culture; the empty culture name holds the invariant value.
    /// </summary>
    public class Lstring
    {
        private readonly Dictionary<string, string> m_Values = new Dictionary<string, string>();

        public string this[string culture]
        {
            get
            {
                string value;
                return m_Values.TryGetValue(culture ?? String.Empty, out value) ? value : null;
            }
            set { m_Values[culture ?? String.Empty] = value; }
        }

        /// <summary>
        /// The value of the current UI culture, else the invariant one, else the first one set.
        /// </summary>
        public string Value
        {
            get { return this[CultureInfo.CurrentUICulture.Name] ?? this[String.Empty] ?? m_Values.Values.FirstOrDefault(); }
        }

        public static implicit operator Lstring(string value)
        {
            Lstring lstring = new Lstring();
            lstring[String.Empty] = value;
            return lstring;
        }

        public static implicit operator string(Lstring value)
        {
            return value == null ? null : value.Value;
        }

        public override string ToString()
        {
            return Value;
        }
    }
}

namespace Telerik.Sitefinity.Data
{
    /// <summary>
    /// One named store of items. Each manager type has its own providers, made on first use.
    /// </summary>
    public class DataProviderBase
    {
        internal readonly List<object> Items = new List<object>();

        public bool SuppressSecurityChecks { get; set; }
    }

    /// <summary>
    /// Base of every manager: items made with CreateItem are seen by queries after SaveChanges.
    /// </summary>
    public abstract class ManagerBase<TManager> where TManager : ManagerBase<TManager>, new()
    {
        private static readonly Dictionary<string, DataProviderBase> s_Providers = new Dictionary<string, DataProviderBase>();
        private readonly List<object> m_Pending = new List<object>();

        public DataProviderBase Provider { get; private set; }

        public static TManager GetManager()
        {
            return GetManager(null);
        }

        /// <summary>
        /// An empty provider name means the default provider.
        /// </summary>
        public static TManager GetManager(string providerName)
        {
            string name = String.IsNullOrEmpty(providerName) ? "Default" : providerName;
            TManager manager = new TManager();
            lock (s_Providers)
            {
                DataProviderBase provider;
                if (!s_Providers.TryGetValue(name, out provider))
                {
                    s_Providers[name] = provider = new DataProviderBase();
                    manager.Provider = provider;
                    manager.Seed();
                    manager.SaveChanges();
                }
                manager.Provider = provider;
            }
            return manager;
        }

        /// <summary>
        /// Adds what a new site holds to a new provider.
        /// </summary>
        protected virtual void Seed()
        {
        }

        public IQueryable<T> GetItems<T>()
        {
            lock (Provider.Items)
                return Provider.Items.OfType<T>().ToList().AsQueryable();
        }

        /// <summary>
        /// Makes a new item with the given id, or a new id when it is empty.
        /// </summary>
        public T CreateItem<T>(Guid id) where T : IDataItem, new()
        {
            T item = new T();
            item.Id = id == Guid.Empty ? Guid.NewGuid() : id;
            m_Pending.Add(item);
            return item;
        }

        public void SaveChanges()
        {
            lock (Provider.Items)
                Provider.Items.AddRange(m_Pending);
            m_Pending.Clear();
        }
    }
}
