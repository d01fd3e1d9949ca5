namespace Zenrovio.Dormerex.Audiology
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// Acoustic plumbing category model
    /// </summary>
    public class AcousticPlumbingCategory
    {
        /// <summary>
        /// The name of the category
        /// </summary>
        private readonly string m_sName;

        /// <summary>
        /// The (mfg) default item.
        /// </summary>
        private readonly AcousticPlumbingItem m_defaultItem;

        /// <summary>
        /// A value indicating whether this category is the manufacturers (single) default category.
        /// </summary>
        private readonly bool m_isDefaultCategory;

        private readonly List<AcousticPlumbingItem> m_applicableItems = new List<AcousticPlumbingItem>();

        /// <summary>
        /// The id
        /// </summary>
        public int Id;

        /// <summary>
        /// The string key for the string to display in the UI
        /// </summary>
        public string StringKey;

        /// <summary>
        /// Initializes a new instance of the <see cref="AcousticPlumbingCategory"/> class.
        /// </summary>
        /// <param name="id">ID of the AP Category</param>
        /// <param name="stringKey">String Key of the AP Category</param>
        /// <param name="itemsArray">Array of AP Items</param>
        public AcousticPlumbingCategory(int id, string stringKey, AcousticPlumbingItem[] itemsArray)
        {
            // Id and StringKey are public fields. Changing them after construction changes the
            // hash but not Name, which is translated once here.
            Id = id;
            StringKey = stringKey;
            m_isDefaultCategory = false;
            // Formatting with "{0}" turns a null StringKey into an empty string before
            // translation.
            m_sName = PCTranslator.GetString(string.Format(CultureInfo.InvariantCulture, "{0}", StringKey));
            // Items keep array order. When several items of this category are category defaults,
            // the last one becomes DefaultItem.
            for (int i = 0; i < itemsArray.Length; i++)
            {
                if (itemsArray[i].AcousticPlumbingItemCategory == id)
                {
                    m_applicableItems.Add(itemsArray[i]);
                    if (itemsArray[i].IsCategoryDefault)
                    {
                        m_defaultItem = itemsArray[i];
                        // The category counts as Default only when a category-default item is also
                        // the fitting default. Once set, a later default item without that flag
                        // does not clear it.
                        if (itemsArray[i].IsFittingDefault)
                        {
                            m_isDefaultCategory = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the name of the category.
        /// </summary>
        public string Name
        {
            get { return m_sName; }
        }

        /// <summary>
        /// Gets Acoustic plumbing items id and name
        /// </summary>
        public List<AcousticPlumbingItem> AcousticPlumbingItems
        {
            // Returns the live list, so changes made through it alter this category and its hash.
            get { return m_applicableItems; }
        }

        /// <summary>
        /// Gets Acoustic plumbing items default status
        /// </summary>
        public bool Default
        {
            get { return m_isDefaultCategory; }
        }

        /// <summary>
        /// Gets the (mfg) default item.
        /// </summary>
        public AcousticPlumbingItem DefaultItem
        {
            get { return m_defaultItem; }
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            return m_sName;
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param><filterpriority>2</filterpriority>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires an exact type match, so an instance of a derived type never equals this
            // one.
            if (obj.GetType() != typeof(AcousticPlumbingCategory))
            {
                return false;
            }

            return Equals((AcousticPlumbingCategory)obj);
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="obj"/> parameter; otherwise, false.
        /// </returns>
        /// <param name="obj">An object to compare with this object.</param>
        public bool Equals(AcousticPlumbingCategory obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The item list is compared with the list's own Equals, which for List<T> is reference
            // equality.
            return Equals(obj.m_sName, m_sName) && Equals(obj.m_applicableItems, m_applicableItems) && Equals(obj.m_defaultItem, m_defaultItem) && obj.m_isDefaultCategory.Equals(m_isDefaultCategory)
                   && obj.Id == Id && Equals(obj.StringKey, StringKey);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-xor wrap on overflow instead of throwing in checked
            // builds. The odd multiplier 397 spreads earlier fields before each new one is mixed
            // in.
            unchecked
            {
                var result = (m_sName != null ? m_sName.GetHashCode() : 0);
                result = (result * 397) ^ (m_applicableItems != null ? m_applicableItems.GetHashCode() : 0);
                result = (result * 397) ^ (m_defaultItem != null ? m_defaultItem.GetHashCode() : 0);
                result = (result * 397) ^ m_isDefaultCategory.GetHashCode();
                result = (result * 397) ^ Id;
                result = (result * 397) ^ (StringKey != null ? StringKey.GetHashCode() : 0);
                return result;
            }
        }
    }
}
