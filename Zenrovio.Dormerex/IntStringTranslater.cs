#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

#endregion

namespace Zenrovio.Dormerex
{
	/// <summary>
	///     IntStringTranslater performs translation between a Enum and its corresponding string value.
	/// </summary>
	/// <remarks>
	///     The purpose of a <b>IntStringTranslater</b> is to perform translation between a Default Enum and its corresponding string value.
	///     The translator uses two generic dictionaries to cache such value sets.
	///     The translator can also be used to retrieve an Enum type/value from a string that was
	///     serialized to that enum.
	///     <para>
	///         The translator only supports when the Enum is based on an interal value of int32.
	///     </para>
	///     <para>
	///         For retrieving a string value from an Enum the <b>IntStringTranslator</b> acts as a named enum parameter,
	///         allowing quick and easy translation of integer values, to user friendly strings.
	///     </para>
	/// </remarks>
	public class IntStringTranslater
	{
		#region Fields

		/// <summary>
		/// Hands out the values given to strings added at run time, starting one above the largest
		/// declared member.
		/// </summary>
		private FreeValues _FreeValues;
		/// <summary>
		/// Serializes AddStringIfNeeded so that two callers adding the same string cannot take two
		/// values or add the key twice.
		/// </summary>
		private readonly object _lock = new object();

		private Type _enumType;

		private IDictionary _intToStringMap;
		private IDictionary _stringToIntMap;

		#endregion

		#region Properties

		/// <summary>
		///     Returns a Map of Enumerated Values to Strings.
		/// </summary>
		public IDictionary EnumToStringMap
		{
			// The live map is returned, so entries added later through AddStringIfNeeded show up
			// to anyone holding it.
			get { return _intToStringMap; }
		}

		/// <summary>
		///     Returns a Map of Strings to Enumerated Values.
		/// </summary>
		public IDictionary StringToEnumMap
		{
			get { return _stringToIntMap; }
		}

		/// <summary>
		/// Private wrapper over _FreeValues; the next free value only ever grows, whatever strings
		/// are added.
		/// </summary>
		private FreeValues FreeValue
		{
			get { return _FreeValues; }
		}

		#endregion

		#region Constructors and Destructor

		/// <summary>
		///     Constructs an IntStringTranslater and initializes the mapping to values.
		/// </summary>
		/// <param name="enumType">
		///     The Enumerated Type that is to be mapped.
		///     This property should only be set once
		/// </param>
		public IntStringTranslater(Type enumType)
		{
			_enumType = enumType;
			// FreeValues reads the enum type lazily, on the first GetNextValue call, and not here.
			_FreeValues = new FreeValues(enumType);

			InitializeMaps();
		}

		#endregion

		#region Methods

		private void InitializeMaps()
		{
			// Only reachable when a null type is passed to the constructor.
			if (_enumType == null)
			{
				throw new Exception("Enumerated type not set before accessing mapping.");
			}

			// Both maps are sized to the member count, since every member is added to each of them
			// once.
			_intToStringMap = new EnumIntDictionary(_enumType, Enum.GetValues(_enumType).Length);
			_stringToIntMap = new Dictionary<string, int>(Enum.GetValues(_enumType).Length);

			// An error part way through is written to the console and thrown on to the caller.
			try
			{
				foreach (Enum item in Enum.GetValues(_enumType))
				{
					if (_intToStringMap.Contains(item)) continue;
					var key = item.ToString();
					// Convert.ToInt32 throws for an enum whose value does not fit in an int, which
					// is why only int-based enums are supported.
					var value = Convert.ToInt32(item, CultureInfo.InvariantCulture);

					_intToStringMap.Add(item, key);
					// Two members sharing one value have the same name from ToString, so the
					// second is skipped above.
					_stringToIntMap.Add(key, value);
				}
			}
			catch (Exception exception)
			{
				Console.WriteLine(exception.ToString());
				throw;
			}
		}

		/// <summary>
		///     Adds a custom mapping between a string and enumeration value.
		/// </summary>
		/// <remarks>
		///     If the value being added does not exist, a new mapping is added to the dictionaries.
		///     <para>
		///         The new mapping is added at the value following the largest value of the enumerated type.
		///     </para>
		/// </remarks>
		/// <param name="newValue">string value to be added to this mapping.</param>
		/// <returns>the enumerated value that has been added or was already mapped.</returns>
		public int AddStringIfNeeded(string newValue)
		{
			int nextValue;
			lock (_lock)
			{
				// A string already mapped keeps its value, so repeated calls with the same text
				// return the same number.
				if (StringToEnumMap.Contains(newValue)) return (int)StringToEnumMap[newValue];

				nextValue = FreeValue.GetNextValue();
				StringToEnumMap.Add(newValue, nextValue);
				// The indexer is used and not Add, so this write cannot throw on a duplicate key.
				EnumToStringMap[nextValue] = newValue;
			}
			return nextValue;
		}

		#endregion
	}


	/// <summary>
	/// Keys are stored as boxed enum values, so a lookup by a plain int has to be turned into the
	/// enum type first.
	/// </summary>
	internal class EnumIntDictionary : Dictionary<object, object>
	{
		#region Constructors and Destructor

		public EnumIntDictionary(Type enumType, int size)
				: base(size)

		{
			_enumType = enumType;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Hides the base Add only for int keys; a call made through IDictionary still reaches the
		/// base Add.
		/// </summary>
		public new void Add(int key, string value)
		{
			base.Add(Enum.ToObject(_enumType, key), value);
		}

		#endregion

		#region Properties

		public new object this[object key]
		{
			get
			{
				// A boxed int never equals a boxed enum of the same value, so it is converted here
				// or the lookup would miss.
				if (key is int)
				{
					return (string)base[Enum.ToObject(_enumType, key)];
				}
				return (string)base[key];
			}
			set
			{
				// Throws InvalidCastException for any key that is not a boxed int, an enum value
				// included.
				var integerKey = (int)key;
				base[integerKey] = value;
			}
		}

		#endregion

		#region Fields

		private Type _enumType;

		#endregion
	}


	/// <summary>
	///     FreeValues keeps track of free (not used) integral values within the realm of an Enumerated based type.
	/// </summary>
	public class FreeValues
	{
		#region Constructors and Destructor

		/// <summary>
		///     Initializes the free values.
		/// </summary>
		/// <param name="enumType">The enumtype to keep track of free values</param>
		public FreeValues(Type enumType)
		{
			_enumType = enumType;
		}

		#endregion

		#region Methods

		#region IValues Members

		/// <summary>
		///     Gets the next value in the sequence
		/// </summary>
		/// <returns>Returns the next value in the sequence</returns>
		public int GetNextValue()
		{
			// The member scan runs once; after that the counter just moves on by one on each call.
			if (_queue == null)
			{
				Initialize();
			}

			// Returns the current value and then advances, so a largest member of 7 hands out 8,
			// then 9, and so on.
			var returnValue = _maxValue;
			_maxValue++;

			return returnValue;
		}

		#endregion IValues Members

		private void Initialize()
		{
			_queue = new Queue<int>();
			var values = Enum.GetValues(_enumType);
			int max;
			// Enum.GetValues on an empty enum gives an empty array, and GetValue then throws.
			int current = max = (int)(values.GetValue(values.GetLowerBound(0)));
			for (var i = values.GetLowerBound(0) + 1; i <= values.GetUpperBound(0); i++)
			{
				// The cast needs the boxed enum value to be int-based; any other underlying type
				// throws here.
				var value = (int)values.GetValue(i);
				while (value > current + 1)
				{
					++current;
				}
				current = value;
				if (value > max)
				{
					max = value;
				}
			}
			// Gaps between members are never reused; numbering always starts one above the largest
			// value.
			_maxValue = max + 1;
		}

		private Type _enumType;

		#endregion

		#region Fields

		private Queue<int> _queue;
		private int _maxValue;

		#endregion
	}
}
