using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
	/// <summary>
	/// Keys that are registered as unsupported are silently refused by Add. Enumerating yields the
	/// adjustment values, not key-value pairs.
	/// </summary>
	public class InstrumentAdjustments : Dictionary<string, IInstrumentAdjustment>, IEnumerable<IInstrumentAdjustment>, IDisposable
	{
		private readonly List<string> _unsupportedAdjustmentKeys = new List<string>();
		private bool _disposing;

		#region IEnumerable Members

		public new IEnumerator<IInstrumentAdjustment> GetEnumerator()
		{
			return Values.GetEnumerator();
		}

		#endregion

		#region Public Indexers

		/// <summary>
		/// Returns null for a missing key instead of throwing.
		/// </summary>
		public new IInstrumentAdjustment this[string key]
		{
			get
			{
				IInstrumentAdjustment adj = null;
				TryGetValue(key, out adj);
				return adj;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Hides Dictionary.Add, so a call through the base type bypasses the unsupported-key
		/// check.
		/// </summary>
		public new void Add(string key, IInstrumentAdjustment adj)
		{
			if (_unsupportedAdjustmentKeys.Contains(key))
				return;

			base.Add(key, adj);
		}

        #endregion

		#region IDisposable Members

		/// <summary>
		/// Gets a value that indicates whether this instance has been disposed.
		/// <value><c>true</c> if this instance is disposed; 
		/// otherwise, <c>false</c>.</value>
		/// </summary>
		protected bool Disposed { get; private set; }

		/// <summary>
		/// Cleans up resources, especially those not managed by the CLR (Common Language Runtime)
		/// </summary>
		public void Dispose()
		{
			// Guards against repeat and reentrant disposal.
			if (_disposing || Disposed)
				return;
			_disposing = true;
			PerformDispose();
		}

		protected virtual void PerformDispose()
		{
			_unsupportedAdjustmentKeys.Clear();
			// Disposes the adjustments before Clear, so they are released while they are still
			// reachable.
			foreach (IAdjustment adj in this)
			{
				if(adj is IDisposable)
					((IDisposable) adj).Dispose();
			}
			Clear();
			Disposed = true;
		}

		#endregion

		#region IUnsupportedAdjustmentKeysProvider implementation

		/// <summary>
		/// Instruct the manager to utilize the specified key to identify unsupported adjustments.
		/// </summary>
		/// <param name="key">The key.</param>
        public void AddUnsupportedAdjustmentKey(string key)
        {
            if (key == null)
            {
                return;
            }

			if (_unsupportedAdjustmentKeys.Contains(key))
				return;

			// A key that is already present cannot be marked unsupported. A null key is ignored.
			if (ContainsKey(key)) //unsupport is only applicable to missing keys
				return;

			_unsupportedAdjustmentKeys.Add(key);
		}

		/// <summary>
		/// Indicates whether the specified key identifies an unsupported adjustment.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns></returns>
		public bool HasUnsupportedAdjustmentKey(string key)
		{
			return _unsupportedAdjustmentKeys.Contains(key);
		}

        #endregion
    }
}
