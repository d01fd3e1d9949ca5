using System;
using Zenrovio.Framework.Serialization;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Self-learning data for one memory, serializable.
    /// </summary>
    public interface ISelfLearning : IGpbSerializable
    {
        #region Events

        /// <summary>
        /// Excluded from renaming so the event keeps its name.
        /// </summary>
        [System.Reflection.ObfuscationAttribute(Exclude = true)]
        event EventHandler SelfLearningChanged;

        #endregion

        /// <summary>
        /// Gets or sets the self learned volume control.
        /// </summary>
        double SelfLearnedVC { get; set; }

        /// <summary>
        /// Gets or sets the self learned volume control position communicated to FCL.
        /// </summary>
        double LearnedVCforUI { get; set; }

        /// <summary>
        /// Read-only property to mock Compute vc position to avoid max value as baseline to get bias in LearnedVCForUI for UI_364
        /// </summary>
        double MockLearnedVCforUI { get; }

        /// <summary>
        /// Gets or sets the self learned applied.
        /// </summary>
        bool SelfLearningApplied { get; set; }

        /// <summary>
        /// Gets or sets the self learning unlearned.
        /// </summary>
        bool SelfLearningUnlearned { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether data invalid.
        /// </summary>
        bool DataInvalid { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether self learning response is modified.
        /// This means there are changes in Experience Corrections adjusment,
        /// learned response adjustment, or any learning operation
        /// </summary>
        bool ResponseModified { get; set; }

        /// <summary>
        /// When true, changing ResponseModified should not raise SelfLearningChanged.
        /// </summary>
        bool SuppressResponseModifiedEvent { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether self learning data was read data from aid.
        /// </summary>
        bool DataWasReadFromAid { get; set; }

        /// <summary>
        /// memory index the self learning object was created for
        /// </summary>
        int MemoryIndex { get; }

        #region Serialize methods
        /// <summary>
        /// Removes learning that has already been applied.
        /// </summary>
        void RemoveAppliedLearning();
        /// <summary>
        /// Method used to serialize only data that is used to revert self learning to previous saved state
        /// </summary>
        /// <returns>an xml string that represents an object</returns>
        string SerializeStateData();

        /// <summary>
        /// Method used to recreate the object from serialized state data string.
        /// </summary>
        /// <param name="serializedState">a string that represents self learning data objerct to become</param>
        void DeserializeStateData(string serializedState);

        /// <summary>
        /// Method used to recreate the object from state data self learning object.
        /// </summary>
        /// <param name="storedStateData">a self learning self learning data structure</param>
        void DeserializeStateData(ISelfLearning storedStateData);
        #endregion
    }
}
