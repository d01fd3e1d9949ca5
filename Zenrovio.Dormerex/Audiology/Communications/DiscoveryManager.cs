/*
 * Drives wireless aid discovery through a small state machine held in State. Each start method
 * swaps in a state object, and each end method swaps back to an idle one via ChangeState, which
 * ends the old state before starting the new one under _stateLock. States talk to the
 * CommunicationAgent through Begin/End pairs: setting DiscoveryMode or EnableDiscoveryAgeOut
 * starts a Begin call whose callback is bound to whichever state is current at that moment, and
 * that callback lets the state begin collecting results. Status changes from the agent arrive in
 * HandleWirelessAidsDiscoveredStatusChanged, lose their null nodes, are offered to the running
 * state and are then republished as WirelessAidsDiscovered.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.NetworkInformation;
using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Data;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

#endregion

namespace Zenrovio.Dormerex.Audiology.Communications {
	/// <summary>
	/// Built only with a non-null agent, whose status event it subscribes to for its whole life;
	/// Dispose releases that subscription.
	/// </summary>
	public sealed class DiscoveryManager : IDisposable {
		#region Constants

		/// <summary>
		/// One logger shared by all managers; the nested DiscoveryState keeps its own with a
		/// different prefix.
		/// </summary>
		private static readonly ILog m_log = BasicLogManager.GetLogger(typeof(DiscoveryManager));

		#endregion

		#region Variables

		/// <summary>
		/// Last mode handed to the agent through the DiscoveryMode setter; the states' completion
		/// handlers read it back to decide whether to begin a collection.
		/// </summary>
		private DiscoveryMode _discoveryMode;
		/// <summary>
		/// StartWirelessDiscovery and EndWirelessDiscovery dispatch on this value, and
		/// EndWirelessDiscovery resets it to Off.
		/// </summary>
		private WirelessDiscoveryMethod _discoveryMethod;
		/// <summary>
		/// When true, the next batch forwarded while a state is running is not republished as
		/// WirelessAidsDiscovered. ChangeState sets it on each move out of IdleState, and the
		/// status handler clears it after skipping one batch.
		/// </summary>
		private bool _ignoreFirstDiscoveryCollection;
		#endregion

		#region Private Methods

		private string getPreamble() {
            return "DiscoveryManager:";
	    }

		/// <summary>
		/// Each helper checks the level before concatenating the prefix, but the caller's message
		/// has already been built by then.
		/// </summary>
		private void LogInfoEntry(string message) {
			   if (m_log.IsInfoEnabled) {
					m_log.Info(getPreamble() + message);
				}
		  }

		  private void LogInfoEntry(string message, Exception e) {
			   if (m_log.IsInfoEnabled) {
					m_log.Info(getPreamble() + message, e);
				}
		  }

		  private void LogDebugEntry(string message) {
			   if (m_log.IsDebugEnabled) {
					m_log.Debug(getPreamble() + message);
				}
		  }

		  private void LogDebugEntry(string message, Exception e) {
			   if (m_log.IsDebugEnabled) {
					m_log.Debug((getPreamble() + message), e);
				}
		  }


		private void LogErrorEntry(string message) {
			   if (m_log.IsErrorEnabled) {
					m_log.Error((getPreamble() + message));
				}
		  }

		private void LogErrorEntry(string message, Exception e) {
			   if (m_log.IsErrorEnabled) {
					m_log.Error((getPreamble() + message), e);
				}
		  }

		#endregion
		/// <summary>
		/// Cached value of the last EnableDiscoveryAgeOut request, starting true;
		/// SelfAnnouncePeriodicState reads it in its completion handler.
		/// </summary>
		private bool _enableAgeOut=true;
		/// <summary>
		/// Guards State and _discoveryMethod. Monitor locks are re-entrant, so ChangeState can take
		/// the lock again while StartWirelessDiscovery, EndWirelessDiscovery or the status handler
		/// already holds it.
		/// </summary>
		private Object _stateLock = new Object();

		/// <summary>
		/// A StartupState is the first state, and its StartState only leaves IsRunning false, so no
		/// mode is sent to the agent until the first ChangeState.
		/// </summary>
		internal DiscoveryManager(CommunicationAgent agent) {
			if (agent == null) {
				throw new ArgumentNullException("agent");
			}
			CommunicationAgent = agent;
			CommunicationAgent.WirelessAidsDiscoveredStatusChanged += HandleWirelessAidsDiscoveredStatusChanged;
			State = new StartupState(this);
			State.StartState();
		}

		/// <summary>
		/// The raisers for these events are all called from state code running under _stateLock, so
		/// subscribers run while that lock is held.
		/// </summary>
		public event EventHandler<WirelessAidsDiscoveredEventArgs> WirelessAidsDiscovered;
		public event EventHandler WirelessAidsDiscoveryStarted;
		public event EventHandler WirelessAidsDiscoveryStopped;
		public event EventHandler ManualSolicitedDiscoveryComplete;

		public WirelessDiscoveryMethod DiscoveryMethod {
			get {
				lock (_stateLock) {
					return _discoveryMethod;
				}
			}

			// Changing the method while a state is running throws ApplicationException; set it
			// while idle, then call StartWirelessDiscovery.
			set {
				lock (_stateLock) {
					if (State.IsRunning) {
						throw new ApplicationException("The discovery method can not be changed while running!");
					}

					LogDebugEntry(String.Format(CultureInfo.InvariantCulture, "DiscoveryMethod set to {0}", value.ToString()));
					_discoveryMethod = value;
				}
			}
		}

		/// <summary>
		/// IdleState and StartupState always report false here; the other states report true from
		/// their StartState until EndState.
		/// </summary>
		public bool IsRunning {
			get {
				lock (_stateLock) {
					return State.IsRunning;
				}
			}
		}

		
		internal DiscoveryMode DiscoveryMode {
			get {
				return _discoveryMode;
			}
			set {
				LogDebugEntry(String.Format(CultureInfo.InvariantCulture, "DiscoveryMode set to {0}", value.ToString()));
				// The callback is bound to the state current at this moment. Because ChangeState
				// assigns State before calling StartState, a mode set inside StartState reports
				// back to the new state, while one set inside EndState reports to the old one.
				CommunicationAgent.BeginSetWirelessDiscoveryMode((State as DiscoveryState).SetWirelessDiscoveryModeCallback, null, value);
				_discoveryMode = value;
			}
		}


		internal bool EnableDiscoveryAgeOut {
			get {
				return _enableAgeOut;
			}
			set {
				LogDebugEntry(String.Format(CultureInfo.InvariantCulture, "EnableDiscoveryAgeOut set to {0}", value.ToString()));
				// Same binding rule as DiscoveryMode: the completion runs the current state's
				// HandleEnableDiscoveryAgeOutComplete. The third argument is always false from
				// here.
				CommunicationAgent.BeginEnableDiscoveryAgeOut((State as DiscoveryState).EnableDiscoveryAgeOutCallback, null, false,value);
				_enableAgeOut = value;
			}
		}
 
		/// <summary>
		/// Each start helper throws AudiologyException if a state is already running. Off, or any
		/// value not listed, throws ArgumentException.
		/// </summary>
		public void StartWirelessDiscovery() {
			LogDebugEntry("Entering DiscoveryManager.StartWirelessDiscovery().");
			try {
				lock (_stateLock) {
					switch (_discoveryMethod) {
						case WirelessDiscoveryMethod.CallForAllAids:
							OneCallForAllAids();
							break;
						case WirelessDiscoveryMethod.AutoDiscovery:
							StartAutoDisocovery();
							break;
						case WirelessDiscoveryMethod.ManualDiscovery:
							StartManualDiscovery();
							break;
						case WirelessDiscoveryMethod.SelfAnnouncePeriodic:
							StartSelfAnnouncePeriodic();
							break;
						default:
							throw new ArgumentException("Invalid Wireless Discovery Method to Start Discovery");
					}
				}
			}
			finally {
				LogDebugEntry("Exiting DiscoveryManager.StartWirelessDiscovery().");
			}
		}

		/// <summary>
		/// The end helper must match the state that is running. CallForAllAids and Off fall to the
		/// default branch, which simply switches to a fresh IdleState. If a helper throws,
		/// _discoveryMethod keeps its value because the reset below is skipped.
		/// </summary>
		public void EndWirelessDiscovery() {
			LogDebugEntry("Entering DiscoveryManager.EndWirelessDiscovery().");
			try {
				lock (_stateLock) {
					switch (_discoveryMethod) {
						case WirelessDiscoveryMethod.AutoDiscovery:
							EndAutoDiscovery();
							break;
						case WirelessDiscoveryMethod.ManualDiscovery:
							EndManualDiscovery();
							break;
						case WirelessDiscoveryMethod.SelfAnnouncePeriodic:
							EndSelfAnnouncePeriodic();
							break;
						default:
							ChangeState(new IdleState(this));
							break;
					}

					_discoveryMethod = WirelessDiscoveryMethod.Off;
				}
			}
			finally {
				LogDebugEntry("Exiting DiscoveryManager.EndWirelessDiscovery().");
			}
		}

		/// <summary>
		/// All four start helpers share this guard; for example, calling StartWirelessDiscovery
		/// twice with AutoDiscovery throws on the second call, because AutoDiscoveryState set
		/// IsRunning in its StartState.
		/// </summary>
		private void StartAutoDisocovery() {
			if (State.IsRunning) {
				throw new AudiologyException("The discovery manager must not be asked to start new discovery until it is finished or stopped from finishing the previous discovery state.");
			}

			ChangeState(new AutoDiscoveryState(this));
		}

		/// <summary>
		/// All three end helpers go idle only if the current state is the type their start helper
		/// created. For example, setting AutoDiscovery and calling EndWirelessDiscovery without
		/// starting finds IdleState and throws.
		/// </summary>
		private void EndAutoDiscovery() {
			if (State is AutoDiscoveryState) {
				ChangeState(new IdleState(this));
			}
			else {
				throw new AudiologyException("The discovery manager must not be asked to stop a discovery task via an end method different than the start method that started it.");
			}
		}

		private void StartManualDiscovery() {
			if (State.IsRunning) {
				throw new AudiologyException("The discovery manager must not be asked to start new discovery until it is finished or stopped from finishing the previous discovery state.");
			}

			ChangeState(new ManualDiscoveryState(this));
		}

		private void EndManualDiscovery() {
			if (State is ManualDiscoveryState) {
				ChangeState(new IdleState(this));
			}
			else {
				throw new AudiologyException("The discovery manager must not be asked to stop a discovery task via an end method different than the start method that started it.");
			}
		}

		private void StartSelfAnnouncePeriodic() {
			if (State.IsRunning) {
				throw new AudiologyException("The discovery manager must not be asked to start new discovery until it is finished or stopped from finishing the previous discovery state.");
			}

			ChangeState(new SelfAnnouncePeriodicState(this));
		}

		private void EndSelfAnnouncePeriodic() {
			if (State is SelfAnnouncePeriodicState) {
				ChangeState(new IdleState(this));
			}
			else {
				throw new AudiologyException("The discovery manager must not be asked to stop a discovery task via an end method different than the start method that started it.");
			}
		}

		/// <summary>
		/// Unlike the other methods, the state started here moves itself back to idle on the first
		/// status change it receives.
		/// </summary>
		private void OneCallForAllAids() {
			if (State.IsRunning) {
				throw new AudiologyException("The discovery manager must not be asked to start new discovery until it is finished or stopped from finishing the previous discovery state.");
			}

			ChangeState(new OneCallForAllAidsState(this));
		}

		#region Discovery State Machine

		/// <summary>
		/// Set first in the constructor, replaced through ChangeState and cleared in Dispose.
		/// </summary>
		internal IDiscoveryState State { get; set; }

		/// <summary>
		/// Base for all states. It tracks IsRunning, holds the pending collection's handle, and
		/// turns the agent's mode and age-out completions into overridable hooks.
		/// </summary>
		internal abstract class DiscoveryState : IDiscoveryState {
			#region Protected Methods

			/// <summary>
			/// Called after the agent finishes a mode change started through
			/// DiscoveryManager.DiscoveryMode; the discovering states use it to begin a collection
			/// once their mode is confirmed.
			/// </summary>
			protected abstract void HandleDiscoveryModeChangeComplete();

			#endregion

            
             private static readonly ILog m_log = BasicLogManager.GetLogger(typeof(DiscoveryState));
            
            private string getPreamble() {
                return "DiscoveryState:";
		    }

		protected void LogInfoEntry(string message) {
			  if (m_log.IsInfoEnabled) {
					m_log.Info(getPreamble() + message);
				}
		  }

		protected void LogInfoEntry(string message, Exception e) {
			  if (m_log.IsInfoEnabled) {
					m_log.Info(getPreamble()+message, e);
				}
		  }

		protected void LogDebugEntry(string message) {
			  if (m_log.IsDebugEnabled) {
					m_log.Debug(getPreamble() + message);
				}
		  }

		protected void LogDebugEntry(string message, Exception e) {
			  if (m_log.IsDebugEnabled) {
					m_log.Debug((getPreamble() + message), e);
				}
		  }


		protected void LogErrorEntry(string message) {
			  if (m_log.IsErrorEnabled) {
					m_log.Error((getPreamble() + message));
				}
		  }

		protected void LogErrorEntry(string message, Exception e) {
			  if (m_log.IsErrorEnabled) {
					m_log.Error((getPreamble() + message), e);
				}
		  }

		
		private bool _isRunning;
		protected readonly CommunicationAgent _communicationAgent;



            /// <summary>
            /// The manager's agent is copied once, and the callbacks below use that copy.
            /// </summary>
            public DiscoveryState(DiscoveryManager discoveryManager) {
				if (discoveryManager == null) {
					throw new ArgumentNullException("discoveryManager");
				}

				DiscoveryManager = discoveryManager;
				_communicationAgent = discoveryManager.CommunicationAgent;
                IsRunning = false;
                AsyncResult = null;
            }

            public bool IsRunning {
                get { return _isRunning; }
                protected set { _isRunning = value; }
            }

            public DiscoveryManager DiscoveryManager { get; private set; }

            /// <summary>
            /// Handle of this state's BeginCollectDiscoveryResults call, or null if none was begun.
            /// </summary>
            public IAsyncResult AsyncResult { get; set; }

            /// <summary>
            /// Subclasses call this to mark themselves running; IdleState and StartupState do not,
            /// so they never run.
            /// </summary>
            public virtual void StartState() {
                IsRunning = true;
            }

            /// <summary>
            /// Raises WirelessAidsDiscoveryStopped only if this state was running, so leaving
            /// Startup or Idle fires no stop event. Subclasses end their own work before calling
            /// here.
            /// </summary>
            public virtual void EndState() {
                if (IsRunning) {
                    DiscoveryManager.OnWirelessDiscoveryStopped();
                }
                IsRunning = false;
            }

            /// <summary>
            /// If EndSetWirelessDiscoveryMode throws, the hook is not run; the same holds for the
            /// age-out callback below.
            /// </summary>
            internal void SetWirelessDiscoveryModeCallback(IAsyncResult iar) {
                _communicationAgent.EndSetWirelessDiscoveryMode(iar);
                HandleDiscoveryModeChangeComplete();
            }

			internal void EnableDiscoveryAgeOutCallback(IAsyncResult iar) {
				_communicationAgent.EndEnableDiscoveryAgeOut(iar);
				HandleEnableDiscoveryAgeOutComplete();
			}



            /// <summary>
            /// Does nothing by default. The manager calls it only while the state is running, and
            /// only after null nodes have been removed.
            /// </summary>
            internal virtual void HandleWirelessAidsDiscoveredStatusChanged(object sender, WirelessAidsDiscoveredEventArgs e) {
            }

            protected virtual void HandleEnableDiscoveryAgeOutComplete() {
            }
        }

        /// <summary>
        /// Placeholder used from construction until the first ChangeState; it never runs.
        /// </summary>
        internal class StartupState : DiscoveryState {
            public StartupState(DiscoveryManager discoveryManager)
                : base(discoveryManager) {
            }

            public override void StartState() {
                IsRunning = false; // This state has no action since it only exists for class initialization.
            }

            /// <summary>
            /// Throws if reached, although the manager only forwards while IsRunning is true, which
            /// this state never sets.
            /// </summary>
            internal override void HandleWirelessAidsDiscoveredStatusChanged(object sender, WirelessAidsDiscoveredEventArgs e) {
                LogErrorEntry("Entering StartupState.HandleWirelessAidsDiscoveredStatusChanged which is not valid; exception to be thrown!");
                throw new InvalidOperationException("This should NEVER be called when the DiscoveryManager is in an Startup state.");
            }

            protected override void HandleDiscoveryModeChangeComplete() {
                IsRunning = false; // This state has no action since it only exists for class initialization.
            }
        }

        internal interface IDiscoveryState {
            DiscoveryManager DiscoveryManager { get; }
            bool IsRunning { get; }
            void StartState();
            void EndState();
        }

        /// <summary>
        /// Resting state after any discovery ends; entering it asks the agent to turn discovery
        /// Off. It does not call base.StartState, so IsRunning stays false.
        /// </summary>
        internal class IdleState : DiscoveryState {
            public IdleState(DiscoveryManager discoveryManager)
                : base(discoveryManager) {
            }

            public override void StartState() {
                LogDebugEntry("Entering IdleState.StartState().");
                DiscoveryManager.DiscoveryMode = DiscoveryMode.Off;
                LogDebugEntry("Exiting IdleState.StartState().");
            }

            internal override void HandleWirelessAidsDiscoveredStatusChanged(object sender, WirelessAidsDiscoveredEventArgs e) {
                LogErrorEntry("Entering IdleState.HandleWirelessAidsDiscoveredStatusChanged which is not valid; exception to be thrown!");
                // Like StartupState, this throws, but the manager skips states that are not
                // running, and this one never runs.
                throw new InvalidOperationException("This should NEVER be called when the DiscoveryManager is in an Idle state.");
            }

            protected override void HandleDiscoveryModeChangeComplete() {
                IsRunning = false; // This state has completed Discovery and is ready for another.
            }
        }

        /// <summary>
        /// Periodic call-for-all discovery. StartState raises the started event, marks the state
        /// running and requests CallForAllAidsPeriodic; the mode confirmation then begins a
        /// collection, which EndState ends if it was begun.
        /// </summary>
        internal class AutoDiscoveryState : DiscoveryState {
            public AutoDiscoveryState(DiscoveryManager discoveryManager)
                : base(discoveryManager) {
            }

            public override void StartState() {
                LogDebugEntry("Entering AutoDiscoveryState.StartState().");
                DiscoveryManager.OnWirelessDiscoveryStarted();
                base.StartState();
                DiscoveryManager.DiscoveryMode = DiscoveryMode.CallForAllAidsPeriodic;
                LogDebugEntry("Exiting AutoDiscoveryState.StartState().");
            }

            public override void EndState() {
                LogDebugEntry("Entering AutoDiscoveryState.EndState().");
                if (AsyncResult != null) {
                    DiscoveryManager.CommunicationAgent.EndCollectDiscoveryResults(AsyncResult);
                    AsyncResult = null;
                }
                base.EndState();
                LogDebugEntry("Exiting AutoDiscoveryState.EndState().");
            }

            protected override void HandleDiscoveryModeChangeComplete() {
                // The manager's mode is read when the callback runs, so if another mode was set in
                // the meantime, nothing is begun.
                var mode = DiscoveryManager.DiscoveryMode;
                if (mode == DiscoveryMode.CallForAllAidsPeriodic) {
                    // Each collection request uses a one-second TimeSpan and true.
                    AsyncResult = DiscoveryManager.CommunicationAgent.BeginCollectDiscoveryResults(new TimeSpan(0, 0, 1), true);
                }
            }
        }

        internal class ManualDiscoveryState : DiscoveryState {
            /// <summary>
            /// Limit for the solicited-change counter below; the fourth forwarded change is the one
            /// that completes manual discovery.
            /// </summary>
            private const int MAX_SOLICITED_DISCOVERY_COUNT = 3;
            private int _solicitedDiscoveryCount;
            /// <summary>
            /// Tells the age-out completion handler which step is finishing: true after
            /// StartState's request, false after EndState's.
            /// </summary>
            private bool _ageOutEnabled = true;

            public ManualDiscoveryState(DiscoveryManager discoveryManager)
                : base(discoveryManager) {
            }

            public override void StartState() {
                LogDebugEntry("Entering ManualDiscoveryState.StartState().");
                DiscoveryManager.OnWirelessDiscoveryStarted();
				base.StartState();
				_ageOutEnabled = true;
				// This starts a chain: age-out off completes, HandleEnableDiscoveryAgeOutComplete
				// requests CallForAllAidsPeriodic, and that mode's confirmation begins the
				// collection.
				DiscoveryManager.EnableDiscoveryAgeOut = false;
                LogDebugEntry("Exiting ManualDiscoveryState.StartState().");
            }

            public override void EndState() {
                LogDebugEntry("Entering ManualDiscoveryState.EndState().");
				_ageOutEnabled = false;
				// The completion of this request reaches this same instance, because the callback
				// is bound before ChangeState replaces State. With _ageOutEnabled false, it ends
				// any pending collection.
				DiscoveryManager.EnableDiscoveryAgeOut = true;
                base.EndState();
                LogDebugEntry("Exiting ManualDiscoveryState.EndState().");
            }

            internal override void HandleWirelessAidsDiscoveredStatusChanged(object sender, WirelessAidsDiscoveredEventArgs e) {
                LogDebugEntry("Entering ManualDiscoveryState.HandleWirelessAidsDiscoveredStatusChanged().");
                base.HandleWirelessAidsDiscoveredStatusChanged(sender, e);
                // Trace: the first three forwarded changes raise the count from 0 to 3. The fourth
                // finds 3, raises ManualSolicitedDiscoveryComplete, moves the count to 4 and
                // requests ListenForSelfAnnouncePeriodic. Later changes match neither branch, so
                // this happens once per state instance.
                if (_solicitedDiscoveryCount == MAX_SOLICITED_DISCOVERY_COUNT) {
                    DiscoveryManager.OnManualSolicitedDiscoveryComplete();
                    _solicitedDiscoveryCount++;
                    DiscoveryManager.DiscoveryMode = DiscoveryMode.ListenForSelfAnnouncePeriodic;
                }
                else if (_solicitedDiscoveryCount < MAX_SOLICITED_DISCOVERY_COUNT) {
                    _solicitedDiscoveryCount++;
                }
                LogDebugEntry("Exiting ManualDiscoveryState.HandleWirelessAidsDiscoveredStatusChanged().");
            }

            protected override void HandleDiscoveryModeChangeComplete() {
                var mode = DiscoveryManager.DiscoveryMode;
                // Only the periodic call-for-all mode begins a collection here, so confirming
                // ListenForSelfAnnouncePeriodic after the fourth change begins none.
                if (mode == DiscoveryMode.CallForAllAidsPeriodic) {
                    AsyncResult = DiscoveryManager.CommunicationAgent.BeginCollectDiscoveryResults(new TimeSpan(0, 0, 1), true);
                }
            }
			protected override void HandleEnableDiscoveryAgeOutComplete() {
				if (_ageOutEnabled)
					DiscoveryManager.DiscoveryMode = DiscoveryMode.CallForAllAidsPeriodic;
				else {
					if (AsyncResult != null) {
						_communicationAgent.EndCollectDiscoveryResults(AsyncResult);
						AsyncResult = null;
					}
				}
			}
        }

        /// <summary>
        /// Listens for periodic self-announcements. StartState turns age-out off; the completion
        /// then requests ListenForSelfAnnouncePeriodic, and that mode's confirmation begins the
        /// collection.
        /// </summary>
        internal class SelfAnnouncePeriodicState : DiscoveryState {
            public SelfAnnouncePeriodicState(DiscoveryManager discoveryManager)
                : base(discoveryManager) {
            }

            public override void StartState() {
                LogDebugEntry("Entering SelfAnnouncePeriodicState.StartState().");
                DiscoveryManager.OnWirelessDiscoveryStarted();
                base.StartState();
				DiscoveryManager.EnableDiscoveryAgeOut = false;
                LogDebugEntry("Exiting SelfAnnouncePeriodicState.StartState().");
            }

            public override void EndState() {
                LogDebugEntry("Entering SelfAnnouncePeriodicState.EndState().");
                if (AsyncResult != null) {
                    DiscoveryManager.CommunicationAgent.EndCollectDiscoveryResults(AsyncResult);
                    AsyncResult = null;
                }
				// Age-out is re-enabled by calling the agent directly rather than through the
				// manager property, so no completion callback is routed to a state.
				DiscoveryManager.CommunicationAgent.EnableDiscoveryAgeOut(true);
                base.EndState();
                LogDebugEntry("Exiting SelfAnnouncePeriodicState.EndState().");
            }

            protected override void HandleDiscoveryModeChangeComplete() {
                var mode = DiscoveryManager.DiscoveryMode;
                if (mode == DiscoveryMode.ListenForSelfAnnouncePeriodic) {
                    AsyncResult = DiscoveryManager.CommunicationAgent.BeginCollectDiscoveryResults(new TimeSpan(0, 0, 1), true);
                }
            }
			protected override void HandleEnableDiscoveryAgeOutComplete() {
				// Reads the manager's cached flag, which StartState's request has just set to
				// false.
				if (!DiscoveryManager.EnableDiscoveryAgeOut)
				   DiscoveryManager.DiscoveryMode = DiscoveryMode.ListenForSelfAnnouncePeriodic;
			}

        }

        /// <summary>
        /// Single call for all aids that ends itself. Unlike the others, it requests CallForAllAids
        /// before marking itself running.
        /// </summary>
        internal class OneCallForAllAidsState : DiscoveryState {
            public OneCallForAllAidsState(DiscoveryManager discoveryManager)
                : base(discoveryManager) {
            }

            public override void StartState() {
                LogDebugEntry("Entering OneCallForAllAidsState.StartState().");
                DiscoveryManager.OnWirelessDiscoveryStarted();
                DiscoveryManager.DiscoveryMode = DiscoveryMode.CallForAllAids;
                base.StartState();
                LogDebugEntry("Exiting OneCallForAllAidsState.StartState().");
            }

            public override void EndState() {
                LogDebugEntry("Entering OneCallForAllAidsState.EndState().");
                DiscoveryManager.CommunicationAgent.EndCollectDiscoveryResults(AsyncResult);
                base.EndState();
                LogDebugEntry("Exiting OneCallForAllAidsState.EndState().");
            }

            internal override void HandleWirelessAidsDiscoveredStatusChanged(object sender, WirelessAidsDiscoveredEventArgs e) {
                LogDebugEntry("Entering OneCallForAllAidsState.HandleWirelessAidsDiscoveredStatusChanged().");
                // ChangeState re-enters _stateLock, which the manager's handler already holds.
                // Afterwards the handler still publishes this batch, because leaving idle for this
                // state set _ignoreFirstDiscoveryCollection to false.
                DiscoveryManager.ChangeState(new IdleState(DiscoveryManager));
                LogDebugEntry("Exiting OneCallForAllAidsState.HandleWirelessAidsDiscoveredStatusChanged().");
            }

            protected override void HandleDiscoveryModeChangeComplete() {
                var mode = DiscoveryManager.DiscoveryMode;
                if (mode == DiscoveryMode.CallForAllAids) {
                    AsyncResult = DiscoveryManager.CommunicationAgent.BeginCollectDiscoveryResults(new TimeSpan(0, 0, 1), true);
                }
            }
        }

		#endregion

		/// <summary>
		/// Ends the old state, decides the skip flag if the old state is IdleState, then assigns
		/// State before StartState, which the setters' callback binding relies on. Example: Idle to
		/// AutoDiscovery sets the flag true, Idle to OneCallForAllAids sets it false, and Startup
		/// to any state leaves it unchanged.
		/// </summary>
		internal void ChangeState(IDiscoveryState state) {
			LogDebugEntry("Entering DiscoveryManager.ChangeState().");
			try {
				if (state == null) {
					throw new ArgumentNullException("state");
				}

				lock (_stateLock) {
					State.EndState();
					if (State is IdleState) {
                        _ignoreFirstDiscoveryCollection = !(state is OneCallForAllAidsState);
					}
					State = state;
					State.StartState();
				}
			}
			finally {
				LogDebugEntry("Exiting DiscoveryManager.ChangeState().");
			}
		}

		/// <summary>
		/// Set in the constructor and cleared by Dispose, which uses it to tell whether it has
		/// already run.
		/// </summary>
		internal CommunicationAgent CommunicationAgent { get; private set; }

		internal void OnWirelessDiscoveryStarted() {
			LogDebugEntry(("Firing the WirelessAidsDiscoveryStarted event."));
			if (WirelessAidsDiscoveryStarted != null) {
				WirelessAidsDiscoveryStarted(this, new EventArgs());
			}
		}

		internal void OnWirelessDiscoveryStopped() {
			LogDebugEntry("Firing the OnWirelessDiscoveryStopped event.");
			if (WirelessAidsDiscoveryStopped != null) {
				WirelessAidsDiscoveryStopped(this, new EventArgs());
			}
        }

		/// <summary>
		/// A null args throws even when nobody is subscribed.
		/// </summary>
		internal void OnWirelessAidsDiscovered(WirelessAidsDiscoveredEventArgs args) {
			LogDebugEntry("Firing the OnWirelessAidsDiscovered event.");
			if (args == null) {
				throw new ArgumentNullException("args");
			}
			if (WirelessAidsDiscovered != null) {
				WirelessAidsDiscovered(this, args);
			}
		}

		internal void OnManualSolicitedDiscoveryComplete() {
			LogDebugEntry("Firing the OnManualSolicitedDiscoveryComplete event.");
			if (ManualSolicitedDiscoveryComplete != null) {
				ManualSolicitedDiscoveryComplete(this, new EventArgs());
			}
		}

        #region Event Handlers

        private void HandleWirelessAidsDiscoveredStatusChanged(object sender, WirelessAidsDiscoveredEventArgs e) {
			LogDebugEntry("Entering DiscoveryManager.HandleWirelessAidsDiscoveredStatusChanged().");
			try {
				// This locks _stateLock, so it serializes with DiscoveryMethod, IsRunning and
				// ChangeState.
				lock (_stateLock) {
					// The reported nodes may contain null entries next to valid ones.
					var validNodes = new List<WirelessAidDiscoveryInfo>(e.Nodes).FindAll(node =>
						{
						    return (node != null);
						});

					var newArgs = new WirelessAidsDiscoveredEventArgs(validNodes.ToArray(), e.Error);
                
					// When no state is running, as in Idle or Startup, the batch is dropped
					// without being forwarded or published.
					if (State.IsRunning) {
						(State as DiscoveryState).HandleWirelessAidsDiscoveredStatusChanged(sender, newArgs);
						LogDebugEntry(String.Format(CultureInfo.InvariantCulture, "{0} valid nodes discovered.",
														newArgs.Nodes.Length));
                        // The state handler has already run, even for a batch that is then skipped
                        // here.
                        if (_ignoreFirstDiscoveryCollection)
                        {
                            _ignoreFirstDiscoveryCollection = false;
                        }
                        else
                        {
                            OnWirelessAidsDiscovered(newArgs);
                        }
					}
				}
			}
			finally {
				LogDebugEntry("Exiting DiscoveryManager.HandleWirelessAidsDiscoveredStatusChanged().");
			}
        }

        #endregion
        #region IDisposable Implementation

        /// <summary>
        /// Goes idle first, so a running state ends its work and raises the stopped event. It then
        /// drops the state and unsubscribes; a second call does nothing because the agent is
        /// already null.
        /// </summary>
        public void Dispose() {
			if (CommunicationAgent != null) {
				ChangeState(new IdleState(this));
				State = null;
				CommunicationAgent.WirelessAidsDiscoveredStatusChanged -= HandleWirelessAidsDiscoveredStatusChanged;
				CommunicationAgent = null;
			}
        }
        #endregion
    }
	/// <summary>
	/// Classifies ProgrammerType values by the members listed; any other value returns false from
	/// both methods.
	/// </summary>
	public static class ProgrammerTypeExtensions {
         
        public static bool IsBLEProgrammer(this ProgrammerType type) {
            // Both members accepted here are also among those that IgnoreComPort returns true for.
            return (type == ProgrammerType.BLEProgrammer) || (type == ProgrammerType.NoahlinkWireless);
        }

		public static bool IgnoreComPort(this ProgrammerType type) {
			switch (type) {
				case ProgrammerType.USBWirelessProgrammer:
				case ProgrammerType.SpeedPortProgrammer:
				case ProgrammerType.BLEProgrammer:
				case ProgrammerType.NoahlinkWireless:
					return true;
			}
			return false;
		}		
    }
}
