using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Zenrovio.Dormerex.Engineering.Data;

namespace Zenrovio.Dormerex.Engineering.Instrument
{
    /// <summary>
    /// The measurement data of an engineering instrument's model: one value set (keyed by
    /// frequency in Hz) per model data component, as the engineering product catalog holds them
    /// for the instrument's parts, and the acoustic plumbing item fitted to it. Fitting an item
    /// replaces the Filter component with the item's own measurement set.
    /// </summary>
    public class ModelData
    {
        /// <summary>
        /// The components that hold the response of an acoustic damper filter.
        /// </summary>
        private static readonly ModelDataComponent[] s_damperFilters =
        {
            ModelDataComponent.Filter,
            ModelDataComponent.AdultGreenFilter, ModelDataComponent.AdultWhiteFilter,
            ModelDataComponent.PediatricGreenFilter, ModelDataComponent.PediatricWhiteFilter,
            ModelDataComponent.AdultShortGreenFilter, ModelDataComponent.AdultShortWhiteFilter,
            ModelDataComponent.PediatricShortGreenFilter, ModelDataComponent.PediatricShortWhiteFilter,
            ModelDataComponent.J675AdultGreenFilter, ModelDataComponent.J675AdultWhiteFilter,
            ModelDataComponent.J675PediatricGreenFilter, ModelDataComponent.J675PediatricWhiteFilter
        };

        private readonly Dictionary<ModelDataComponent, SortedList<int, double>> m_valueSets = new Dictionary<ModelDataComponent, SortedList<int, double>>();
        private readonly IModelFactoryData m_modelFactoryData;
        private readonly int m_engineeringInstrumentId;
        private readonly string m_fwConfigString;
        private AcousticPlumbingItem m_acousticPlumbingItem;

        /// <summary>
        /// Raised after SetAcousticPlumbingItem fitted another item.
        /// </summary>
        public event EventHandler AcousticPlumbingItemChanged;

        /// <summary>
        /// Model data with no measurements and no catalog behind it.
        /// </summary>
        public ModelData()
        {
        }

        /// <summary>
        /// Loads the measurement sets of an engineering instrument from the product catalog.
        /// </summary>
        /// <param name="modelFactoryData">The catalog access.</param>
        /// <param name="engineeringInstrumentId">The engineering instrument.</param>
        /// <param name="fwConfigString">The firmware configuration string, which selects the
        /// parameter sets of the acoustic plumbing items.</param>
        public ModelData(IModelFactoryData modelFactoryData, int engineeringInstrumentId, string fwConfigString)
        {
            m_modelFactoryData = modelFactoryData;
            m_engineeringInstrumentId = engineeringInstrumentId;
            m_fwConfigString = fwConfigString;

            var sets = new List<KeyValuePair<ModelDataComponent, int>>();
            using (IDataReader reader = modelFactoryData.GetModelMeasurementSets_ManufactoringUseCase(engineeringInstrumentId))
            {
                while (reader != null && reader.Read())
                {
                    sets.Add(new KeyValuePair<ModelDataComponent, int>(
                        (ModelDataComponent)Convert.ToInt32(reader["MODELMEASUREMENTTYPE"], CultureInfo.InvariantCulture),
                        Convert.ToInt32(reader["ID"], CultureInfo.InvariantCulture)));
                }
            }

            foreach (KeyValuePair<ModelDataComponent, int> set in sets)
            {
                m_valueSets[set.Key] = ReadMeasurementSet(set.Value);
            }
        }

        /// <summary>
        /// The acoustic plumbing item fitted; null until one is set.
        /// </summary>
        public AcousticPlumbingItem AcousticPlumbingItem
        {
            get { return m_acousticPlumbingItem; }
        }

        public bool Contains(ModelDataComponent component)
        {
            return m_valueSets.ContainsKey(component);
        }

        /// <summary>
        /// Gets a copy of the value set of a component, keyed by frequency.
        /// </summary>
        /// <exception cref="EngineeringException">The model holds no such component.</exception>
        public SortedList<int, double> GetValueSet(ModelDataComponent component)
        {
            SortedList<int, double> valueSet;
            if (!m_valueSets.TryGetValue(component, out valueSet))
            {
                throw new EngineeringException("ModelData.GetValueSet: the model holds no " + component + " data.");
            }
            return new SortedList<int, double>(valueSet);
        }

        /// <summary>
        /// Sets (or replaces) the value set of a component.
        /// </summary>
        public void SetValueSet(ModelDataComponent component, IDictionary<int, double> valueSet)
        {
            m_valueSets[component] = new SortedList<int, double>(valueSet);
        }

        /// <summary>
        /// True when the damping of the instrument is done digitally, that is when the model holds
        /// the response of no acoustic damper filter.
        /// </summary>
        public bool IsDigitalDamper()
        {
            return !s_damperFilters.Any(Contains);
        }

        /// <summary>
        /// Gets an acoustic plumbing item of the catalog by its id.
        /// </summary>
        public AcousticPlumbingItem GetAcousticPlumbingItem(int acousticPlumbingItemId)
        {
            if (m_acousticPlumbingItem != null && m_acousticPlumbingItem.Id == acousticPlumbingItemId)
            {
                return m_acousticPlumbingItem;
            }
            AcousticPlumbingItem item = null;
            if (m_modelFactoryData != null)
            {
                item = m_modelFactoryData.GetAvailableAcousticPlumbingItems(m_engineeringInstrumentId, m_fwConfigString).FirstOrDefault(i => i.Id == acousticPlumbingItemId)
                    ?? m_modelFactoryData.GetAcousticPlumbingItem(acousticPlumbingItemId, m_fwConfigString);
            }
            if (item == null)
            {
                throw new EngineeringException(string.Format(CultureInfo.InvariantCulture, "ModelData: acoustic plumbing item {0} is not in the catalog.", acousticPlumbingItemId));
            }
            return item;
        }

        /// <summary>
        /// The acoustic plumbing items that can be fitted to this instrument.
        /// </summary>
        public AcousticPlumbingItem[] GetAvailableAcousticPlumbingItems()
        {
            return GetAvailableAcousticPlumbingItemsForARelatedInstrument(m_engineeringInstrumentId);
        }

        /// <summary>
        /// The acoustic plumbing items that can be fitted to another engineering instrument.
        /// </summary>
        public AcousticPlumbingItem[] GetAvailableAcousticPlumbingItemsForARelatedInstrument(int engineeringInstrumentId)
        {
            if (m_modelFactoryData == null)
            {
                return new AcousticPlumbingItem[0];
            }
            return m_modelFactoryData.GetAvailableAcousticPlumbingItems(engineeringInstrumentId, m_fwConfigString) ?? new AcousticPlumbingItem[0];
        }

        /// <summary>
        /// Fits an acoustic plumbing item: its measurement set becomes the Filter component.
        /// Setting the item already fitted changes nothing and raises no event.
        /// </summary>
        public void SetAcousticPlumbingItem(int acousticPlumbingItemId)
        {
            if (m_acousticPlumbingItem != null && m_acousticPlumbingItem.Id == acousticPlumbingItemId)
            {
                return;
            }

            AcousticPlumbingItem item = GetAcousticPlumbingItem(acousticPlumbingItemId);
            SetAcousticPlumbingItem(item, item.ModelMeasurementSet > 0 && m_modelFactoryData != null ? ReadMeasurementSet(item.ModelMeasurementSet) : null);
        }

        /// <summary>
        /// Fits an item whose filter response is given (null: the item has none).
        /// </summary>
        public void SetAcousticPlumbingItem(AcousticPlumbingItem item, IDictionary<int, double> filterResponse)
        {
            m_acousticPlumbingItem = item;
            if (filterResponse != null && filterResponse.Count > 0)
            {
                m_valueSets[ModelDataComponent.Filter] = new SortedList<int, double>(filterResponse);
            }
            else
            {
                m_valueSets.Remove(ModelDataComponent.Filter);
            }

            EventHandler handler = AcousticPlumbingItemChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private SortedList<int, double> ReadMeasurementSet(int setId)
        {
            var valueSet = new SortedList<int, double>();
            using (IDataReader reader = m_modelFactoryData.GetModelMeasurementSet(setId))
            {
                while (reader != null && reader.Read())
                {
                    valueSet[(int)Math.Round(Convert.ToDouble(reader["FREQUENCY"], CultureInfo.InvariantCulture))] =
                        Convert.ToDouble(reader["VALUE"], CultureInfo.InvariantCulture);
                }
            }
            return valueSet;
        }
    }
}
