namespace Zenrovio.Dormerex.Audiology
{
    using System.Collections.Generic;

    /// <summary>
    /// Acoustic plumbing item model
    /// </summary>
    public class AcousticPlumbingItems : List<AcousticPlumbingItem>
    {
        /// <summary>
        /// Gets the mfg default AP item.
        /// </summary>
        public AcousticPlumbingItem ManufacturingDefault
        {
            get
            {
                // Returns the first flagged item in list order and ignores any later ones; returns
                // null when none is flagged.
                foreach (var item in this)
                {
                    if (item.IsMfgDefault)
                    {
                        return item;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the current fitting's default AP item.
        /// </summary>
        public AcousticPlumbingItem FittingDefault
        {
            get
            {
                // Same rule as ManufacturingDefault, using IsFittingDefault.
                foreach (var item in this)
                {
                    if (item.IsFittingDefault)
                    {
                        return item;
                    }
                }

                return null;
            }
        }
    }
}
