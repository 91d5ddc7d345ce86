/*
 * Reads per-counter permissions from the AllowanceConfiguration section of the application
 * configuration. Each Allowance element is keyed by its counterid and carries three flags that
 * default to true. The collection indexes the elements by that key, and the section exposes them
 * through a lazily loaded single instance. GetDepartmentConfiguration picks the element whose key
 * equals a counter user id. If there is none, it falls back to an element with an empty key, or
 * else to a fresh element whose flags all keep their defaults.
 */
using System;
using System.Configuration;
using Net2ParkingClient.Model;

namespace Net2ParkingClient.Configuration
{
    /// <summary>
    /// Represents a single CounterIDAllowance element in the configuration.
    /// </summary>
    internal class CounterIDAllowanceConfiguration : ConfigurationElement, IDepartmentAllowance
    {
        private const string USERID = "counterid";
        private const string ALLOWCOUNTERCHANGE = "allowcounterchange";
        private const string ALLOWENTER = "allowenter";
        private const string ALLOWEXIT = "allowexit";

        /// <summary>
        /// The key is compared as text against the decimal form of a counter user id. An empty
        /// value marks the fallback entry used for ids that have no element of their own.
        /// </summary>
        [ConfigurationProperty(USERID, IsKey = true, IsRequired = true, DefaultValue = "")]
        public string CounterUserID
        {
            get { return (string)this[USERID]; }
        }

        /// <summary>
        /// Leaving out any of the three flags leaves it true, so an element only needs to name the
        /// flags it turns off.
        /// </summary>
        [ConfigurationProperty(ALLOWCOUNTERCHANGE, IsKey = false, IsRequired = false, DefaultValue = true)]
        public bool AllowCounterChange
        {
            get { return (bool)this[ALLOWCOUNTERCHANGE]; }
        }

        [ConfigurationProperty(ALLOWENTER, IsKey = false, IsRequired = false, DefaultValue = true)]
        public bool AllowEnter
        {
            get { return (bool)this[ALLOWENTER]; }
        }

        [ConfigurationProperty(ALLOWEXIT, IsKey = false, IsRequired = false, DefaultValue = true)]
        public bool AllowExit
        {
            get { return (bool)this[ALLOWEXIT]; }
        }
    }

    /// <summary>
    /// Represents a collection of CounterIDConfiguration elements in the configuration.
    /// </summary>
    [ConfigurationCollection(typeof(CounterIDAllowanceConfiguration))]
    internal class CounterIDAllowanceConfigurationCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Creates a new CounterIDAllowanceConfiguration element/item.
        /// </summary>
        /// <returns>A new CounterIDAllowanceConfiguration element/item.</returns>
        protected override ConfigurationElement CreateNewElement()
        {
            return new CounterIDAllowanceConfiguration();
        }

        /// <summary>
        /// Gets the key for the CounterIDAllowanceConfiguration element/item.
        /// </summary>
        /// <param name="element">The <see cref="CounterIDAllowanceConfiguration"/> item.</param>
        /// <returns>The counter id of the item.</returns>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((CounterIDAllowanceConfiguration)element).CounterUserID;
        }
    }

    /// <summary>
    /// Represents the CounterIDConfiguration configuration section.
    /// </summary>
    internal class CounterIDAllowanceConfigurationSection : ConfigurationSection
    {
        private const string SectionName = "AllowanceConfiguration";

        /// <summary>
        /// This is the section's default collection, so Allowance elements sit directly inside the
        /// section element with no wrapper element.
        /// </summary>
        [ConfigurationProperty("", IsDefaultCollection = true)]
        [ConfigurationCollection(typeof(CounterIDAllowanceConfigurationCollection), AddItemName = "Allowance")]
        public CounterIDAllowanceConfigurationCollection Departments
        {
            get { return base[""] as CounterIDAllowanceConfigurationCollection; }
        }

        /// <summary>
        /// When the section is not declared, GetSection yields null and an empty section is used
        /// instead, so every lookup falls back to the all-true defaults. Lazy loads the section
        /// once, on first use.
        /// </summary>
        private static Lazy<CounterIDAllowanceConfigurationSection> _Instance = new Lazy<CounterIDAllowanceConfigurationSection>(
            () => { return (CounterIDAllowanceConfigurationSection)ConfigurationManager.GetSection(SectionName) ?? new CounterIDAllowanceConfigurationSection(); }
        );

        public static CounterIDAllowanceConfigurationSection Instance
        {
            get { return _Instance.Value; }
        }

        internal IDepartmentAllowance GetDepartmentConfiguration(int counterUserId)
        {

            // This element is not attached to any configuration, so its indexer returns the
            // declared defaults. Without a matching or empty-key entry, every flag is therefore
            // true.
            CounterIDAllowanceConfiguration defaultAllowance = new CounterIDAllowanceConfiguration();

            var enumerator = Departments.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var configuration = (CounterIDAllowanceConfiguration)enumerator.Current;

                // The scan keeps going after it finds a fallback entry, so a specific match wins
                // wherever it appears. For example, with an empty-key entry setting allowexit
                // false and an entry 42, id 42 gets the 42 element and id 7 gets the fallback with
                // AllowExit false.
                if (configuration.CounterUserID == "") {
                    //Indicates the default for all items that are not specifically declared
                    defaultAllowance = configuration;
                }

                // This is an ordinal text comparison, so for id 42 only the key "42" matches, not
                // "042" or " 42".
                if (string.Equals(configuration.CounterUserID, counterUserId.ToString()))
                {
                    return configuration;
                }
            }

            // return default configuration if we didn't find specific one
            return defaultAllowance;
        }
    }
}
