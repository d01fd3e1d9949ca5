using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// A taper is an array of values used to store and display the potential for parameter adjustment.
    /// For example, the Freedom upper and lower limits for frequency low cut are set by tables with 1/3 octaves.
    /// On the other hand, when an advance tubing module is attached, then an innate taper (array of non-standard values) results in the upper and lower limits.
    /// Accordingly, the limits need to be taken from the innate taper so that the location of control of the adjustment is accurate (not under- or over-shooting the desired frequency).
    /// </summary>
    public class Taper : List<double>
    {
        /// <summary>
        /// Contains the input array the taper is based on.
        /// </summary>
        private readonly IEnumerable<double> _inputArray;

        /// <summary>
        /// Occurs when the taper states change.
        /// </summary>
        public event EventHandler EnabledStateChanged;

        /// <summary>
        /// Defines a bad position.
        /// </summary>
        private const int NO_VALUE = -32767;

        /// <summary>
        /// The "enabled" state of each taper value.
        /// </summary>
        private bool[] _taperStates;

        /// <summary>
        /// Constructor that takes in an array of objects (off which the tagger will be laid). 
        /// Allows for reverse as well as equivalent tapers.
        /// </summary>
        /// <param name="inputArray">Array of objects for the taper.</param>
        public Taper(IEnumerable<double> inputArray)
        {
            // null is rejected. An empty sequence is accepted, but FindNearestPositionForValue
            // then throws because it reads this[0].
            if (inputArray == null)
            {
                throw new ArgumentNullException("inputArray");
            }

            // The list is filled once from the sequence. InputArray returns the original sequence
            // itself, and later changes to either are not reflected in the other.
            _inputArray = inputArray;
            AddRange(inputArray);
        }

        /// <summary>
        /// Initializes the state of the enable/disable taper positions
        /// </summary>
        private void InitEnableTaperStates()
        {
            int size = Count;
            _taperStates = new bool[size];
            for (int i = 0; i < size; i++)
            {
                // Sized to Count on first access; entries added to the list later get no state.
                _taperStates[i] = true; // by default all internal positions are enabled
            }
        }

        /// <summary>
        /// Searches the taper for the position nearest to the value.
        /// </summary>
        /// <param name="value"></param>
        /// <returns>The integer that was found, or NO_VALUE (-32767) if nothing was found.</returns>
        private int FindPositionForNegativeTaper(double value)
        {
            double firstGreaterThanValue = NO_VALUE;
            double firstLessThanValue = NO_VALUE;
            // Values at or beyond either end are clamped to the first or last position before any
            // scan.
            int checkedValue = CheckBoundsAndReturn(value);

            if (checkedValue == NO_VALUE)
            {
                int size = this.Count;
                // Scans an ascending taper, returning an exact match at once. Once values on both
                // sides have been seen, the nearer one wins, and a tie rounds away from zero. With
                // {0, 2, 4, 6}, 2.6 gives position 1 and 3 gives position 2; with {-6, -4, -2, 0},
                // -3 gives position 1.
                for (int i = 0; i < size; i++)
                {
                    var indexValue = this[i];
                    if (value == indexValue)
                    {
                        return i;
                    }
                    if (value > this[i])
                    {
                        firstGreaterThanValue = value - this[i];
                    }
                    else
                    {
                        firstLessThanValue = (value - this[i]);
                    }
                    if (firstLessThanValue != NO_VALUE && firstGreaterThanValue != NO_VALUE)
                    {
                        if (Math.Abs(firstGreaterThanValue) == Math.Abs(firstLessThanValue)) // if equal, be sure to round away from zero
                        {
                            if (value > 0)
                            {
                                return i;
                            }
                            else
                            {
                                return i - 1;
                            }
                        }
                        else if (Math.Abs(firstGreaterThanValue) > Math.Abs(firstLessThanValue))
                        {
                            return i;
                        }
                        else
                        {
                            return i - 1;
                        }
                    }
                }
            }
            else
            {
                return checkedValue;
            }

            // Reached only when the scan never sees values on both sides of the request.
            throw new AudiologyException("Your value (" + value + ") was invalid for this taper");
        }

        /// <summary>
        /// Checks the bounds and returns the value if is within the range or not.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <returns>Returns the position value or -32767 (NO_VALUE) if it is not in the range</returns>
        private int CheckBoundsAndReturn(double value)
        {
            // Whatever the direction, a value at or past the first end maps to 0 and at or past
            // the last end to Count - 1. For example, {-10, -5, 0, 5} clamps -12 to 0 and 7 to 3.
            // Values strictly inside return NO_VALUE.
            var firstValue = this[0];
            var lastValue = this[Count - 1];
            if (firstValue < 0 && lastValue > 0)
            {
                if (value <= firstValue)
                {
                    return 0;
                }
                else if (value >= lastValue)
                {
                    return (Count - 1);
                }
            }
            else if (firstValue > 0 && lastValue < 0)
            {
                if (value >= firstValue)
                {
                    return 0;
                }
                else if (value <= lastValue)
                {
                    return (Count - 1);
                }
            }
            else if (firstValue > 0 && lastValue > 0)
            {
                if (firstValue > lastValue)
                {
                    if (value >= firstValue)
                    {
                        return 0;
                    }
                    else if (value <= lastValue)
                    {
                        return (Count - 1);
                    }
                }
                else
                {
                    if (value <= firstValue)
                    {
                        return 0;
                    }
                    else if (value >= lastValue)
                    {
                        return (Count - 1);
                    }
                }
            }
            else if (firstValue < lastValue)
            {
                if (value <= firstValue)
                {
                    return 0;
                }
                else if (value >= lastValue)
                {
                    return (Count - 1);
                }
            }
            else
            {
                if (value >= firstValue)
                {
                    return 0;
                }
                else if (value <= lastValue)
                {
                    return (Count - 1);
                }
            }

            return NO_VALUE;
        }

        /// <summary>
        /// Finds the position for positive taper.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The closest positive pout</returns>
        /// <exception cref="Zenrovio.Hia.Audiology.Instrument.AudiologyException">Your value was invalid for this taper</exception>
        private int FindPositionForPositiveTaper(double value)
        {
            double firstValue = NO_VALUE;
            double secondValue = NO_VALUE;
            int checkedValue = CheckBoundsAndReturn(value);

            if (checkedValue == NO_VALUE)
            {
                int size = Count;
                // Scans a descending taper the same way, with ties again going away from zero: {6,
                // 4, 2, 0} maps 2.6 to position 2 and 3 to position 1.
                for (int i = 0; i < size; i++)
                {
                    // this is a big if/else if statement,
                    // DO NOT CHANGE!
                    if (this[i] == value)
                    {
                        return i;
                    }
                    if (value < this[i])
                    {
                        firstValue = (value - this[i]);
                    }
                    else
                    {
                        secondValue = (value - this[i]);
                    }
                    if (secondValue != NO_VALUE && firstValue != NO_VALUE)
                    {
                        if (Math.Abs(firstValue) == Math.Abs(secondValue)) // if equal, be sure to round away from zero
                        {
                            if (value > 0)
                            {
                                return i - 1;
                            }
                            else
                            {
                                return i;
                            }
                        }
                        else if (Math.Abs(firstValue) > Math.Abs(secondValue))
                        {
                            return i;
                        }
                        else
                        {
                            return i - 1;
                        }
                    }
                }
            }
            else
            {
                return checkedValue;
            }

            throw new AudiologyException("Your value was invalid for this taper");
        }

        /// <summary>
        /// Determines whether the taper states are enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [taper states enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool[] EnabledStates
        {
            get
            {
                if (_taperStates == null)
                {
                    InitEnableTaperStates();
                }

                return _taperStates;
            }
            set
            {
                if (_taperStates == null)
                {
                    InitEnableTaperStates();
                }

                // Replacement happens, and the event fires, only when the length or any entry
                // differs. A longer array makes CopyTo throw, a shorter one overwrites only the
                // leading entries, and null throws.
                bool lengthsAreEqual = (value.Length == _taperStates.Length);

                for (int i = 0; i < value.Length && lengthsAreEqual; i++)
                {// Check if the values are all the same as what was originally going into it.
                    lengthsAreEqual = (value[i] == _taperStates[i]);
                }

                if (!lengthsAreEqual)
                {
                    value.CopyTo(_taperStates, 0);
                    if (EnabledStateChanged != null)
                    {
                        EnabledStateChanged(this, EventArgs.Empty); // Raise the event to notify the subscribers that our list of values has been changed
                    }
                }
            }
        }

        /// <summary>
        /// Gets the input array the taper was based on.
        /// </summary>
        public IEnumerable<double> InputArray
        {
            get
            {
                return _inputArray;
            }
        }

        /// <summary>
        /// Finds the nearest position for the passed value.
        /// </summary>
        /// <param name="value">Value contained in the taper.</param>
        /// <returns>The position of the value.</returns>
        public int FindNearestPositionForValue(double value)
        {
            // Direction is decided from the first two values; a one-entry taper is compared with
            // 0. An empty taper throws ArgumentOutOfRangeException.
            double firstOutputCurveValue = this[0];
            double secondOutputCurveValue = Count > 1 ? this[1] : 0;

            // Note: The lower the position value is in the aid, the lower the frequency for the change.
            // The position value moves up.
            if (firstOutputCurveValue < secondOutputCurveValue)
            {
                return FindPositionForNegativeTaper(value); // The first value is lower, so call the negative taper
            }

            return FindPositionForPositiveTaper(value);
        }

        /// <summary>
        /// Finds the position for the passed value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="defaultPosition">The default position.</param>
        /// <returns>The position of the value in the taper</returns>
        public int FindPositionForValue(double value, int defaultPosition = 0)
        {
            // Exact equality only; values between entries fall back to defaultPosition.
            int position = FindIndex(v => v == value);

            if (position == -1)
            {
                return defaultPosition;
            }
            else
            {
                return position;
            }
        }
    }
}
