/*
 * Ties an HIA adjustment to the memory that owns it. SetParentMemory stores the memory and hands
 * that memory's instrument to the base class. Subclasses can build on-position tooltips from the
 * taper length.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;
using System.Globalization;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public abstract class HIAMemoryAdjustmentBase : HIAAdjustmentBase, IMemoryAdjustment
    {

        protected IMemory m_parentMemory;
        #region IMemoryAdjustment Members

        public IMemory ParentMemory
        {
            get { return m_parentMemory; }
        }

        public void SetParentMemory(IMemory parentMemory)
        {
            m_parentMemory = parentMemory;
            // parentMemory must be non-null, because its ParentInstrument is read here.
            this.PassInstrumentToBaseClass(parentMemory.ParentInstrument);
        }
        #endregion

        protected virtual void LoadGainAdaptationToolTips()
        {
            List<string> tooltips = new List<string>();
            tooltips.Add(AudiologyTranslator.GetString(AudiologyStringKeys.Off));
            // The literal "{0}" survives this first format as a placeholder, and each call below
            // fills it with the position's value.
            string tooltipBase = string.Format(CultureInfo.CurrentCulture, "{0} {1} {2}", AudiologyTranslator.GetString(AudiologyStringKeys.RatioFrontEnd), "{0}", AudiologyTranslator.GetString(AudiologyStringKeys.RatioBackEnd));

            // With a taper of 4 positions the tooltips are Off, 5, 10 and 15. With 2 positions
            // they are Off and 10. With 1 position there is only Off.
            if (this.Taper.Count == 2)
            {
                // With only two taper positions, the single ratio tooltip uses a value of 10
                tooltips.Add(string.Format(CultureInfo.CurrentCulture, tooltipBase, 10));
            }
            else
            {
                // Otherwise each further position shows a value incremented by 5
                for (int i = 1; i < this.Taper.Count; i++)
                {
                    tooltips.Add(string.Format(CultureInfo.CurrentCulture, tooltipBase, i * 5));
                }
            }
            m_ToolTipList = tooltips.ToArray();
        }

    }

}
