/*
 * An observable list of channels whose Dispose only empties the list, which raises a reset change
 * notification.
 */
using System.Collections.ObjectModel;
using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public class Channels : ObservableCollection<IChannel>, IDisposable
    {
        public void Dispose()
        {
            Clear();
        }
    }
}
