/*
 * Carries one progress report of an initial instrument read. It holds the read transaction, the
 * programmer side it ran on, and whether the read has finished. All three values are fixed at
 * construction and exposed read-only.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    public partial class InitialReadProgressEventArgs : EventArgs
    {
        private IInstrumentReadTransaction  _readTransaction;
        private Side _side;
        private bool _readComplete;

        public InitialReadProgressEventArgs(IInstrumentReadTransaction readTransaction, Side side, bool readComplete)
        {
            _readTransaction = readTransaction;
            _side = side;
            _readComplete = readComplete;
        }

        /// <summary>
        /// Get ReadTransaction
        /// </summary>
        public IInstrumentReadTransaction ReadTransaction
        {
            get { return _readTransaction; }
        }

        /// <summary>
        /// Get programmer channel: Left or Right
        /// </summary>
        public Side Side
        {
            get { return _side; }
        }

        /// <summary>
        /// Set only by the constructor, and nothing here checks it against the state of the
        /// transaction.
        /// </summary>
        public bool ReadComplete
        {
            get { return _readComplete; }
        }
    }
}
