using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Zenrovio.Dormerex.Engineering.Data;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Builds the dynamic voice phrase data of one language (voice set): the wave data of the
    /// phrases the instrument has patched in (GMPatchVoicePhraseNotificationData holds their phrase
    /// ids), one after the other, in patch order. One instance is kept per language code.
    /// </summary>
    public class VoicePhraseDataHandler
    {
        private static readonly Dictionary<int, VoicePhraseDataHandler> s_instances = new Dictionary<int, VoicePhraseDataHandler>();
        private static readonly object s_instancesLock = new object();

        private readonly int m_languageCode;

        private VoicePhraseDataHandler(int languageCode)
        {
            m_languageCode = languageCode;
        }

        /// <summary>
        /// The handler of a language code (the voice set id the instrument keeps).
        /// </summary>
        public static VoicePhraseDataHandler GetInstance(int languageCode)
        {
            lock (s_instancesLock)
            {
                VoicePhraseDataHandler handler;
                if (!s_instances.TryGetValue(languageCode, out handler))
                {
                    handler = new VoicePhraseDataHandler(languageCode);
                    s_instances.Add(languageCode, handler);
                }
                return handler;
            }
        }

        public int LanguageCode
        {
            get { return m_languageCode; }
        }

        /// <summary>
        /// The words the dynamic voice phrase block should hold: the wave data of each patched
        /// phrase (a patch of 0 is an empty slot), cut at the block size. Null when the voice set
        /// has no data.
        /// </summary>
        /// <param name="baseAddress">Instrument address of the block.</param>
        /// <param name="blockLength">Length of the block in elements.</param>
        /// <param name="patches">Phrase ids patched into the block.</param>
        public ushort[] GetVoiceNotificationData(uint baseAddress, uint blockLength, IList<int> patches)
        {
            var voiceData = new EngineeringDataFactory().Create("IVoiceData") as IVoiceData;
            if (voiceData == null)
            {
                return null;
            }

            Collection<VoiceNotificationDirectoryEntry> directory;
            ushort[] setData;
            // The whole set is packed from address 0, so each directory address is the offset of
            // its phrase in setData.
            voiceData.GetVoiceSetDataBlock(m_languageCode, 0, 0, uint.MaxValue, out directory, out setData);
            if (directory == null || setData == null)
            {
                return null;
            }

            var data = new List<ushort>();
            foreach (int phraseID in patches)
            {
                if (phraseID == 0)
                {
                    continue;
                }
                foreach (VoiceNotificationDirectoryEntry entry in directory)
                {
                    if (entry.PhraseID == phraseID)
                    {
                        for (uint i = 0; i < entry.Length && entry.Address + i < setData.Length; i++)
                        {
                            data.Add(setData[entry.Address + i]);
                        }
                        break;
                    }
                }
            }

            if (data.Count > blockLength)
            {
                data.RemoveRange((int)blockLength, data.Count - (int)blockLength);
            }
            return data.ToArray();
        }
    }
}
