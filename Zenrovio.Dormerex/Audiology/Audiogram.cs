using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Globalization;
using Zenrovio.Framework;

namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// 
    /// A container class which holds an Audiogram Model.
    /// The model contains 
    ///  - ATL
    ///  - UCL
    ///  - In Situ UCL
    ///  - Bone Conduction Threshold
    /// 
    /// </summary>
    public class Audiogram
    {
        #region Constants

        /// <summary>
        /// Maximum level allowed for an aidiogram value in the ATL, UCL, or InSituUCL curves. Other Audiogram
        /// values that are outside of this range will be clipped to fit in this range.
        /// </summary>
        public const int MAX_AUDIOGRAM_LEVEL_VALUE = 130;

        /// <summary>
        /// Minimum level allowed for an aidiogram value in the ATL, UCL, or InSituUCL curves. Other Audiogram
        /// values that are outside of this range will be clipped to fit in this range.
        /// </summary>
        public const int MIN_AUDIOGRAM_LEVEL_VALUE = -10;

        /// <summary>
        /// There are a few different levels to use to indicate a person isn't hearing a specific audiogram frequency.
        /// No response point can be in any one of the curves for an audiogram. The others of the 3 curves are the 
        /// ATL curve (used for hearing instruments), the UCL curve (used for comfortable levels), and the InSituUCL curve.
        /// </summary>
        public const int NoResponsePointValue = 125;

        /// <summary>
        /// This value caps the result of RoundToNearestHL, while the clipping range itself goes up
        /// to 130.
        /// </summary>
        public const int DEAFNESS_VALUE = 120;

        #endregion // Constants

        #region Fields

        // AudiogramCurve (A synonym of SortedList<int, double>)
        private AudiogramCurve m_ATLCurve_Right;
        private AudiogramCurve m_ATLCurve_Left;
        private AudiogramCurve m_UCLCurve_Right;
        private AudiogramCurve m_UCLCurve_Left;
        private AudiogramCurve m_InSituUCLCurve_Right;
        private AudiogramCurve m_InSituUCLCurve_Left;
        private AudiogramCurve m_BoneThresholdCurve_Right;
        private AudiogramCurve m_BoneThresholdCurve_Left;

        /// <summary>
        /// DeserializeData rejects tables whose stored version is below 1.
        /// </summary>
        private const int SERIALIZATION_VERSION = 1;

        /// <summary>
        /// These limits are the dB bounds that each band's average left-right difference must not
        /// exceed in AreAudiogramsSimilar.
        /// </summary>
        private const int Low_Limit = 5;
        private const int Mid_Limit = 5;
        private const int High_Limit = 5;
        #endregion // Fields

        #region Constructors

        /// <summary>
        /// The Audiogram Object is created with empty Audiogram Curves.
        /// </summary>
        public Audiogram()
        {
            // Every curve starts empty and non-null, so the getters never return null for Left or
            // Right.
            m_ATLCurve_Right = new AudiogramCurve();
            m_ATLCurve_Left = new AudiogramCurve();
            m_UCLCurve_Right = new AudiogramCurve();
            m_UCLCurve_Left = new AudiogramCurve();
            m_InSituUCLCurve_Right = new AudiogramCurve();
            m_InSituUCLCurve_Left = new AudiogramCurve();
            m_BoneThresholdCurve_Right = new AudiogramCurve();
            m_BoneThresholdCurve_Left = new AudiogramCurve();
        }

        #endregion // Constructors

        #region Methods

        /// <summary>
        /// Add an Audiogram Curve to this Audiogram.
        /// This method can NOT use a fitting formula of FittingFormula.NotSelected.
        /// </summary>
        /// <param name="side">Side this curves in associated with.</param>
        /// <param name="curve">An Audiogram curve.  If you wish to clear all audiogram data for a specific petType,
        /// then pass in a completely new Audiogram Curve (which should not have any values/points).</param>
        /// <param name="fittingFormula">The fitting formula used to see if the audiogram curve is a bone conduction or not.</param>
        public void SetATLOrBoneThresholdCurve(Side side, AudiogramCurve curve, FittingFormula fittingFormula)
        {
            // Null is rejected before routing so both target setters see the same argument check.
            if (curve == null)
                throw new System.ArgumentNullException("curve");

            // Formulas that use bone-conduction points store into the bone-threshold curve. All
            // others store into the ATL curve.
            if (fittingFormula.UsesBoneConductionAudiogramPoints())
                this.SetBoneThresholdCurve(side, curve);
            else
                this.SetATLCurve(side, curve);
        }

        /// <summary>
        /// Get an Audiogram curve from this Audiogram.
        /// This method can NOT use a fitting formula of FittingFormula.NotSelected.
        /// </summary>
        /// <param name="side">Side this curves in associated with.</param>
        /// <param name="fittingFormula">The fitting formula used to see if the audiogram curve is a bone conduction or not.</param>
        /// <returns>An Audiogram curve, it will not be null unless the side is out of range.</returns>
        public AudiogramCurve GetATLOrBoneThresholdCurve(Side side, FittingFormula fittingFormula)
        {
            if (fittingFormula.UsesBoneConductionAudiogramPoints())
                return this.GetBoneThresholdCurve(side);
            else
                return this.GetATLCurve(side);
        }

        /// <summary>
        /// Get an Audiogram curve from this Audiogram.
        /// </summary>
        /// <param name="side">Side this curves in associated with.</param>
        /// <returns>An Audiogram curve, it will not be null unless the side is out of range.</returns>
        public AudiogramCurve GetATLCurve(Side side)
        {
            // Any side other than Right or Left throws instead of returning null.
            if (side == Side.Right)
                return m_ATLCurve_Right;
            else if (side == Side.Left)
                return m_ATLCurve_Left;
            else
                throw new AudiologyException(
                    String.Format(CultureInfo.CurrentCulture, "An Audiogram does not hold curves for the side of {0}.", side));
        }

        /// <summary>
        /// Get an Audiogram curve from this Audiogram.
        /// </summary>
        /// <param name="side">Side this curves in associated with.</param>
        /// <returns>An Audiogram curve, it will not be null unless the side is out of range.</returns>
        public AudiogramCurve GetUCLCurve(Side side)
        {
            if (side == Side.Right)
                return m_UCLCurve_Right;
            else if (side == Side.Left)
                return m_UCLCurve_Left;
            else
                throw new AudiologyException(
                    String.Format(CultureInfo.CurrentCulture, "An Audiogram does not hold curves for the side of {0}.", side));
        }

        /// <summary>
        /// Get an Audiogram curve from this Audiogram.
        /// </summary>
        /// <param name="side">Side this curves in associated with.</param>
        /// <returns>An Audiogram curve, it will not be null unless the side is out of range.</returns>
        public AudiogramCurve GetInSituUCLCurve(Side side)
        {
            if (side == Side.Right)
                return m_InSituUCLCurve_Right;
            else if (side == Side.Left)
                return m_InSituUCLCurve_Left;
            else
                throw new AudiologyException(
                    String.Format(CultureInfo.CurrentCulture, "An Audiogram does not hold curves for the side of {0}.", side));
        }

        /// <summary>
        /// Get the Bone Threshold Audiogram Curve for one side.
        /// </summary>
        /// <param name="side">Side this curve is associated with.</param>
        /// <returns>The curve, could be null if no values have been entered yet for a specific petType.</returns>
        public AudiogramCurve GetBoneThresholdCurve(Side side)
        {
            if (side == Side.Right)
                return m_BoneThresholdCurve_Right;
            else if (side == Side.Left)
                return m_BoneThresholdCurve_Left;
            else
                throw new AudiologyException(
                    String.Format(CultureInfo.CurrentCulture, "An Audiogram does not hold curves for the side of {0}.", side));
        }

        /// <summary>
        /// Add an Audiogram Curve to this Audiogram.
        /// </summary>
        /// <param name="side">Side this curves in associated with.</param>
        /// <param name="ATLCurve">An Audiogram curve.  If you wish to clear all audiogram data for a specific petType,
        /// then pass in a completely new Audiogram Curve (which should not have any values/points).</param>
        public void SetATLCurve(Side side, AudiogramCurve ATLCurve)
        {
            if (ATLCurve == null)
                throw new System.ArgumentNullException("ATLCurve");

            // The curve's points are clipped in place before being stored. The caller's object is
            // altered and then held by reference, not copied.
            LimitThresholdInput(ATLCurve);

            if (side == Side.Right)
                m_ATLCurve_Right = ATLCurve;
            else if (side == Side.Left)
                m_ATLCurve_Left = ATLCurve;
            else
                throw new AudiologyException(
                    String.Format(CultureInfo.CurrentCulture, "An Audiogram does not hold curves for the side of {0}.", side));
        }

        /// <summary>
        /// Add an Audiogram Curve to this Audiogram.
        /// </summary>
        /// <param name="side">Side this curves in associated with.</param>
        /// <param name="UCLCurve">An Audiogram curve.  If you wish to clear all audiogram data for a specific petType,
        /// then pass in a completely new Audiogram Curve (which should not have any values/points).</param>
        public void SetUCLCurve(Side side, AudiogramCurve UCLCurve)
        {
            if (UCLCurve == null)
                throw new System.ArgumentNullException("UCLCurve");

            LimitThresholdInput(UCLCurve);

            if (side == Side.Right)
                m_UCLCurve_Right = UCLCurve;
            else if (side == Side.Left)
                m_UCLCurve_Left = UCLCurve;
            else
                throw new AudiologyException(
                    String.Format(CultureInfo.CurrentCulture, "An Audiogram does not hold curves for the side of {0}.", side));
        }

        /// <summary>
        /// Add an Audiogram Curve to this Audiogram.
        /// </summary>
        /// <param name="side">Side this curves in associated with.</param>
        /// <param name="InSituUCLCurve">An Audiogram curve.  If you wish to clear all audiogram data for a specific petType,
        /// then pass in a completely new Audiogram Curve (which should not have any values/points).</param>
        public void SetInSituUCLCurve(Side side, AudiogramCurve InSituUCLCurve)
        {
            if (InSituUCLCurve == null)
                throw new System.ArgumentNullException("InSituUCLCurve");

            LimitThresholdInput(InSituUCLCurve);

            if (side == Side.Right)
                m_InSituUCLCurve_Right = InSituUCLCurve;
            else if (side == Side.Left)
                m_InSituUCLCurve_Left = InSituUCLCurve;
            else
                throw new AudiologyException(
                    String.Format(CultureInfo.CurrentCulture, "An Audiogram does not hold curves for the side of {0}.", side));
        }

        /// <summary>
        /// Associate a Bone Threshold Audiogram Curve for one side.
        /// </summary>
        /// <param name="side">The Bone Threshold Audiogram Curve for this side.</param>
        /// <param name="BoneThresholdCurve">The Bone Threshold Audiogram Curve.</param>
        public void SetBoneThresholdCurve(Side side, AudiogramCurve BoneThresholdCurve)
        {
            if (BoneThresholdCurve == null)
                throw new System.ArgumentNullException("BoneThresholdCurve");

            LimitThresholdInput(BoneThresholdCurve);

            if (side == Side.Right)
                m_BoneThresholdCurve_Right = BoneThresholdCurve;
            else if (side == Side.Left)
                m_BoneThresholdCurve_Left = BoneThresholdCurve;
            else
                throw new AudiologyException(
                    String.Format(CultureInfo.CurrentCulture, "An Audiogram does not hold curves for the side of {0}.", side));
        }

        /// <summary>
        /// A Helper method, Clips Audiogram values between Min and Max, values outside the range are clipped.
        /// </summary>
        /// <param name="curve">The curve to limit</param>
        private static void LimitThresholdInput(AudiogramCurve curve)
        {
            // A null curve is skipped silently. The public setters reject null before calling
            // this.
            if (curve != null)
            {
                foreach (int frequency in curve.Keys)
                {
                    // Only point values change during the key loop, never the key set, so
                    // enumerating Keys stays valid.
                    if (curve[frequency].Value > MAX_AUDIOGRAM_LEVEL_VALUE)
                        curve[frequency].Value = MAX_AUDIOGRAM_LEVEL_VALUE;
                    else if (curve[frequency].Value < MIN_AUDIOGRAM_LEVEL_VALUE)
                        curve[frequency].Value = MIN_AUDIOGRAM_LEVEL_VALUE;
                }
            }
        }

        /// <summary>
        /// Helps set up information for an In-Situ test.
        /// </summary>
        /// <param name="ATLCurve">An ATL curve to convert to a regular curve</param>
        /// <returns>A curve holding ATL info.</returns>
        public static Curve TranslateATLCurve(AudiogramCurve ATLCurve)
        {
            // All points are copied whatever their type, so NoResponse and Estimated values pass
            // through as plain numbers.
            Curve outputCurve = new Curve(ATLCurve.Count);
            foreach (int frequency in ATLCurve.Keys)
            {
                double value = ATLCurve[frequency].Value;
                outputCurve.Add(frequency, value);
            }
            return outputCurve;
        }

        /// <summary>
        /// Helper method to take an regual curve and convert it to an ATL Curve type.
        /// </summary>
        /// <param name="ATLCurve">the source ATL Curve</param>
        /// <returns>The converted ATL Curve.</returns>
        public static AudiogramCurve TranslateATLCurve(Curve ATLCurve)
        {
            AudiogramCurve outputCurve = new AudiogramCurve(ATLCurve.Count);
            foreach (int frequency in ATLCurve.Keys)
            {
                double value = ATLCurve[frequency];
                AudiogramPointType pointType = AudiogramPointType.Normal;
                // Exact equality with 125 marks a NoResponse point. Any other value, including
                // 124.9, stays Normal.
                if (value == NoResponsePointValue)
                {
                    pointType = AudiogramPointType.NoResponse;
                }

                outputCurve.Add(frequency, new AudiogramPoint(value, pointType));
            }

            return outputCurve;
        }

        /// <summary>
        /// Takes BCL AudiogramCurve values and converts them into Curve values.
        /// </summary>
        /// <param name="BoneThresholdCurve">The audiogram curve </param>
        /// <returns>The equivalent Curve values.</returns>
        public static Curve TranslateBoneThresholdCurve(AudiogramCurve BoneThresholdCurve)
        {
            Curve outputCurve = new Curve(BoneThresholdCurve.Count);

            foreach (int iFrequency in BoneThresholdCurve.Keys)
            {
                // Only Normal points are kept, so the output can have fewer frequencies than the
                // input.
                if (BoneThresholdCurve[iFrequency].AudiogramPointType == AudiogramPointType.Normal)
                    outputCurve.Add(iFrequency, BoneThresholdCurve[iFrequency].Value);
            }

            return outputCurve;
        }

        /// <summary>
        /// A helper method that takes a UCL type audiogram curve and converts it
        /// into a normal curve
        /// </summary>
        /// <param name="UCLCurve">The curve that holds the patient's UCL levels</param>
        /// <returns>An equivalent curve holding UCL values.</returns>
        public static Curve TranslateUCLCurve(AudiogramCurve UCLCurve)
        {
            return TranslateCurve(UCLCurve);
        }

        /// <summary>
        /// A helper method that takes an In Situ UCL type audiogram curve and converts it
        /// into a normal curve
        /// </summary>
        /// <param name="InSituUCLCurve">The curve that holds the patient's In Situ UCL levels</param>
        /// <returns>An equivalent curve holding In Situ UCL values.</returns>
        public static Curve TranslateInSituUCLCurve(AudiogramCurve InSituUCLCurve)
        {
            return TranslateCurve(InSituUCLCurve);
        }

        /// <summary>
        /// Take an AudiogramCurve and convert it (very plain) into a Curve
        /// </summary>
        /// <param name="audiogramCurve">The AduiogramCurve to convert</param>
        /// <returns>A converted curve</returns>
        private static Curve TranslateCurve(AudiogramCurve audiogramCurve)
        {
            // Values are copied regardless of point type, unlike the bone-threshold translation.
            Curve translationCurve = new Curve(audiogramCurve.Count);
            foreach (int frequency in audiogramCurve.Keys)
            {
                translationCurve.Add(frequency, audiogramCurve[frequency].Value);
            }

            return translationCurve;
        }

        /// <summary>
        /// Write the Audiogram contents into a DataSet.
        /// </summary>
        /// <param name="serializableData">Empty dataset to have data added to it.</param>
        public void SerializeState(DataSet serializableData)
        {
            PrepareForSerialization(serializableData);
        }

        /// <summary>
        /// Write the Audiogram contents, except estimated points, into a DataSet.
        /// </summary>
        /// <param name="serializableData">Empty dataset to have data added to it.</param>
        public void SerializeStateWithoutEstimatedThresholds(DataSet serializableData)
        {
            PrepareForSerialization(serializableData, false);
        }

        /// <summary>
        /// Create (or overwrite) a file and serialize Audiogram information to that file.
        /// This method assumes this Audiogram has not been serialized to this file before.
        /// </summary>
        /// <param name="stream">A stream to write the Audiogram to.</param>
        /// <param name="writeSchema">A flag that when true will create a mirror DataSet holding the correct schema for
        /// future deserializing of this data.</param>
        public void SerializeState(System.IO.Stream stream, bool writeSchema)
        {
            DataSet dataSet = new DataSet();
            this.PrepareForSerialization(dataSet);

            if (writeSchema)
                dataSet.WriteXml(stream, XmlWriteMode.WriteSchema);
            else
                dataSet.WriteXml(stream, XmlWriteMode.IgnoreSchema);
        }

        /// <summary>
        /// Create (or overwrite) a file and serialize Audiogram information to that file.
        /// This method assumes this Audiogram has not been serialized to this file before.
        /// </summary>
        /// <param name="fileName">File to write this Audiogram to.</param>
        /// <param name="writeSchema">A flag that when true will create a mirror DataSet holding the correct schema for
        /// future deserializing of this data.</param>
        public void SerializeState(string fileName, bool writeSchema)
        {
            DataSet dataSet = new DataSet();
            this.PrepareForSerialization(dataSet);

            if (writeSchema)
                dataSet.WriteXml(fileName, XmlWriteMode.WriteSchema);
            else
                dataSet.WriteXml(fileName, XmlWriteMode.IgnoreSchema);
        }

        /// <summary>
        /// Fills an Audiogram DataTable in the DataSet with all the content of the audiogram.
        /// </summary>
        /// <param name="serializableData">An empty DataSet</param>
        private void PrepareForSerialization(DataSet serializableData, bool serializeEstimatedPoints = true)
        {
            // An existing table is reused and rows are only appended. Serializing twice into one
            // DataSet duplicates rows, and on load the later duplicate wins.
            if (!serializableData.Tables.Contains("Audiogram"))
            {
                DataTable table = new DataTable("Audiogram");
                // The invariant locale keeps number handling in the table independent of the
                // device culture.
                table.Locale = CultureInfo.InvariantCulture;
                table.Columns.Add("Side", System.Type.GetType("System.String"));
                table.Columns.Add("Curve", System.Type.GetType("System.String"));
                table.Columns.Add("Key", System.Type.GetType("System.Int32"));
                table.Columns.Add("Value", System.Type.GetType("System.Double"));
                table.Columns.Add("AudiogramPointType", System.Type.GetType("System.String"));
                // The version stored here is the one DeserializeData checks.
                table.ExtendedProperties.Add("SerializationVersion", SERIALIZATION_VERSION);
                serializableData.Tables.Add(table);
            }

            // Keys are copied out in the SortedList's ascending order, so rows are written per
            // curve from low to high frequency.
            int[] keys1 = new int[m_ATLCurve_Left.Keys.Count];
            int[] keys2 = new int[m_UCLCurve_Left.Keys.Count];
            int[] keys3 = new int[m_BoneThresholdCurve_Left.Keys.Count];
            int[] keys4 = new int[m_InSituUCLCurve_Left.Keys.Count];
            int[] keys5 = new int[m_ATLCurve_Right.Keys.Count];
            int[] keys6 = new int[m_UCLCurve_Right.Keys.Count];
            int[] keys7 = new int[m_BoneThresholdCurve_Right.Keys.Count];
            int[] keys8 = new int[m_InSituUCLCurve_Right.Keys.Count];

            m_ATLCurve_Left.Keys.CopyTo(keys1, 0);
            m_UCLCurve_Left.Keys.CopyTo(keys2, 0);
            m_BoneThresholdCurve_Left.Keys.CopyTo(keys3, 0);
            m_InSituUCLCurve_Left.Keys.CopyTo(keys4, 0);
            m_ATLCurve_Right.Keys.CopyTo(keys5, 0);
            m_UCLCurve_Right.Keys.CopyTo(keys6, 0);
            m_BoneThresholdCurve_Right.Keys.CopyTo(keys7, 0);
            m_InSituUCLCurve_Right.Keys.CopyTo(keys8, 0);

            // Left curves are written before right curves, each in the order ATL, UCL, bone
            // threshold, in-situ UCL.
            AddCurveToDataTable(Side.Left, "ATLCurve", m_ATLCurve_Left, serializableData, "Audiogram", keys1, serializeEstimatedPoints);
            AddCurveToDataTable(Side.Left, "UCLCurve", m_UCLCurve_Left, serializableData, "Audiogram", keys2, serializeEstimatedPoints);
            AddCurveToDataTable(Side.Left, "BoneThresholdCurve", m_BoneThresholdCurve_Left, serializableData, "Audiogram", keys3, serializeEstimatedPoints);
            AddCurveToDataTable(Side.Left, "InSituUCLCurve", m_InSituUCLCurve_Left, serializableData, "Audiogram", keys4, serializeEstimatedPoints);

            AddCurveToDataTable(Side.Right, "ATLCurve", m_ATLCurve_Right, serializableData, "Audiogram", keys5, serializeEstimatedPoints);
            AddCurveToDataTable(Side.Right, "UCLCurve", m_UCLCurve_Right, serializableData, "Audiogram", keys6, serializeEstimatedPoints);
            AddCurveToDataTable(Side.Right, "BoneThresholdCurve", m_BoneThresholdCurve_Right, serializableData, "Audiogram", keys7, serializeEstimatedPoints);
            AddCurveToDataTable(Side.Right, "InSituUCLCurve", m_InSituUCLCurve_Right, serializableData, "Audiogram", keys8, serializeEstimatedPoints);
        }

        /// <summary>
        /// Serializes the curve data (by side and curve name) consisting of the frequency (Key) and double (Value) to a DataTable inside a DataSet.
        /// </summary>
        private static void AddCurveToDataTable(Side side, string curveName, IDictionary<int, AudiogramPoint> curve, DataSet dataSet, string dataTableName, int[] curveKeys, bool serializeEstimatedPoints)
        {
            for (int i = 0; i < curveKeys.Length; i++)
            {
                AudiogramPointType audiogramPointType = curve[curveKeys[i]].AudiogramPointType;
                // Estimated points are dropped only when the flag is false. Normal and NoResponse
                // points are always written.
                if (serializeEstimatedPoints || audiogramPointType != AudiogramPointType.Estimated)
                {
                    DataRow dr = dataSet.Tables[dataTableName].NewRow();

                    // The Side enum goes into a string column, so its name is stored. That is what
                    // the Select filters in DeserializeData match.
                    dr["Side"] = side;
                    dr["Curve"] = curveName;
                    dr["Key"] = curveKeys[i];
                    dr["Value"] = curve[curveKeys[i]].Value;
                    dr["AudiogramPointType"] = audiogramPointType.ToString();

                    dataSet.Tables[dataTableName].Rows.Add(dr);
                }
            }
        }

        /// <summary>
        /// Used to restore a previous Audiogram state.  Restoring an Audiogram state will
        /// rebuild the Audiogram Object with what was saved to a specific Stream.  
        /// Use SerializeState() to serialize to a compatible Xml Data Set.
        /// This method does not need to know how many tests or sides exist that are held by
        /// the Audiogram.
        /// </summary>
        /// <returns>The Audiogram that was built from the serialized file.</returns>
        public static Audiogram DeserializeState(Stream stream, string audiogramTableName)
        {
            DataSet dsSerializedData = new DataSet();
            dsSerializedData.Locale = CultureInfo.InvariantCulture;
            // ReadSchema takes column types from the inline schema. XML written with IgnoreSchema
            // has no types, so the casts in CreateAudiogramPoint cannot rely on them.
            dsSerializedData.ReadXml(stream, XmlReadMode.ReadSchema);

            if (!dsSerializedData.Tables.Contains(audiogramTableName))
            {
                throw new AudiologyException("Unable to deserialize the Audiogram data.  The provided table name does not exist.");
            }

            return DeserializeData(dsSerializedData.Tables[audiogramTableName]);
        }

        /// <summary>
        /// Used to restore a previous Audiogram state.  Restoring an Audiogram state will
        /// rebuild the Audiogram Object with what was saved to a specific file.  Use SerializeState() to 
        /// serialize to a compatible Xml Data Set. 
        /// This method does not need to know how many tests or sides exist that are held by 
        /// the Audiogram. 
        /// </summary>
        /// <param name="fileName">Session File for fitting.</param>
        /// <param name="audiogramTableName">The name of the audiogram table in the file.</param>
        /// <returns>The Audiogram that was built from the serialized file.</returns>
        public static Audiogram DeserializeState(string fileName, string audiogramTableName)
        {
            DataSet dsSerializedData = new DataSet();
            dsSerializedData.Locale = CultureInfo.InvariantCulture;
            dsSerializedData.ReadXml(fileName, XmlReadMode.ReadSchema);

            if (!dsSerializedData.Tables.Contains(audiogramTableName))
            {
                throw new AudiologyException("Unable to deserialize the Audiogram data.  The provided table name does not exist.");
            }

            return DeserializeData(dsSerializedData.Tables[audiogramTableName]);
        }

        /// <summary>
        /// Used to restore a previous Audiogram state.  Allows for the deserialization from an incomplete
        /// data set with just an audiogram table
        /// </summary>
        /// <param name="dsSerializedData">The table containing the serialized audiogram</param>
        /// <param name="audiogramTableName">The name of the audiogram table in the data set</param>
        /// <returns>The Audiogram that was built from the serialized data set.</returns>
        public static Audiogram DeserializeState(DataSet dsSerializedData, string audiogramTableName)
        {
            // A null name falls back to "Audiogram", the name PrepareForSerialization uses.
            if (audiogramTableName == null)
            {
                audiogramTableName = "Audiogram";
            }

            if (!dsSerializedData.Tables.Contains(audiogramTableName))
            {
                throw new AudiologyException("Unable to deserialize the Audiogram data.  The provided table name does not exist.");
            }

            return DeserializeData(dsSerializedData.Tables[audiogramTableName]);
        }

        /// <summary>
        /// Deserialize the audiogram data from its serialized form in a DataTable
        /// </summary>
        /// <param name="dtAudiogramData">The table containing the seriailzed audiogram data.</param>
        /// <returns>The deserialized Audiogram</returns>
        private static Audiogram DeserializeData(DataTable dtAudiogramData)
        {
            Audiogram audiogram = new Audiogram();
            AudiogramCurve atlLeft = new AudiogramCurve();
            AudiogramCurve uclLeft = new AudiogramCurve();
            AudiogramCurve boneThresholdLeft = new AudiogramCurve();
            AudiogramCurve inSituUCLLeft = new AudiogramCurve();
            AudiogramCurve atlRight = new AudiogramCurve();
            AudiogramCurve uclRight = new AudiogramCurve();
            AudiogramCurve boneThresholdRight = new AudiogramCurve();
            AudiogramCurve inSituUCLRight = new AudiogramCurve();

            // A table without the SerializationVersion property converts to 0 and is rejected
            // here, as is any value below 1.
            if (Convert.ToInt32(dtAudiogramData.ExtendedProperties["SerializationVersion"], CultureInfo.InvariantCulture) < 1)
            {
                throw new AudiologyException("This session was saved using a newer version of code than what you have installed.  " +
                    "You must upgrade your software to load this session. " + SERIALIZATION_VERSION);
            }

            // AudiogramPointType is not required because tables without it are still read.
            // CreateAudiogramPoint then infers the point type.
            if (!dtAudiogramData.Columns.Contains("Side") || !dtAudiogramData.Columns.Contains("Curve") ||
                !dtAudiogramData.Columns.Contains("Key") || !dtAudiogramData.Columns.Contains("Value"))
            {
                throw new AudiologyException("Unable to deserialize the provided Audiogram data.  The provided Data Table does not contain the required columns");
            }

            // Rows are matched by the side names written by AddCurveToDataTable. Rows with any
            // other Side text are ignored.
            foreach (DataRow dr in dtAudiogramData.Select("Side='Left'"))
            {
                // A row whose Curve name matches none of the four names falls through and is
                // dropped.
                string curve = (string)dr["Curve"];
                AudiogramPoint audiogramPoint = CreateAudiogramPoint(dtAudiogramData, dr, curve);

                if (curve == "ATLCurve")
                {
                    // A repeated frequency within one curve overwrites the earlier row, so the
                    // last row read wins.
                    atlLeft[(int)dr["Key"]] = audiogramPoint;
                    continue;
                }
                else if (curve == "UCLCurve")
                {
                    uclLeft[(int)dr["Key"]] = audiogramPoint;
                    continue;
                }
                else if (curve == "BoneThresholdCurve")
                {
                    boneThresholdLeft[(int)dr["Key"]] = audiogramPoint;
                    continue;
                }
                else if (curve == "InSituUCLCurve")
                {
                    inSituUCLLeft[(int)dr["Key"]] = audiogramPoint;
                    continue;
                }
            }

            foreach (DataRow dr in dtAudiogramData.Select("Side='Right'"))
            {
                string curve = (string)dr["Curve"];
                AudiogramPoint audiogramPoint = CreateAudiogramPoint(dtAudiogramData, dr, curve);

                if (curve == "ATLCurve")
                {
                    atlRight[(int)dr["Key"]] = audiogramPoint;
                    continue;
                }
                else if (curve == "UCLCurve")
                {
                    uclRight[(int)dr["Key"]] = audiogramPoint;
                    continue;
                }
                else if (curve == "BoneThresholdCurve")
                {
                    boneThresholdRight[(int)dr["Key"]] = audiogramPoint;
                    continue;
                }
                else if (curve == "InSituUCLCurve")
                {
                    inSituUCLRight[(int)dr["Key"]] = audiogramPoint;
                    continue;
                }
            }

            // Clipping is applied on load too, so out-of-range values in a saved table come back
            // inside -10..130.
            LimitThresholdInput(atlLeft);
            audiogram.m_ATLCurve_Left = atlLeft;
            LimitThresholdInput(uclLeft);
            audiogram.m_UCLCurve_Left = uclLeft;
            LimitThresholdInput(boneThresholdLeft);
            audiogram.m_BoneThresholdCurve_Left = boneThresholdLeft;
            LimitThresholdInput(inSituUCLLeft);
            audiogram.m_InSituUCLCurve_Left = inSituUCLLeft;

            LimitThresholdInput(atlRight);
            audiogram.m_ATLCurve_Right = atlRight;
            LimitThresholdInput(uclRight);
            audiogram.m_UCLCurve_Right = uclRight;
            LimitThresholdInput(boneThresholdRight);
            audiogram.m_BoneThresholdCurve_Right = boneThresholdRight;
            LimitThresholdInput(inSituUCLRight);
            audiogram.m_InSituUCLCurve_Right = inSituUCLRight;

            return audiogram;
        }

        private static AudiogramPoint CreateAudiogramPoint(DataTable dt, DataRow dr, string curve)
        {
            // The direct casts here and for Key need typed columns. Reading with ReadSchema, from
            // XML written with its schema or from a DataSet built by PrepareForSerialization,
            // supplies them.
            double audiogramValue = (double)dr["Value"];
            AudiogramPointType audiogramPointType = AudiogramPointType.Normal;

            // Tables without a point-type column are inferred from the value. A value of exactly
            // 125 becomes NoResponse only on ATL and bone-threshold curves, and UCL curves stay
            // Normal.
            if (dt.Columns.Contains("AudiogramPointType") == true)
            {
                // The stored text must be an exact AudiogramPointType name, otherwise Enum.Parse
                // throws.
                audiogramPointType = (AudiogramPointType)Enum.Parse(typeof(AudiogramPointType), dr["AudiogramPointType"].ToString());
            }
            else
            {
                if (audiogramValue == NoResponsePointValue)
                {
                    if (curve == "ATLCurve" || curve == "BoneThresholdCurve")
                        audiogramPointType = AudiogramPointType.NoResponse;
                }
            }

            return new AudiogramPoint(audiogramValue, audiogramPointType);
        }

        /// <summary>
        /// Checks to make sure the two audiograms curves are equal (all curves : ATL, UCL, InSitu, BT)
        /// Not to be used in fitting!  
        /// Use the function SideEqual for actual fitting purposes
        /// </summary>
        /// <param name="a">The first audiogram.</param>
        /// <param name="b">The second audiogram.</param>
        /// <returns>True if the curves match on both sides, otherwise false if they do not match</returns>
        public static bool AllCurvesAreEqual(Audiogram a, Audiogram b)
        {
            // The == operator compares only the ATL curves. Bone threshold, UCL and in-situ UCL
            // are compared here on both sides.
            return a == b &&
                CurvesAreEqual(a.m_BoneThresholdCurve_Left, b.m_BoneThresholdCurve_Left) &&
                CurvesAreEqual(a.m_BoneThresholdCurve_Right, b.m_BoneThresholdCurve_Right) &&
                CurvesAreEqual(a.m_UCLCurve_Left, b.m_UCLCurve_Left) &&
                CurvesAreEqual(a.m_UCLCurve_Right, b.m_UCLCurve_Right) &&
                CurvesAreEqual(a.m_InSituUCLCurve_Left, b.m_InSituUCLCurve_Left) &&
                CurvesAreEqual(a.m_InSituUCLCurve_Right, b.m_InSituUCLCurve_Right);
        }

        /// <summary>
        /// Checks to make sure the two audiograms curves are equal (ATL curve only)
        /// Not to be used in fitting!  
        /// Use the function SideEqual for actual fitting purposes
        /// </summary>
        /// <param name="a">The first audiogram.</param>
        /// <param name="b">The second audiogram.</param>
        /// <returns>True if the curves match on both sides, otherwise and null audiogram or null curves false if they do not match</returns>
        public static bool operator ==(Audiogram a, Audiogram b)
        {
            // If both are null, then return true.
            if ((object)a == null && (object)b == null)
                return true;

            // A single null audiogram never equals a non-null one.
            if ((object)a == null)
                return false;

            if ((object)b == null)
                return false;

            // The casts rely on AudiogramCurve being a SortedList<int, AudiogramPoint>, as the
            // field note says.
            return CurvesAreEqual((SortedList<int, AudiogramPoint>)a.m_ATLCurve_Left, (SortedList<int, AudiogramPoint>)b.m_ATLCurve_Left) &&
                CurvesAreEqual((SortedList<int, AudiogramPoint>)a.m_ATLCurve_Right, (SortedList<int, AudiogramPoint>)b.m_ATLCurve_Right);
        }

        /// <summary>
        /// Checks to make sure the two audiograms do not match
        /// </summary>
        /// <param name="a">The first audiogram.</param>
        /// <param name="b">The second audiogram.</param>
        /// <returns>True if the audiograms do not match, otherwise false if they do match.</returns>
        public static bool operator !=(Audiogram a, Audiogram b)
        {
            return !(a == b);
        }

        /// <summary>
        /// compares equality between two objects
        /// </summary>
        /// <param name="obj">object to compare with</param>
        /// <returns>true or false</returns>
        public override bool Equals(object obj)
        {
            // obj must be an Audiogram or null. Any other type makes the cast throw
            // InvalidCastException.
            return this == (Audiogram)obj;
        }

        /// <summary>
        /// gets hashcode for the object
        /// </summary>
        /// <returns>the hashcode for this object</returns>
        public override int GetHashCode()
        {
            // NOTE: This is virtually useless and causes warnings when you don't define it. It should never be used.
            return base.GetHashCode();
        }

        /// <summary>
        /// Check to see if sides are equal ignoring a set of certian audiogram points
        /// </summary>
        /// <param name="a">Audiogram a</param>
        /// <param name="b">Audiogram b</param>
        /// <param name="aSide">Side from audiogram a</param>
        /// <param name="bSide">Side from audiogram b</param>
        /// <returns>boolean denoting if sides are equal or not</returns>
        public static bool AreSidesEqualForAudiogramConflict(Audiogram a, Audiogram b, Side aSide, Side bSide)
        {
            Audiogram audiogramACopy = a?.CopyAudiogram();
            Audiogram audiogramBCopy = b?.CopyAudiogram();

            if (audiogramACopy is null || audiogramBCopy is null)
                return audiogramACopy is null && audiogramBCopy is null;

            // Only the copies are changed. UCL NoResponse points become Normal, so with skipping
            // on they are still compared by value while other curves skip matching NoResponse
            // pairs.
            SetUCLCurvesAudiogramPointTypesToNormal(audiogramACopy, aSide);
            SetUCLCurvesAudiogramPointTypesToNormal(audiogramBCopy, bSide);

            return SideEqual(audiogramACopy, audiogramBCopy, aSide, bSide, true);
        }

        /// <summary>
        /// Returns a deep copy of this Audiogram.
        /// </summary>
        /// <returns></returns>
        public Audiogram CopyAudiogram()
        {
            // The copy is deep because it is rebuilt from rows rather than by sharing curve
            // objects. Tables[0] is the "Audiogram" table just created, since the DataSet starts
            // empty. Values also pass through load-time clipping.
            DataSet serializationData = new DataSet();
            this.SerializeState(serializationData);
            Audiogram newAudiogram = Audiogram.DeserializeState(serializationData, serializationData.Tables[0].TableName);

            return newAudiogram;
        }

        private static void SetUCLCurvesAudiogramPointTypesToNormal(Audiogram audiogram, Side side)
        {
            AudiogramCurve uclCurve = audiogram.GetUCLCurve(side);
            if (uclCurve != null)
            {
                foreach (AudiogramPoint audiogramPoint in uclCurve.Values)
                {
                    if (audiogramPoint.AudiogramPointType == AudiogramPointType.NoResponse)
                    {
                        audiogramPoint.AudiogramPointType = AudiogramPointType.Normal;
                    }
                }
            }
        }

        /// <summary>
        /// Checks to make sure both sides are equal.
        /// </summary>
        /// <param name="a">one audiogram</param>
        /// <param name="b">another audiogram</param>
        /// <param name="aSide">side one with which to compare b's side</param>
        /// <param name="bSide">side to compare to aSide</param>
        /// <returns>true or false depending on the similarity of sides</returns>
        public static bool SideEqual(Audiogram a, Audiogram b, Side aSide, Side bSide)
        {
            return SideEqual(a, b, aSide, bSide, false);
        }

        /// <summary>
        /// Checks to make sure both sides are equal.
        /// </summary>
        /// <param name="a">one audiogram</param>
        /// <param name="b">another audiogram</param>
        /// <param name="aSide">side one with which to compare b's side</param>
        /// <param name="bSide">side to compare to aSide</param>
        /// <param name="skipNoResponsePoints">skip equality comparison if points are no-response value</param>
        /// <returns>true or false depending on the similarity of sides</returns>
        private static bool SideEqual(Audiogram a, Audiogram b, Side aSide, Side bSide, bool skipNoResponsePoints)
        {
            // All four curves of the chosen sides must match. aSide and bSide may differ, which
            // allows left to be compared against right.
            return
                CurvesAreEqual(a.GetATLCurve(aSide), b.GetATLCurve(bSide), skipNoResponsePoints) &&
                CurvesAreEqual(a.GetBoneThresholdCurve(aSide), b.GetBoneThresholdCurve(bSide), skipNoResponsePoints) &&
                CurvesAreEqual(a.GetInSituUCLCurve(aSide), b.GetInSituUCLCurve(bSide), skipNoResponsePoints) &&
                CurvesAreEqual(a.GetUCLCurve(aSide), b.GetUCLCurve(bSide), skipNoResponsePoints)
                ;
        }

        /// <summary>
        /// Checks to make sure the ATL curves are equal on a given side
        /// </summary>
        /// <param name="a">one audiogram</param>
        /// <param name="b">another audiogram</param>
        /// <param name="side">the side by which to determine equality</param>
        /// <returns>true or false providing a comparison of ATL curve equality</returns>
        public static bool AirThresholdLevelCurvesEqual(Audiogram a, Audiogram b, Side side)
        {
            if (a is null)
            {
                return false;
            }
            if (b is null)
            {
                return false;
            }
            return CurvesAreEqual(a.GetATLCurve(side), b.GetATLCurve(side));
        }

        /// <summary>
        /// Checks to make sure the UCL curves are equal on a given side
        /// </summary>
        /// <param name="a">one audiogram</param>
        /// <param name="b">another audiogram</param>
        /// <param name="side">the side by which to determine equality</param>
        /// <returns>true or false providing a comparison of UCL curve equality</returns>
        public static bool UCLCurvesEqual(Audiogram a, Audiogram b, Side side)
        {
            if (a is null)
            {
                return false;
            }
            if (b is null)
            {
                return false;
            }
            return CurvesAreEqual(a.GetUCLCurve(side), b.GetUCLCurve(side));
        }

        /// <summary>
        /// Checks to make sure the Bone Threshold curves are equal on a given side
        /// </summary>
        /// <param name="a">one audiogram</param>
        /// <param name="b">another audiogram</param>
        /// <param name="side">the side by which to determine equality</param>
        /// <returns>true or false providing a comparison of Bone Threshold curve equality</returns>
        public static bool BoneThresholdCurvesEqual(Audiogram a, Audiogram b, Side side)
        {
            if (a is null)
            {
                return false;
            }
            if (b is null)
            {
                return false;
            }
            return CurvesAreEqual(a.GetBoneThresholdCurve(side), b.GetBoneThresholdCurve(side));
        }

        /// <summary>
        /// Swaps sides between this audiogram object.  Makes right = left and left = right
        /// </summary>
        public void SwapSides()
        {
            AudiogramCurve tmp;

            //ATL
            tmp = this.GetATLCurve(Side.Left);
            // The setters store references, so the swap exchanges curve objects without copying.
            // Each curve is also re-clipped.
            this.SetATLCurve(Side.Left, this.GetATLCurve(Side.Right));
            this.SetATLCurve(Side.Right, tmp);

            //Bone Threshold
            tmp = this.GetBoneThresholdCurve(Side.Left);
            this.SetBoneThresholdCurve(Side.Left, this.GetBoneThresholdCurve(Side.Right));
            this.SetBoneThresholdCurve(Side.Right, tmp);

            //InSitu UCL
            tmp = this.GetInSituUCLCurve(Side.Left);
            this.SetInSituUCLCurve(Side.Left, this.GetInSituUCLCurve(Side.Right));
            this.SetInSituUCLCurve(Side.Right, tmp);

            //UCL
            tmp = this.GetUCLCurve(Side.Left);
            this.SetUCLCurve(Side.Left, this.GetUCLCurve(Side.Right));
            this.SetUCLCurve(Side.Right, tmp);
        }

        /// <summary>
        /// Copies one side's audiogram information into a specified side.
        /// </summary>
        /// <param name="source">Side to copy info from.</param>
        /// <param name="dest">Side to copy info to.</param>
        public void CopySides(Side source, Side dest)
        {
            //ATL
            this.SetATLCurve(dest, this.GetATLCurve(source));

            //Bone Threshold
            this.SetBoneThresholdCurve(dest, this.GetBoneThresholdCurve(source));

            //InSitu UCL
            this.SetInSituUCLCurve(dest, this.GetInSituUCLCurve(source));

            //UCL
            this.SetUCLCurve(dest, this.GetUCLCurve(source));
        }

        /// <summary>
        /// This method copies curve information for each of the 4 curves in a source audiogram to the destination
        /// audiogram's side
        /// </summary>
        /// <param name="destinationSide">Destination audiogram's side who's curves will be replaced</param>
        /// <param name="sourceAudiogram">Source audiogram that serves as the source for replacement</param>
        /// <param name="sourceSide">Source audiogram's side whos curves will be copied into destination</param>
        public void ReplaceSide(Side destinationSide, Audiogram sourceAudiogram, Side sourceSide)
        {
            // Only the source side is checked here. An invalid destinationSide is rejected by the
            // first setter after nothing has changed.
            if (sourceAudiogram == null || (sourceSide != Side.Left && sourceSide != Side.Right))
                throw new AudiologyException(String.Format(CultureInfo.InvariantCulture,
                    "Audiogram.ReplaceSide: Invalid sourceAudiogram or invalid sourceSide : {0} : for source audiogram", sourceSide));

            //ATL
            this.SetATLCurve(destinationSide, sourceAudiogram.GetATLCurve(sourceSide));

            //Bone Threshold
            this.SetBoneThresholdCurve(destinationSide, sourceAudiogram.GetBoneThresholdCurve(sourceSide));

            //InSitu UCL
            this.SetInSituUCLCurve(destinationSide, sourceAudiogram.GetInSituUCLCurve(sourceSide));

            //UCL
            this.SetUCLCurve(destinationSide, sourceAudiogram.GetUCLCurve(sourceSide));
        }

        /// <summary>
        /// Checks to see if an audiogram (per side) has the minimum requried points to calculate sensogram data.
        /// If the fitting formula being used is Dslio5Rule, then the validation requires at least 2 points from 250 to 6k.  Otherwise validation
        /// requires that there are atleast 4 points, one per 500, 1k, 2k, 4k.  If either of these validations fails then the audiogram
        /// for a side is considered invalid.
        /// </summary>
        /// <param name="whichSide">Side to check.</param>
        /// <param name="fittingFormula">The Fitting Formula being used (some fitting formulas do special things).</param>
        /// <returns>True if the audiogram has what it needs to calculate sensogram data, otherwise false.</returns>
        public bool Valid(Side whichSide, FittingFormula fittingFormula)
        {
            // The curve checked follows the same routing as SetATLOrBoneThresholdCurve.
            AudiogramCurve atl = fittingFormula.UsesBoneConductionAudiogramPoints() ? this.GetBoneThresholdCurve(whichSide) : this.GetATLCurve(whichSide);
            return Audiogram.DoesCurveHaveRequiredPoints(fittingFormula, atl);
        }

        /// <summary>
        /// Checks to see if a BCL audiogram (per side) has the minimum requried points to calculate sensogram data.
        /// If the fitting formula being used is Dslio5Rule, then the validation requires at least 2 points from 250 to 6k.  Otherwise validation
        /// requires that there are atleast 4 points, one per 500, 1k, 2k, 4k.  If either of these validations fails then the audiogram
        /// for a side is considered invalid.
        /// </summary>
        /// <param name="whichSide">Side to check.</param>
        /// <param name="fittingFormula">The Fitting Formula being used (some fitting formulas do special things).</param>
        /// <returns>True if the audiogram has what it needs to calculate sensogram data, otherwise false.</returns>
        public bool ValidUsingBCL(Side whichSide, FittingFormula fittingFormula)
        {
            // The bone curve is checked regardless of whether the formula uses bone conduction.
            // Only the point-count rule depends on the formula.
            return Audiogram.DoesCurveHaveRequiredPoints(fittingFormula, this.GetBoneThresholdCurve(whichSide));
        }

        /// <summary>
        /// Determine if one audiogram are within 10db ATL of another audiogram
        /// </summary>
        /// <param name="curve1">ATL curve to compare against.</param>
        /// <param name="curve2">ATL curve to compare.</param>
        /// <returns>If the curves are within 10db.</returns>
        public static bool AreAudiogramCurvesWithin10dB(AudiogramCurve curve1, AudiogramCurve curve2,
            int lowerLimitFrequency = 0, int upperLimitFrequency = 16000)
        {
            if (curve1 == null || curve2 == null)
                return false;

            Curve temporaryCurve = new Curve();

            // Create curves of the same frequencies, (converted to a regular curve)
            foreach (int frequency in curve1.Keys)
            {
                // This marker fills frequencies that only the other curve has, so both working
                // curves share one key set. It is the same marker
                // InterpolateCurveToAllAudiometricFrequencies uses for "no point here". Real
                // values overwrite it in the loops below.
                temporaryCurve.Add(frequency, Constants.UNUSED_DATA);
            }
            foreach (int frequency in curve2.Keys)
            {
                if (!temporaryCurve.Contains(frequency))
                    temporaryCurve.Add(frequency, Constants.UNUSED_DATA);
            }

            // This curve is built from the union of both curves' frequencies. The comparison loop
            // can then index curve2Interpolated with every key of curve1Interpolated.
            Curve curve1Interpolated = new Curve(temporaryCurve.Keys);

            foreach (int frequency in curve1.Keys)
            {
                // Only frequencies this curve actually has are overwritten. Frequencies that only
                // curve2 has keep the marker until the conversion below.
                curve1Interpolated[frequency] = curve1[frequency].Value;
            }
            // Interpolate to get at all graphic equalizer bands, linearly.
            SpectralConverter.ConvertFrequencySet(curve1Interpolated, ExtensionMethod.Linear, ExtensionMethod.Linear);

            Curve curve2Interpolated = new Curve(temporaryCurve.Keys);

            foreach (int frequency in curve2.Keys)
            {
                curve2Interpolated[frequency] = curve2[frequency].Value;
            }
            // Interpolate to get at all graphic equalizer bands, linearly.
            SpectralConverter.ConvertFrequencySet(curve2Interpolated, ExtensionMethod.Linear, ExtensionMethod.Linear);

            // Both curves now have the same set of frequencies....so iterate through the frequencies in curve1Interpolated

            foreach (int frequency in curve1Interpolated.Keys)
            {
                // Only frequencies inside the inclusive limits are compared. With the defaults of
                // 0 and 16000, every key takes part.
                if (frequency >= lowerLimitFrequency && frequency <= upperLimitFrequency)
                {
                    // The extra 0.01 dB allows for rounding. For example, 30 against 40.005 still
                    // passes, while 30 against 40.02 fails.
                    if (Math.Abs(curve1Interpolated[frequency] - curve2Interpolated[frequency]) > 10.01) // adding a 0.01 db threshold to accomodate rounding errors
                    {
                        return false;
                    }
                }
            }
            return true;
        }


        #region Helper Methods

        /// <summary>
        /// Checks to see if an audiogram curve has the minimum requried points to calculate sensogram data.
        /// If the fitting formula being used is Dslio5Rule, then the validation requires at least 2 points from 250 to 6k.  Otherwise validation
        /// requires that there are atleast 4 points, one per 500, 1k, 2k, 4k.  If either of these validations fails then the audiogram
        /// for a side is considered invalid.
        /// </summary>
        /// <param name="fittingFormula">The Fitting Formula being used.</param>
        /// <param name="curve">The curve to check.</param>
        /// <returns>True if the audiogram has what it needs to calculate sensogram data, otherwise false.</returns>
        public static bool DoesCurveHaveRequiredPoints(FittingFormula fittingFormula, AudiogramCurve curve)
        {
            // Only Dslio5Rule uses the looser two-point rule. Every other formula needs 500, 1k,
            // 2k and 4k.
            if (fittingFormula == FittingFormula.Dslio5Rule)
            {
                return HasAtLeastTwoPointsFrom250to6k(curve);
            }
            else
            {
                return Audiogram.HasPointsAt500_1k_2k_4k(curve);
            }
        }

        /// <summary>
        /// The order of this array defines the indexes used by the two lookup helpers, and it is
        /// also the set every interpolation fills.
        /// </summary>
        public static readonly int[] FREQUENCIES = new int[] {
            125,
            250,
            500,
            750,
            1000,
            1500,
            2000,
            3000,
            4000,
            6000,
            8000
        };

        /// <summary>
        /// A helper method to return an audiometric frequency by a specified index.
        /// </summary>
        /// <param name="index">The index into the frequency array</param>
        /// <returns>An audiometric frequency if found, otherwise -1</returns>
        public static int GetAudiogramFrequencyByIndex(int index)
        {
            if (index >= 0 && index < FREQUENCIES.Length)
            {
                return FREQUENCIES[index];
            }
            else
            {
                // An index outside 0 to 10 yields -1 instead of throwing.
                return -1;
            }
        }

        public static int GetAudiogramIndexByFrequency(int frequency)
        {
            for (int i = 0; i < FREQUENCIES.Length; i++)
            {
                if (FREQUENCIES[i] == frequency)
                {
                    return i;
                }
            }

            // A frequency not in the table, such as 5000, yields -1.
            return -1;
        }

        /// <summary>
        /// Determines if there are points at 500, 1k, 2k, 4k which are mandatory to calculate a dsl sensogram.
        /// Also checks the points are not equal to -1.
        /// </summary>
        /// <param name="ATL">The audiogram curve with points per side.</param>
        /// <returns>True if there are at least 4 points there, otherwise false.</returns>
        public static bool HasPointsAt500_1k_2k_4k(AudiogramCurve ATL)
        {
            int[] frequencies = new int[] { 500, 1000, 2000, 4000 };

            for (int i = 0; i < frequencies.Length; i++)
            {
                if (!ATL.ContainsKey(frequencies[i]))
                {
                    return false;
                }

                // A value of exactly -1 counts as a missing point even when the key exists.
                if (ATL[frequencies[i]].Value == -1)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// This determines if there are at least 2 points from 250 to 6k on an audiogram curve.
        /// </summary>
        /// <param name="ATL">Audiogram curve with points for a specific side.</param>
        /// <returns>True if there are atleast 2 points from 250 to 6k, otherwise false.</returns>
        private static bool HasAtLeastTwoPointsFrom250to6k(AudiogramCurve ATL)
        {
            int[] frequencies = new int[] { 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000 
            };
            int pointCount = 0;
            // Fewer than two points overall fails at once without scanning.
            if (ATL.Count >= 2)
            {
                foreach (int frequency in frequencies)
                {
                    // Values from -30 up to 130 count here, which is wider at the bottom than the
                    // -10 clipping floor. Frequencies outside 250 to 6000, such as 125 or 8000,
                    // never count.
                    if (ATL.ContainsKey(frequency) && ATL[frequency].Value >= -30 && ATL[frequency].Value <= MAX_AUDIOGRAM_LEVEL_VALUE)
                    {
                        pointCount++;
                    }
                    // The scan stops as soon as a second qualifying frequency is found.
                    if (pointCount >= 2)
                    {
                        return true;
                    }
                }
            }
            else
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// A helper method to compare curves.  Quick evaluation if the are both null
        /// of the same.
        /// </summary>
        /// <param name="a">Curve to test.</param>
        /// <param name="b">Curve to test.</param>
        /// <returns>True if they are the same, otherwise false.</returns>
        private static bool CurvesAreEqual(SortedList<int, AudiogramPoint> a, SortedList<int, AudiogramPoint> b)
        {
            return CurvesAreEqual(a, b, false);
        }

        /// <summary>
        /// A helper method to compare curves.  Quick evaluation if the are both null
        /// of the same.
        /// </summary>
        /// <param name="a">Curve to test.</param>
        /// <param name="b">Curve to test.</param>
        /// <returns>True if they are the same, otherwise false.</returns>
        private static bool CurvesAreEqual(SortedList<int, AudiogramPoint> a, SortedList<int, AudiogramPoint> b, bool skipNoResponsePoints)
        {
            // Two null curves count as equal. Exactly one null curve is unequal.
            if (a is null & b is null)
            {
                return true;
            }

            if (a is null)
            {
                return false;
            }

            if (b is null)
            {
                return false;
            }

            // Equal counts plus equal keys at every index mean identical frequency sets, because
            // both lists are sorted.
            if (a.Count != b.Count)
            {
                return false;
            }

            for (int i = 0; i < a.Count; i++)
            {
                if (!a.Keys[i].Equals(b.Keys[i]))
                {
                    return false;
                }

                //If both audiogram points are NoResponsePoints, do not compare the audiogram point values
                //since the no response point is not a valid value.
                bool pointsAreEqual = skipNoResponsePoints &&
                    ((a.Values[i].AudiogramPointType == AudiogramPointType.NoResponse) &&
                    (b.Values[i].AudiogramPointType == AudiogramPointType.NoResponse));

                if (!pointsAreEqual)
                {
                    // Points are compared with AudiogramPoint.Equals, so whatever that method
                    // checks decides equality.
                    if (!a.Values[i].Equals(b.Values[i]))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Some controls use the scale of 0-130db headroom.  For XML readings which display actual db,
        /// this method can translate 20db to 25db filling a 5db gap on a scale where tests are only done
        /// in 10db increments.
        /// </summary>
        /// <param name="atlLevel">The ATL level to Round.</param>
        /// <returns></returns>
        private static int RoundToNearestHL(int atlLevel)
        {
            // In C# the remainder keeps the sign of the dividend, so negative input gives a
            // negative remainder. That remainder is below 3 and becomes 0, and the clamp below
            // then lifts the result to 0.
            int remain = atlLevel % 10;
            int round = atlLevel - remain;

            // A units digit of 0 to 2 rounds down to the 10 dB step and 3 to 9 rounds to the step
            // plus 5. For example, 22 gives 20, 23 gives 25 and 29 gives 25.
            remain = remain < 3 ? 0 : 5;

            int rounded = round + remain;

            // The result is capped at DEAFNESS_VALUE, so 128 becomes 125 and is then lowered to
            // 120.
            if (rounded > DEAFNESS_VALUE)
            {
                rounded = DEAFNESS_VALUE;
            }
            if (rounded < 0)
            {
                rounded = 0;
            }

            return rounded;
        }

        /// <summary>
        /// Used for puretone testing.  Determines if the audiogram has all of the 
        /// prerequisite frequency levels (500, 1k, 2k, 4k) on one side only
        /// </summary>
        /// <param name="audiogram">A populated Audiogram (passed by reference, not by value)</param>
        /// <param name="side">The side to check for prerequisites</param>
        /// <returns>True if all required data is there.  False otherwise.</returns>
        public static bool IsAudiogramValidForPuretone(Audiogram audiogram, Side side)
        {
            int[] frequencies = new int[] { 500, 1000, 2000, 4000 };
            AudiogramCurve curve = null;

            // Any side other than Left or Right returns false instead of throwing as GetATLCurve
            // would.
            if (side == Side.Left)
            {
                curve = audiogram.GetATLCurve(Side.Left);
            }
            else if (side == Side.Right)
            {
                curve = audiogram.GetATLCurve(Side.Right);
            }
            else
            {
                return false;
            }

            for (int i = 0; i < frequencies.Length; i++)
            {
                if (!curve.ContainsKey(frequencies[i]))
                {
                    return false;
                }

                // A value of exactly -1 is treated as not measured, as in HasPointsAt500_1k_2k_4k.
                if (curve[frequencies[i]].Value == -1)
                {
                    return false;
                }
            }
            return true;
        }
	    #endregion // Helper Methods

        /// <summary>
        /// The Average delta between both atls at Low Frequencies
        /// </summary>
        public static double LowFreqDiff { get; private set; }

        /// <summary>
        /// The Average delta between both atls at Mid Frequencies
        /// </summary>
        public static double MidFreqDiff { get; private set; }

        /// <summary>
        /// The Average delta between both atls at High Frequencies
        /// </summary>
        public static double HighFreqDiff { get; private set; }

        /// <summary>
        /// Determines if both audiogram curves are similar. The criteria used is if both are the same within 15dB (if not No Response) or 20 dB (in No Response),
        /// and the PTA diff is not more than 5 dB for each freq
        /// </summary>
        /// <param name="leftAudiogram">The left side audiogram</param>
        /// <param name="rightAudiogram">The right side audiogram</param>
        /// <returns>true if the audiograms match, otherwise false</returns>
        public static bool AreAudiogramsSimilar(
            AudiogramCurve leftAudiogram,
            AudiogramCurve rightAudiogram,
            FittingFormula leftFittingFormula,
            FittingFormula rightFittingFormula)
        {
            // if any of them were null, or different ATL types, then definitely false
            if (leftAudiogram is null || rightAudiogram is null || leftFittingFormula.UsesBoneConductionAudiogramPoints() != rightFittingFormula.UsesBoneConductionAudiogramPoints())
                return false;

            // create local copies to work with. Don't mess with the values being passed in     
            AudiogramCurve leftAudiogramClone = (AudiogramCurve)leftAudiogram.Clone();
            // The clones are interpolated below, which adds points, so the curves passed in are
            // left untouched.
            AudiogramCurve rightAudiogramClone = (AudiogramCurve)rightAudiogram.Clone();

            // An empty curve returns here, before interpolation and before the static differences
            // are set. Those properties therefore keep the values of the previous call.
            if (leftAudiogramClone.Count == 0 || rightAudiogramClone.Count == 0) return false;

            // interpolate each curve
            InterpolateCurveToAllAudiometricFrequencies(leftAudiogramClone);
            InterpolateCurveToAllAudiometricFrequencies(rightAudiogramClone);

            // Calculate the PTAs of each curve. The thresholds will be the interpolated values including the equation used.
            List<int[]> frequencies = new List<int[]>();

            // Low frequencies 250, 500, 750
            frequencies.Add(new int[3] { 250, 500, 750 });

            // Mid frequencies 1000, 1500, 2000
            frequencies.Add(new int[3] { 1000, 1500, 2000 });

            // High frequencies 3000, 4000, 6000, 8000
            frequencies.Add(new int[4] { 3000, 4000, 6000, 8000 });

            // Get the thresholds for each PTA set of frequencies. This will be used to calculate the PTAs
            List<double> leftThreshold = leftAudiogramClone.CalculatePureToneAverageOfAllFrequencySets(frequencies);
            List<double> rightThreshold = rightAudiogramClone.CalculatePureToneAverageOfAllFrequencySets(frequencies);


            // PTAs : Low, Mid, High
            LowFreqDiff = leftThreshold[0] - rightThreshold[0];
            MidFreqDiff = leftThreshold[1] - rightThreshold[1];
            HighFreqDiff = leftThreshold[2] - rightThreshold[2];

            //PTA diff's cannot be more than Low_Limit, Mid_Limit, High_Limit
            if (Math.Abs(LowFreqDiff) <= Low_Limit &&
                Math.Abs(MidFreqDiff) <= Mid_Limit &&
                Math.Abs(HighFreqDiff) <= High_Limit)
            {
                // The per-frequency check runs only after the band averages pass, over every
                // frequency the interpolated left clone holds.
                int[] noResponsePoints = new int[] { NoResponsePointValue, 250, 8000 };

                //Check the Right-Left Delta for every frequency against the allowed limit
                foreach (int frequency in leftAudiogramClone.Keys)
                {
                    // Frequencies found in this array get a 20 dB allowance and all others get 15
                    // dB. For example, 35 against 52 passes at 250 Hz but fails at 1000 Hz.
                    int audioDeltaLimit = noResponsePoints.Contains(frequency) ? 20 : 15;
                    if (Math.Abs(rightAudiogramClone[frequency].Value - leftAudiogramClone[frequency].Value) > audioDeltaLimit)
                    {
                        return false; // Delta more than audioDeltalimit : Mild IL is not present
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Creates one combined aggregate Audiogram given 2 AudiogramCurves, in macro mode
        /// </summary>
        /// <param name="audiogramToPopulate">the audiogram object being populated with PTA numbers etc</param>
        /// <param name="leftAudiogram">the audiogram curve of the left side</param>
        /// <param name="rightAudiogram">the audiogram curve of the right side</param>
        /// <param name="fittingFormula">The fitting formula deciding whether the ATL or bone threshold curves are set</param>
        /// <returns></returns>
        public static Audiogram CombinedAudiogram(Audiogram audiogramToPopulate, AudiogramCurve leftAudiogram, AudiogramCurve rightAudiogram, FittingFormula fittingFormula)
        {
            // create local copies for frequency interpolation
            AudiogramCurve leftAudiogramClone = (AudiogramCurve)leftAudiogram.Clone();
            AudiogramCurve rightAudiogramClone = (AudiogramCurve)rightAudiogram.Clone();
            AudiogramCurve combinedCurve = new AudiogramCurve();

            // If one side is empty the other side's curve is used alone, without interpolation. If
            // both are empty, an empty curve is stored on both sides.
            if (leftAudiogramClone.Count == 0)
            {
                return SmushedAudiogram(audiogramToPopulate, rightAudiogramClone, fittingFormula);
            }
            if (rightAudiogramClone.Count == 0)
            {
                return SmushedAudiogram(audiogramToPopulate, leftAudiogramClone, fittingFormula);
            }


            // Interpolation adds every standard frequency to the clones, so the loop below finds
            // both curves at all eleven frequencies.
            InterpolateCurveToAllAudiometricFrequencies(rightAudiogramClone);
            InterpolateCurveToAllAudiometricFrequencies(leftAudiogramClone);

            foreach (int frequency in Audiogram.FREQUENCIES)
            {
                if (leftAudiogramClone.ContainsKey(frequency) && rightAudiogramClone.ContainsKey(frequency))
                {
                    // The two sides are averaged, so 40 and 55 give 47.5. The combined point is
                    // always Normal, even when a source point was NoResponse or Estimated.
                    double combinedValue = (leftAudiogramClone[frequency].Value + rightAudiogramClone[frequency].Value) / 2.0;
                    combinedCurve.Add(frequency, new AudiogramPoint(combinedValue, AudiogramPointType.Normal));
                }
            }

            return SmushedAudiogram(audiogramToPopulate, combinedCurve, fittingFormula);
        }

        /// <summary>
        /// Creates one combined aggregate Audiogram given 2 AudiogramCurves, in macro mode
        /// </summary>
        /// <param name="audiogramToPopulate">the audiogram object being populated with PTA numbers etc</param>
        /// <param name="smushedCurve">The smushed curve that we're using to populate our audiogram. We'll completely throw out any data for side L != side R</param>
        /// <returns>An Audiogram object containing an aggregated Curve</returns>
        private static Audiogram SmushedAudiogram(Audiogram audiogramToPopulate, AudiogramCurve smushedCurve, FittingFormula fittingFormula)
        {
            // The same curve object is stored on both sides, so the two sides share it. It is
            // clipped once and stays in -10..130.
            audiogramToPopulate.SetATLOrBoneThresholdCurve(Side.Left, smushedCurve, fittingFormula);
            audiogramToPopulate.SetATLOrBoneThresholdCurve(Side.Right, smushedCurve, fittingFormula);

            return audiogramToPopulate;
        }

        /// <summary>
        /// Method to interpolate thresholds to frequencies which do not have thresholds
        /// </summary>
        /// <param name="audiogramCurve">audiogram curve which we are trying to interpolate</param>
        private static void InterpolateCurveToAllAudiometricFrequencies(AudiogramCurve audiogramCurve)
        {
            // The working curve holds the standard frequencies only. Any other frequency in
            // audiogramCurve keeps its own value.
            Curve combinedAudiogramToViewThresholds = new Curve(Audiogram.FREQUENCIES);

            foreach (var frequency in Audiogram.FREQUENCIES)
            {
                if (!audiogramCurve.ContainsKey(frequency))
                {
                    // indicate we don't have a point
                    audiogramCurve.Add(frequency, new AudiogramPoint(Constants.UNUSED_DATA, AudiogramPointType.Normal));
                }
                // Measured values are copied unchanged. Missing frequencies carry the marker into
                // the conversion.
                combinedAudiogramToViewThresholds[frequency] = audiogramCurve[frequency].Value;
            }
            // Interpolate to get at all graphic equalizer bands, linearly.
            SpectralConverter.ConvertFrequencySet(combinedAudiogramToViewThresholds, ExtensionMethod.Linear, ExtensionMethod.Linear);

            foreach (var frequency in combinedAudiogramToViewThresholds.Keys)
            {
                // Every key here exists in audiogramCurve because all standard frequencies were
                // added above, so the indexer cannot miss.
                audiogramCurve[frequency].Value = combinedAudiogramToViewThresholds[frequency];
            }
        }
        #endregion // Methods
    }
}
