/*
 * Switches the aids to a car memory while activity detection reports driving, and back to the
 * normal memory after the user has left the car. UpdateDispender hooks the aids' events and finds
 * the car memory index, and the next MemoriesReadyEvent calls Start, which subscribes to the
 * activity listener. Activity events fill ChangeAction or RevertAction and pass this object to
 * AutomaticMemoryChangeProcessor, which decides when to run them. Active-memory changes track
 * whether the car memory is current and record a manual switch made while driving, so the next
 * exit from the car keeps the user's choice.
 */
using System;
using System.Linq;
using System.Threading;
using evlaLio.Common;

namespace evlaLio.Location.Android
{
    public class CarMemoryDetection : System.IDisposable, evlaLio.Logic.IChangeMemoriesAutomatically
    {
        IActivityDetectionListener
            _listener;

        evlaLio.Logic.IBringTheGeoAidsToTheParty
            _aids;

        /// <summary>
        /// _currentlyInCarMemory mirrors whether the active memory is the car memory; _isInCar is
        /// the detected driving state, set on the first car event and cleared after the buffered
        /// non-car events or by Stop.
        /// </summary>
        bool _currentlyInCarMemory,
             _isInCar;

        /// <summary>
        /// _carMemoryIndex is -1 when no memory is marked as the car memory;
        /// _consectiveNonCarEvents counts non-car readings in a row while driving.
        /// </summary>
        int _carMemoryIndex,
            _consectiveNonCarEvents;

        /// <summary>
        /// Set when the user picks another memory while driving; cleared on the next exit from the
        /// car.
        /// </summary>
        bool _hasOverriden;

        /// <summary>
        /// Consecutive non-car readings needed before car mode ends, so one stray reading does not
        /// end it.
        /// </summary>
        const int ERROR_DETECTION_BUFFER_EVENTS = 3;

        bool _started;

        public event EventHandler AutomaticCarMemoryOverriden;

        public CarMemoryDetection()
        {
            _listener = new ActivityDetectionListener();
            _consectiveNonCarEvents = 0;

            _started = false;
        }

        private void HandleMemoriesReadyEvent(object sender, EventArgs e)
        {
            // Unsubscribes before starting, so Start runs once per UpdateDispender call and not on
            // every later memories-ready event.
            _aids.MemoriesReadyEvent -= HandleMemoriesReadyEvent;
            Logger.Debug("Starting Car Detection if needed. HandleMemoriesReady");
            Start();
        }

        private void HandleActiveMemoryChanged(object sender, evlaLio.Common.SideEventArgs e)
        {
            Logger.Debug("Handling Active Memory Change in car memory");

            // With no provider or active memory there is nothing to compare against, so detection
            // stops and the pending revert becomes a no-op.
            if (_aids.GetMemoryProvider() == null || _aids.GetMemoryProvider().ActiveMemory == null)
            {
                Logger.Debug("CarEnvironmentStrategy, HandleActiveMemoryChanged, 1st if block");
                Stop();
                return;
            }

            Logger.Debug("Memory changed to: " + _aids.GetMemoryProvider().ActiveMemory.MemoryIndex + " Car memory is index: " + _carMemoryIndex);

            if (_aids.GetMemoryProvider().ActiveMemory.MemoryIndex == _carMemoryIndex)
            {
                _currentlyInCarMemory = true;
            }
            else
            {
                _currentlyInCarMemory = false;
            }

            // When the sides hold different memories the override check is skipped, but the flag
            // above has already been updated.
            if (_aids.IsTheCurrentMemoryDifferentPerSide())
            {
                return;
            }

            Logger.Debug("Checking conditions for user manually overrode car memory");
            Logger.Debug("currentlyInCarMemory: "+_currentlyInCarMemory + " IsCarMemorySet: " + IsCarMemorySet() + " IsInCar: "+_isInCar);
            // Example: car memory is index 3, the user is driving and switches to memory 1, so all
            // four conditions hold and the override is recorded; later switches during the same
            // drive raise nothing until the flag is cleared.
            if (!_currentlyInCarMemory && IsCarMemorySet() && _isInCar && !_hasOverriden)
            {
                Logger.Debug("Overriding car memory");
                UserManuallyOverrodeCarMemoryWhileDriving();
            }
        }

        public void UpdateDispender(evlaLio.Logic.IBringTheGeoAidsToTheParty aids)
        {
            _aids = aids;

            // Removing before adding keeps a repeated call with the same aids from subscribing the
            // handlers twice.
            _aids.ActiveMemoryChanged -= HandleActiveMemoryChanged;
            _aids.MemoriesReadyEvent -= HandleMemoriesReadyEvent;

            _aids.ActiveMemoryChanged += HandleActiveMemoryChanged;
            _aids.MemoriesReadyEvent += HandleMemoriesReadyEvent;

            UpdateCarMemoryIndex();
        }

        void UpdateCarMemoryIndex()
        {
            _carMemoryIndex = -1;
            if (_aids != null && _aids.GetMemoryProvider() != null)
            {
                // SingleOrDefault gives null when no memory is marked as the car memory and throws
                // if more than one is.
                var carMemory = _aids.GetMemoryProvider().GetAllMemories().SingleOrDefault(x => x.IsCarMemory);
                if (carMemory != null)
                    _carMemoryIndex = carMemory.MemoryIndex;
            }
        }

        public void Start()
        {
            Logger.Debug("START() car memory detector");

            UpdateCarMemoryIndex();
            // Without a car memory nothing is subscribed; _started stops a second subscription and
            // a second EnableCarMemory when Start runs again, while the buffer is still reset.
            if (IsCarMemorySet())
            {
                Logger.Debug("Car memory is set. starting if not already. STATUS: " + _started);
                _consectiveNonCarEvents = 0;
                if (!_started)
                {
                    _listener.ActivityUpdated -= HandleActivityUpdated;
                    _listener.ActivityUpdated += HandleActivityUpdated;
                    _listener.EnableCarMemory();
                    _started = true;
                }
            }
        }

        public void Stop()
        {
            Logger.Debug("STOP() car memory detector");

            _isInCar = false;

            UpdateCarMemoryIndex();

            Logger.Debug("Stopping. STATUS: " + _started);

            if (_started)
            {
                _listener.DisableCarMemory();
                _listener.ActivityUpdated -= HandleActivityUpdated;
                _started = false;
            }

            // Replaces any pending revert with a no-op before handing this to the processor, so
            // stopping does not write the normal memory back.
            RevertAction = new Action<bool>((bool applyMemoryChange) =>
                {
                    Logger.Debug("In RevertAction() CarMemory() -- Doing nothing");
                });
            evlaLio.Logic.AutomaticMemoryChangeProcessor.RevertMemoryChange(this);
        }
            
        void HandleActivityUpdated(object sender, evlaLio.Location.Android.ActivityDetectionChangedEventArgs e)
        {
            Logger.Debug("Activity Updated: " + e.DetectedActivity);

            if (!IsCarMemorySet())
            {
                return;
            }

            // A car reading between non-car readings restarts the count, so only consecutive
            // non-car readings end car mode.
            if (e.DetectedActivity.IsInCar() && _consectiveNonCarEvents > 0)
            {
                Logger.Debug("Resetting buffer since we got car event");
                _consectiveNonCarEvents = 0;
            }

            Logger.Debug("IsInCar is: " +_isInCar +" carMemoryIndex: "+_carMemoryIndex);
            // Only the change into the car builds a ChangeAction; further car readings while
            // _isInCar is set add nothing.
            if (!_isInCar && e.DetectedActivity.IsInCar())
            {
                _consectiveNonCarEvents = 0;
                _isInCar = true;

                ChangeAction = () => 
                    {
                        Logger.Debug("In ChangeAction() CarMemory()");
                        // Returns false without writing when the memory lists are not loaded or
                        // the car memory is already active; otherwise it writes the car index to
                        // all aids and returns true.
                        if (!IsAidsAvailable() || _currentlyInCarMemory)
                        {
                            Logger.Debug("should go to car but aids not available or already in car memory");
                            return false;
                        }

                        Logger.Debug("Writing memory in car mode: " + _carMemoryIndex);

                        _aids.WriteActiveMemoryToAllPeripherals(_carMemoryIndex, true, CancellationToken.None);

                        _currentlyInCarMemory = true;
                        return true;
                    };
                evlaLio.Logic.AutomaticMemoryChangeProcessor.ApplyMemoryChangeEventually(this);
            }
            else if (_isInCar && !e.DetectedActivity.IsInCar())
            {
                // We need to maintain a buffer of X events that return stationary before we go into normal mode (reapplyOverrides)
                _consectiveNonCarEvents += 1;
                // With a buffer of 3, the first and second non-car readings only count; the third
                // resets the state and builds the revert.
                if (_consectiveNonCarEvents < ERROR_DETECTION_BUFFER_EVENTS)
                {
                    Logger.Debug("Not in car anymore but waiting for more confirmations: "+_consectiveNonCarEvents);
                    return;
                }

                Logger.Debug("IsInCar but detected no longer in car so revert to previous. isCurrentlyInCar: " + _currentlyInCarMemory);

                _consectiveNonCarEvents = 0;
                _isInCar = false;

                // After a manual override the revert does nothing, and the flag is cleared for the
                // next drive.
                if (_hasOverriden)
                {
                    RevertAction = new Action<bool>((bool applyMemoryChange) =>
                        {
                            Logger.Debug("In RevertAction() Has Overriden -- Doing nothing");
                        });
                    
                    _hasOverriden = false;
                }
                else 
                {
                    RevertAction = new Action<bool>((bool applyMemoryChange) =>
                        {
                            // The normal memory is written only when the processor passes true and
                            // the memory lists are loaded.
                            if (IsAidsAvailable() && applyMemoryChange)
                            {
                                Logger.Debug("In RevertAction() CarMemory() -- Changing to normal");
                                _aids.WriteActiveMemoryToAllPeripherals(Constants.NormalMemoryIndex, true, CancellationToken.None);
                            }
                        });
                }
                evlaLio.Logic.AutomaticMemoryChangeProcessor.RevertMemoryChange(this);
            }
        }

        private void UserManuallyOverrodeCarMemoryWhileDriving()
        {
            Logger.Debug("Has overriden set to true");
            _hasOverriden = true;

            if (AutomaticCarMemoryOverriden != null)
            {
                AutomaticCarMemoryOverriden(this, EventArgs.Empty);
            }
        }

        bool IsAidsAvailable()
        {
            if (_aids == null)
            {
                return false;
            }

            var memProvider = _aids.GetMemoryProvider();
            // The aids count as available only when the provider and both its professional and
            // custom memory lists are non-null.
            if (memProvider == null 
                || memProvider.ProfessionalMemories == null 
                || memProvider.CustomMemories == null)
            {
                return false;
            }

            return true;
        }

        #region IDisposable implementation

        /// <summary>
        /// Unhooks from the aids and the listener, then disposes the listener and sets _listener to
        /// null.
        /// </summary>
        public void Dispose()
        {
            Logger.Debug("Disposing of car memory detector.");

            if (_aids != null)
            {
                _aids.ActiveMemoryChanged -= HandleActiveMemoryChanged;
                _aids.MemoriesReadyEvent -= HandleMemoriesReadyEvent;
            }

            if (_listener != null)
            {
                _listener.ActivityUpdated -= HandleActivityUpdated;
                _listener.DisableCarMemory();
                _listener.Dispose();
                _listener = null;
            }
            _started = false;
        }

        bool IsCarMemorySet()
        {
            // UpdateCarMemoryIndex stores -1 when there is no car memory, so any index of 0 or
            // more counts as set.
            return _carMemoryIndex >= 0;
        }

        #endregion

        #region IChangeMemoriesAutomatically implementation

        public bool IsActive
        {
            get;
            set;
        }

        public Func<bool> ChangeAction
        {
            get;
            private set;
        }

        public Action<bool> RevertAction
        {
            get;
            private set;
        }

        public int MemoryChangePriority
        {
            // Fixed priority that this source reports to AutomaticMemoryChangeProcessor.
            get { return evlaLio.Logic.AutomaticMemoryChangePriority.CarMemoryPriority; }
        }

        #endregion
    }
}
