/*
 * An observable list of Band objects whose Dispose only empties the list, which raises a reset
 * change notification.
 */
using System.Collections.ObjectModel;
using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public class Bands : ObservableCollection<Band>, IDisposable
    {
        public void Dispose()
        {
            Clear();
        }
    }
}
