namespace Zenrovio.Dormerex.Audiology
{
    using System;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Acoustic plumbing categories model
    /// </summary>
    public class AcousticPlumbingCategories : ObservableCollection<AcousticPlumbingCategory>, IEquatable<AcousticPlumbingCategories>
    {
        /// <summary>
        /// The (Mfg) default acoustic plumbing category.
        /// </summary>
        private readonly AcousticPlumbingCategory m_defaultCategory;

        /// <summary>
        /// Builds one category per distinct AcousticPlumbingItemCategory id, in order of first
        /// appearance in itemsArray. Each new category scans the whole array for its items, so work
        /// grows with items times categories. A null array throws.
        /// </summary>
        public AcousticPlumbingCategories(AcousticPlumbingItem[] itemsArray)
        {
            for (int i = 0; i < itemsArray.Length; i++)
            {
                bool foundCategory = false;
                foreach (var category in this)
                {
                    if (itemsArray[i].AcousticPlumbingItemCategory == category.Id)
                    {
                        foundCategory = true;
                    }
                }

                // Only the item that first introduces a category is checked for IsCategoryDefault;
                // later items of the same category do not set the default here. If several
                // categories qualify, the last one wins; if none does, DefaultCategory stays null.
                if (!foundCategory)
                {
                    // The category's string key comes from this first item only, so items sharing
                    // a category id should share CategoryStringKey.
                    var apCategoryObj = new AcousticPlumbingCategory(itemsArray[i].AcousticPlumbingItemCategory, itemsArray[i].CategoryStringKey, itemsArray);
                    Add(apCategoryObj);
                    if (itemsArray[i].IsCategoryDefault)
                    {
                        m_defaultCategory = apCategoryObj;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the Manufacturer default category.
        /// </summary>
        public AcousticPlumbingCategory DefaultCategory
        {
            get { return m_defaultCategory; }
        }

        /// <summary>
        /// Determines whether the specified object instances are considered equal.
        /// </summary>
        /// <returns>
        /// Returns true if <paramref name="a"/> is the same instance as <paramref name="b"/> or if both are equal. Otherwise, it returns false.
        /// </returns>
        /// <param name="a">The first object to compare.</param><param name="b">The second object to compare.</param>
        public static bool operator ==(AcousticPlumbingCategories a, AcousticPlumbingCategories b)
        {
            // Compares category ids position by position, so the same categories in another order
            // are unequal. Default categories are not compared here.
            if (ReferenceEquals(a, null) && ReferenceEquals(b, null))
            {
                return true;
            }

            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return false;
            }

            var countA = a.Count;
            var countB = b.Count;
            if (countA != countB)
            {
                return false;
            }

            for (var i = 0; i < countA; i++)
            {
                if (a[i].Id != b[i].Id)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Determines whether the specified object instances are considered Unequal.
        /// </summary>
        /// <returns>
        /// Returns true if <paramref name="a"/> is not equal to the <paramref name="b"/> parameter; otherwise, it returns false.
        /// </returns>
        /// <param name="a">The first object to compare.</param><param name="b">The second object to compare.</param><filterpriority>3</filterpriority>
        public static bool operator !=(AcousticPlumbingCategories a, AcousticPlumbingCategories b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="acousticPlumbingCategories"/> parameter; otherwise, false.
        /// </returns>
        /// <param name="acousticPlumbingCategories">An object to compare with this object.</param>
        public bool Equals(AcousticPlumbingCategories acousticPlumbingCategories)
        {
            // Looks only at the default category, not at the list contents, so collections with
            // different members but the same default are equal. GetHashCode uses the same single
            // input.
            if (ReferenceEquals(acousticPlumbingCategories, null))
            {
                return false;
            }

            return Equals(m_defaultCategory, acousticPlumbingCategories.m_defaultCategory);
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param>
        public override bool Equals(object obj)
        {
            // The reference check comes first; for any other type, as yields null, which Equals
            // answers with false.
            return ReferenceEquals(this, obj) || Equals(obj as AcousticPlumbingCategories);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            return (m_defaultCategory == null ? 0 : m_defaultCategory.GetHashCode());
        }
    }
}
