namespace Zenrovio.Dormerex.Audiology
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// Acoustic plumbing item model
    /// </summary>
    public class AcousticPlumbingItem : INotifyPropertyChanged
    {
        /// <summary>
        /// The id that the CR uses to reference this AcousticPlumbingItem
        /// </summary>
        private int _id;

        /// <summary>
        /// The acoustic plumbing item's description
        /// </summary>
        private string _description;

        /// <summary>
        /// The model measurement set.
        /// </summary>
        private int _modelMeasurementSet;

        /// <summary>
        /// Does this item have ADRS data?
        /// </summary>
        private bool _hasAdrsData;

        /// <summary>
        /// The model measurement set.
        /// </summary>
        private int _adrsModelMeasurementSet;

        /// <summary>
        /// The MDA index.
        /// </summary>
        private uint _mdaIndex;

        /// <summary>
        /// The earhook and filter value.
        /// </summary>
        private int _earhookAndFilterValue;

        /// <summary>
        /// The implicit variable rely upon connector type
        /// </summary>
        private OccludedType _occludedType;

        /// <summary>
        /// The implicit variable rely upon tube type
        /// </summary>
        private AcousticPlumbingConnector _connector;

       /// <summary>
        /// The acoustic plumbing icon
        /// </summary>
        private AcousticPlumbingIconType _icon;

        /// <summary>
        /// True if the item is the current fitting's default.
        /// The fitting's default is determined by Patient's Ear and Lifestyle.
        /// </summary>
        private bool _isFittingDefault;

        /// <summary>
        /// True if the item is the current Mfg's default.
        /// The Mfg default is for a 'typical' patient.
        /// </summary>
        private bool _isMfgDefault;

        /// <summary>
        /// True if the item is the current mfg default for the category.
        /// </summary>
        private bool _IsCategoryDefault;

        /// <summary>
        /// true, this item occludes the ear canal
        /// false, this item does not occlude the ear canal
        /// </summary>
        private bool _isOccluded;

        /// <summary>
        /// The order in which the item is displayed.only the ones that DisplayToUser is set to 1 will be shown
        /// 0 being the first.
        /// </summary>
        private int _displayOrder;

        /// <summary>
        /// This key is used to call the translation dll to get the right string to display in the UI
        /// For Example:
        /// stringKey = 13g 16mm Thin Tube
        /// call the Translation dll like this PCTranslator.GetString(stringKey) hence stringkey = as is be displayedin UI
        /// </summary>
        private string _stringKey;

        /// <summary>
        /// The Acoustic plumbing category id.
        /// </summary>
        private int _acousticPlumbingItemCategory;

        /// <summary>
        /// The string key for the category to display in the UI
        /// </summary>
        private string _categoryStringKey;

        /// <summary>
        /// true if an item of we think the tube should visually be displayed as 'thin'
        /// </summary>
        private bool _isThinTube;

        /// <summary>
        /// true if this item is approved/recommended for integrated repeatable real-ear measurements
        /// </summary>
        private bool _supportsIntegratedRealEarMeasurements;

        /// <summary>
        /// True if this API item is approved for the given pediatric fitting default group
        /// </summary>
        private bool _isPediatricFittingDefaultGroup1;

        /// <summary>
        /// True if this API item is approved for the given pediatric fitting default group
        /// </summary>
        private bool _isPediatricFittingDefaultGroup2;

        /// <summary>
        /// True if this API item is approved for the given pediatric fitting default group
        /// </summary>
        private bool _isPediatricFittingDefaultGroup3;

        /// <summary>
        /// The Acoustic Plumbing Item name
        /// </summary>
        private string _name;

        /// <summary>
        /// The Acoustic Plumbing Item Category name
        /// </summary>
        private string _categoryName;

        /// <summary>
        /// The Acoustic Plumbing Item parameter set XML
        /// </summary>
        private string _parameterSetXml;

        /// <summary>
        /// Initializes a new instance of the <see cref="AcousticPlumbingItem"/> class.
        /// </summary>
        /// <param name="Id">The Id property is read only.</param>
        public AcousticPlumbingItem(int Id)
        {
            // Goes through the Id setter, but no handler can be attached yet, so no event reaches
            // anyone. With Id 0 the setter finds the value unchanged and skips the assignment.
            this.Id = Id;
        }

        /// <summary>
        /// Returns various combined property values
        /// </summary>
        /// <returns>properties names and values as a string like xml</returns>
        public string ErrorString()
        {
            // Diagnostic dump of measurement and occlusion fields only; Id, Name and the keys are
            // left out. Numbers are formatted with the current culture.
            return "ModelMeasurementSet:  " + ModelMeasurementSet + Environment.NewLine +
                    "HasAdrsData:  " + HasAdrsData.ToString() + Environment.NewLine +
                    "AdrsModelMeasurementSet:  " + AdrsModelMeasurementSet + Environment.NewLine +
                    "MdaIndex:  " + MdaIndex + Environment.NewLine +
                    "EarhookAndFilterValue:  " + EarhookAndFilterValue + Environment.NewLine +
                    "OccludedType:  " + OccludedType + Environment.NewLine +
                    "IsOccluded:  " + IsOccluded.ToString() + Environment.NewLine +
                    "IsOpen:  " + IsOpen.ToString() + Environment.NewLine +
                    "IsThinTube:  " + IsThinTube.ToString();
        }

        /// <summary>
        /// Gets the id that the CR uses to reference this AcousticPlumbingItem
        /// </summary>
        public int Id
        {
            get
            {
                return _id;
            }

            // Every setter in this class follows this pattern. It assigns and raises
            // PropertyChanged only when the value differs, so writing the same value again is
            // silent. The string passed must match the property name, or bound listeners miss the
            // change; rename both together.
            set
            {
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        /// <summary>
        /// Gets the description. This translates the numeric ID to a localized string.
        /// </summary>
        public string Description
        {
            get
            {
                return _description;
            }

            // The value is stored as given; nothing here translates it.
            set
            {
                // Strings compare by value, so an equal but distinct string raises no event.
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// Gets the model measurement set.
        /// </summary>
        public int ModelMeasurementSet
        {
            get
            {
                return _modelMeasurementSet;
            }

            set
            {
                if (_modelMeasurementSet != value)
                {
                    _modelMeasurementSet = value;
                    OnPropertyChanged("ModelMeasurementSet");
                }
            }
        }

        /// <summary>
        /// Gets an indicator of whether this item has ADRS data
        /// </summary>
        public bool HasAdrsData
        {
            get
            {
                return _hasAdrsData;
            }

            set
            {
                if (_hasAdrsData != value)
                {
                    _hasAdrsData = value;
                    OnPropertyChanged("HasAdrsData");
                }
            }
        }

        /// <summary>
        /// Gets the model measurement set for ADRS data
        /// </summary>
        public int AdrsModelMeasurementSet
        {
            get
            {
                return _adrsModelMeasurementSet;
            }

            set
            {
                if (_adrsModelMeasurementSet != value)
                {
                    _adrsModelMeasurementSet = value;
                    OnPropertyChanged("AdrsModelMeasurementSet");
                }
            }
        }

        /// <summary>
        /// Gets the MDA index.
        /// </summary>
        public uint MdaIndex
        {
            get
            {
                return _mdaIndex;
            }

            set
            {
                if (_mdaIndex != value)
                {
                    _mdaIndex = value;
                    OnPropertyChanged("MdaIndex");
                }
            }
        }

        /// <summary>
        /// Gets the earhook and filter value.
        /// </summary>
        public int EarhookAndFilterValue
        {
            get
            {
                return _earhookAndFilterValue;
            }

            set
            {
                if (_earhookAndFilterValue != value)
                {
                    _earhookAndFilterValue = value;
                    OnPropertyChanged("EarhookAndFilterValue");
                }
            }
        }

        /// <summary>
        /// Gets the occluded type.
        /// </summary>
        public OccludedType OccludedType
        {
            get
            {
                return _occludedType;
            }

            set
            {
                if (_occludedType != value)
                {
                    _occludedType = value;
                    OnPropertyChanged("OccludedType");
                }
            }
        }

        /// <summary>
        /// Gets AcousticPlumbingConnector (aka connector type).
        /// </summary>
        /// <value>AcousticPlumbingConnector (aka connector type).</value>
        public AcousticPlumbingConnector AcousticPlumbingConnector
        {
            get
            {
                return _connector;
            }

            set
            {
                // AcousticPlumbingConnector takes no part in Equals or GetHashCode.
                if(_connector != value)
                {
                    _connector = value;
                    OnPropertyChanged("AcousticPlumbingConnector");
                }
            }
        }

        /// <summary>
        /// Gets Filename of the icon image to be used for this acoustic item.
        /// The UI determines the actual filename from the data it's given,
        /// so we don't store a specific filename here.
        /// </summary>
        public AcousticPlumbingIconType Icon
        {
            get
            {
                return _icon;
            }

            set
            {
                if(_icon != value)
                {
                    _icon = value;
                    OnPropertyChanged("Icon");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the item is the current fitting's default.
        /// </summary>
        /// <value><c>true</c> if this item is the default for the current fitting;<c>false</c> otherwise.</value>
        public bool IsFittingDefault
        {
            get
            {
                return _isFittingDefault;
            }

            // AcousticPlumbingItems.FittingDefault reads this flag, and so does
            // AcousticPlumbingCategory when deciding its Default.
            set
            {
                if (_isFittingDefault != value)
                {
                    _isFittingDefault = value;
                    OnPropertyChanged("IsFittingDefault");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the item is the current Mfg's default.
        /// The Mfg's default is for a 'typical' patient.
        /// </summary>
        /// <value><c>true</c> if this item is the default for the CR Mfg's; <c>false</c> otherwise.</value>
        public bool IsMfgDefault
        {
            get
            {
                return _isMfgDefault;
            }

            set
            {
                if (_isMfgDefault != value)
                {
                    _isMfgDefault = value;
                    OnPropertyChanged("IsMfgDefault");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this item is the default item for its category.
        /// </summary>
        /// <value><c>true</c> if this item is the default item of the assigned category; otherwise, <c>false</c>.</value>
        public bool IsCategoryDefault
        {
            get
            {
                return _IsCategoryDefault;
            }
            // AcousticPlumbingCategories and AcousticPlumbingCategory read this flag to pick their
            // default category and item.
            set
            {
                if (_IsCategoryDefault != value)
                {
                    _IsCategoryDefault = value;
                    OnPropertyChanged("IsCategoryDefault");
                }
            }
        }

        /// <summary>
        /// Gets an indicator of whether this item occludes the ear canal.
        /// </summary>
        public bool IsOccluded
        {
            get
            {
                return _isOccluded;
            }

            // Drives IsOpen and is independent of OccludedType; setting one does not update the
            // other.
            set
            {
                if (_isOccluded != value)
                {
                    _isOccluded = value;
                    OnPropertyChanged("IsOccluded");
                }
            }
        }

        /// <summary>
        /// Gets the order in which this item should be displayed in the list.
        /// </summary>
        public int DisplayOrder
        {
            get
            {
                return _displayOrder;
            }

            // Stored only; nothing in this class sorts by it.
            set
            {
                if (_displayOrder != value)
                {
                    _displayOrder = value;
                    OnPropertyChanged("DisplayOrder");
                }
            }
        }

        /// <summary>
        /// Gets the string key needed to call the translation dll for the UI elements.
        /// </summary>
        public string StringKey
        {
            get
            {
                return _stringKey;
            }

            set
            {
                if (_stringKey != value)
                {
                    _stringKey = value;
                    OnPropertyChanged("StringKey");
                }
            }
        }

        /// <summary>
        /// Computed on every read from IsThinTube and StringKey, with no backing field. The setters
        /// of those two properties do not announce a TubeSizeString change, and each read calls the
        /// translator.
        /// </summary>
        public string TubeSizeString
        {
            get
            {
                string tubeSizeString;
                if (IsThinTube)
                {
                    // A thin tube shows its own translated StringKey; a null key is formatted to
                    // an empty string first.
                    tubeSizeString = PCTranslator.GetString(string.Format(CultureInfo.InvariantCulture, "{0}", StringKey));
                }
                else
                {
                    // Every item that is not a thin tube gets this same fixed translated size,
                    // whatever its StringKey.
                    tubeSizeString = PCTranslator.GetString("PC_ACOUSTIC_OPTION_TUBE_SIZE_NUMBER_13"); //"13"
                }

                return tubeSizeString;
            }
        }

        /// <summary>
        /// Gets the Acoustic plumbing item category.
        /// </summary>
        public int AcousticPlumbingItemCategory
        {
            get
            {
                return _acousticPlumbingItemCategory;
            }
            set
            {
                if (_acousticPlumbingItemCategory != value)
                {
                    _acousticPlumbingItemCategory = value;
                    OnPropertyChanged("AcousticPlumbingItemCategory");
                }
            }
        }

        /// <summary>
        /// Gets or sets the category string key.
        /// </summary>
        public string CategoryStringKey
        {
            get
            {
                return _categoryStringKey;
            }

            set
            {
                if (_categoryStringKey != value)
                {
                    _categoryStringKey = value;
                    OnPropertyChanged("CategoryStringKey");
                }
            }
        }

        /// <summary>
        /// Gets an indicator of whether this item is thin tube or not
        /// </summary>
        public bool IsThinTube
        {
            get
            {
                return _isThinTube;
            }

            set
            {
                if (_isThinTube != value)
                {
                    _isThinTube = value;
                    OnPropertyChanged("IsThinTube");
                }
            }
        }

        /// <summary>
        /// Gets as an indicator of whether this item is approved/recommended for integrated repeatable real-ear measurements
        /// </summary>
        public bool SupportsIntegratedRealEarMeasurements
        {
            get
            {
                return _supportsIntegratedRealEarMeasurements;
            }

            set
            {
                if (_supportsIntegratedRealEarMeasurements != value)
                {
                    _supportsIntegratedRealEarMeasurements = value;
                    OnPropertyChanged("SupportsIntegratedRealEarMeasurements");
                }
            }
        }

        /// <summary>
        /// True if this API item is approved for this pediatric fitting default group
        /// </summary>
        public bool IsPediatricFittingDefaultGroup1
        {
            get
            {
                return _isPediatricFittingDefaultGroup1;
            }

            set
            {
                if (_isPediatricFittingDefaultGroup1 != value)
                {
                    _isPediatricFittingDefaultGroup1 = value;
                    OnPropertyChanged("IsPediatricFittingDefaultGroup1");
                }
            }
        }

        /// <summary>
        /// True if this API item is approved for this pediatric fitting default group
        /// </summary>
        public bool IsPediatricFittingDefaultGroup2
        {
            get
            {
                return _isPediatricFittingDefaultGroup2;
            }

            set
            {
                if (_isPediatricFittingDefaultGroup2 != value)
                {
                    _isPediatricFittingDefaultGroup2 = value;
                    OnPropertyChanged("IsPediatricFittingDefaultGroup2");
                }
            }
        }

        /// <summary>
        /// True if this API item is approved for this pediatric fitting default group
        /// </summary>
        public bool IsPediatricFittingDefaultGroup3
        {
            get
            {
                return _isPediatricFittingDefaultGroup3;
            }

            set
            {
                if (_isPediatricFittingDefaultGroup3 != value)
                {
                    _isPediatricFittingDefaultGroup3 = value;
                    OnPropertyChanged("IsPediatricFittingDefaultGroup3");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Acoustic Plumbing Item name.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Acoustic Plumbing Item Category name.
        /// </summary>
        public string CategoryName
        {
            get
            {
                return _categoryName;
            }

            set
            {
                if (_categoryName != value)
                {
                    _categoryName = value;
                    OnPropertyChanged("CategoryName");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Acoustic Plumbing Item ParameterSetXml.
        /// </summary>
        public string ParameterSetXml
        {
            get
            {
                return _parameterSetXml;
            }

            // Left out of Equals and GetHashCode, so items that differ only here compare equal.
            set
            {
                if (_parameterSetXml != value)
                {
                    _parameterSetXml = value;
                    OnPropertyChanged("ParameterSetXml");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is open.
        /// </summary>
        /// <value><c>true</c> if this instance is open; otherwise, <c>false</c>.</value>
        public bool IsOpen
        {
            get
            {
                // Follows IsOccluded alone; OccludedType is not consulted.
                return !IsOccluded;
            }
        }

        public bool IsEarhook
        {
            // Every item that is not a thin tube counts as an earhook; there is no third kind
            // here.
            get { return !IsThinTube; }
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            return Name ?? string.Empty;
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
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires an exact type match, so a derived item never equals a base item.
            if (obj.GetType() != typeof(AcousticPlumbingItem))
            {
                return false;
            }

            return Equals((AcousticPlumbingItem)obj);
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="obj"/> parameter; otherwise, false.
        /// </returns>
        /// <param name="obj">An object to compare with this object.</param>
        public bool Equals(AcousticPlumbingItem obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Equality covers every flag, including IsFittingDefault and IsMfgDefault, so flipping
            // a default flag makes the item unequal to a copy taken before. This set of members
            // must match the one hashed below.
            return obj.Id == Id && Equals(obj.Description, Description) && obj.ModelMeasurementSet == ModelMeasurementSet &&
                   obj.HasAdrsData.Equals(HasAdrsData) && obj.AdrsModelMeasurementSet == AdrsModelMeasurementSet &&
                   obj.MdaIndex == MdaIndex && obj.EarhookAndFilterValue == EarhookAndFilterValue && Equals(obj.Icon, Icon) &&
                   obj.IsFittingDefault.Equals(IsFittingDefault) && obj.IsMfgDefault.Equals(IsMfgDefault) && obj.IsCategoryDefault.Equals(IsCategoryDefault) && obj.IsOccluded.Equals(IsOccluded) &&
                   obj.DisplayOrder == DisplayOrder && Equals(obj.StringKey, StringKey) && obj.AcousticPlumbingItemCategory == AcousticPlumbingItemCategory && Equals(obj.CategoryStringKey, CategoryStringKey) &&
                   obj.IsThinTube.Equals(IsThinTube) && Equals(obj.Name, Name) && Equals(obj.CategoryName, CategoryName) && obj.SupportsIntegratedRealEarMeasurements == SupportsIntegratedRealEarMeasurements &&
                   obj.OccludedType == OccludedType && obj.IsPediatricFittingDefaultGroup1 == IsPediatricFittingDefaultGroup1 && obj.IsPediatricFittingDefaultGroup2 == IsPediatricFittingDefaultGroup2 &&
                   obj.IsPediatricFittingDefaultGroup3 == IsPediatricFittingDefaultGroup3;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // unchecked keeps the multiply-and-xor wrapping on overflow. All inputs are settable,
            // so the hash changes whenever any of them is set; do not change an item while it sits
            // in a hash-based collection.
            unchecked
            {
                var result = Id;
                result = (result * 397) ^ (Description != null ? Description.GetHashCode() : 0);
                result = (result * 397) ^ ModelMeasurementSet;
                result = (result * 397) ^ AdrsModelMeasurementSet;
                result = (result * 397) ^ HasAdrsData.GetHashCode();
                result = (result * 397) ^ MdaIndex.GetHashCode();
                result = (result * 397) ^ EarhookAndFilterValue;
                result = (result * 397) ^ Icon.GetHashCode();
                result = (result * 397) ^ AcousticPlumbingItemCategory;
                result = (result * 397) ^ (StringKey != null ? StringKey.GetHashCode() : 0);
                result = (result * 397) ^ DisplayOrder;
                result = (result * 397) ^ IsOccluded.GetHashCode();
                result = (result * 397) ^ IsFittingDefault.GetHashCode();
                result = (result * 397) ^ IsMfgDefault.GetHashCode();
                result = (result * 397) ^ IsCategoryDefault.GetHashCode();
                result = (result * 397) ^ IsThinTube.GetHashCode();
                result = (result * 397) ^ SupportsIntegratedRealEarMeasurements.GetHashCode();
                result = (result*397)^OccludedType.GetHashCode();
                result = (result*397)^IsPediatricFittingDefaultGroup1.GetHashCode();
                result = (result*397)^IsPediatricFittingDefaultGroup2.GetHashCode();
                result = (result*397)^IsPediatricFittingDefaultGroup3.GetHashCode();
                result = (result*397)^(CategoryStringKey!=null?CategoryStringKey.GetHashCode():0);
                result = (result*397)^(CategoryName!=null?CategoryName.GetHashCode():0);
                result = (result*397)^(Name!=null?Name.GetHashCode():0);
                return result;
            }
        }

        /// <summary>
        /// This event fires when a product instance property has changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This method is called by the Set accessor of each property.
        /// </summary>
        /// <param name="propertyName">The name of the property that was changed</param>
        private void OnPropertyChanged(string propertyName)
        {
            // Copying to a local means a subscriber leaving between the null check and the call
            // cannot cause a NullReferenceException.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
