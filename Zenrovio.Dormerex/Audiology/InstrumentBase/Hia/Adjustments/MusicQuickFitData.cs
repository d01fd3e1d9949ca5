/*
 * Registers channel GSoft adjustments with a music quick-fit adjustment, as listed in
 * MusicQuickFitControls.xml. The file is read from the directory given to the constructor, or from
 * SDKAppSettings.ConfigPath if none was given. It is loaded on first use and cached for the
 * instance. The lookup takes the first QuickFitControls element, then the ChannelCountInDevice
 * whose count equals the memory's channel count, then the QuickFitControl of the requested type.
 * It then walks each Channel under its Channels element by index.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Zenrovio.Dormerex.Audiology.Instrument;
using adj = Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    internal class MusicQuickFitData
    {
        private readonly string _altDirectory;
        private const string ConfigFileName = "MusicQuickFitControls.xml";
        private XDocument _xDoc;

        public MusicQuickFitData()
        {
        }

        public MusicQuickFitData(string directory)
        {
            _altDirectory = directory;
        }
        
        public void LoadQuickFitControlsSettings(HIAMemory mem, adj.MusicQuickFitAdjustmentBase musicQuickFitAdjustment, string controlType)
        {
            // A null target returns before the file is touched, so nothing is loaded.
            if (musicQuickFitAdjustment == null) return;
            try
            {
                Load(mem, musicQuickFitAdjustment, controlType);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as an InvalidOperationException that names the full
                // path, with the cause kept as the inner exception. This covers a missing or
                // unparsable file, no matching count or type (First throws), a bad integer or a
                // channel index out of range.
                throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture,
                    "MusicQuickFitData unable to process {0}, file missing or corrupt", ConfigFileFullPath), ex);
            }
        }
        
        private void Load(HIAMemory mem, adj.MusicQuickFitAdjustmentBase musicQuickFitAdjustment, string controlType)
        {
            var channelCountInDevice = mem.Channels.Count;
            foreach (var e in 
                XDoc.Elements("QuickFitControls").First()
                    .Elements("ChannelCountInDevice").First(device => int.Parse(device.Attribute("count").Value, CultureInfo.InvariantCulture) == channelCountInDevice)
                    .Elements("QuickFitControl").First(control => control.Attribute("type").Value == controlType)
                    .Elements("Channels").First()
                    .Elements("Channel"))
            {
                int channelIndex = int.Parse(e.Attribute("index").Value, CultureInfo.InvariantCulture);

                IAdjustment gsoft = mem.Channels[channelIndex].Adjustments["GSoft"];

                // For channel 3 the key is the adjustment's name followed by "#3", so keys from
                // different channels do not collide.
                string key = gsoft.Name + "#" + channelIndex.ToString(CultureInfo.InvariantCulture);

                var musicChannelAdjustment = gsoft as IMusicChannelAdjustment;

                // A GSoft adjustment that does not implement IMusicChannelAdjustment is skipped
                // without error.
                if (musicChannelAdjustment != null)
                    musicQuickFitAdjustment.AddAdjustment(key, musicChannelAdjustment);
            }
        }
        
        #region XMLDocument handling
        private XDocument XDoc
        {
            // If the load throws, _xDoc stays null and the next access tries the load again.
            get { return _xDoc ?? (_xDoc = LazyInitXDoc()); }
        }

        private XDocument LazyInitXDoc()
        {
            return XDocument.Load(ConfigFileFullPath);
        }

        private string ConfigFileFullPath
        {
            get
            {
                // A null directory falls back to the configured path; an empty one does not.
                return Path.Combine(_altDirectory ?? SDKAppSettings.ConfigPath, ConfigFileName);
            }
        }
        #endregion
    }
}
