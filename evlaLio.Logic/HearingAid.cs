using System;
using System.Collections.Generic;
using evlaLio.Common;
using evlaLio.Data;

namespace evlaLio.Logic
{
    /// <summary>
    /// Concrete implementation of a hearing aid.  This object holds the 
    /// properties and commands of a hearing aid.  Under normal circumstances,
    /// there is only one of these objetcs created per hearing aid.
    /// </summary>
    public class HearingAid:IHearingAid
    {
        #region Member Variables

        /// <summary>
        /// The peripheral ID of the hearing aid.
        /// </summary>
        private string _id;

        /// <summary>
        /// My memory store.
        /// </summary>
        private MemoryDatabaseMediator _mediator;

        #endregion

        #region Public Properties

        /// <summary>
        /// Stores the laterality of the device.
        /// </summary>
        public Side Side { get; set; }

        /// <summary>
        /// Gets or sets the ID of the other hearing aid (the device).
        /// </summary>
        /// <value>The pair identifier.</value>
        public string OtherID { get; set; }

        /// <summary>
        /// Gets or sets the device's identifier.
        /// </summary>
        /// <value>The device Identifier.</value>
        public string ID
        {
            // Each assignment replaces the memory store with a new GeoMemoryStore keyed by the new
            // ID, so memories added under an earlier ID are no longer reachable through this aid.
            get { return _id; }
            set { 
                _id = value;
                // Uses the property getter, which already returns the value just stored, so the
                // store is keyed by the incoming ID.
                _mediator = new MemoryDatabaseMediator (new GeoMemoryStore (ID)); 
            }
        }

        /// <summary>
        /// Gets or sets the battery status.
        /// </summary>
        /// <value>The battery status.</value>
        public int BatteryLevel { get; set; }

        /// <summary>
        /// Gets or sets the volume.
        /// </summary>
        /// <value>The volume.</value>
        public int Volume { get; set; }

        /// <summary>
        /// Gets or sets the return level.
        /// </summary>
        /// <value>The return level.</value>
        public int ReturnLevel { get; set; }

        /// <summary>
        /// Gets or sets the hearing aid's signal strength.
        /// </summary>
        /// <value>The signal strength.</value>
        public int SignalStrength { get; set; }

        /// <summary>
        /// Gets or sets the hearing aid's tinnitus level.
        /// </summary>
        /// <value>The tinnitus level.</value>
        public int TinnitusLevel { get; set; }

        /// <summary>
        /// 1=muted
        /// 0=unmuted
        /// </summary>
        /// <value>The state of the tinnitus mute.</value>
        public int TinnitusMuteState { get; set; }

        /// <summary>
        /// Gets or sets the TinnitusReturnLevel.
        /// </summary>
        /// <value>The TinnitusReturnLevel.</value>
        public int TinnitusReturnLevel { get; set; }

        /// <summary>
        /// Gets or sets the TinnitusDefaultLevel.
        /// </summary>
        /// <value>The TinnitusDefaultLevel.</value>
        public int TinnitusDefaultLevel { get; set; }

        /// <summary>
        /// Gets or sets the enabled memories.
        /// </summary>
        /// <value>The enabled memories.</value>
        public List<int> TinnitusEnabledMemories { get; set; }

        /// <summary>
        /// Gets or sets the power on gain percentage.
        /// </summary>
        /// <value>The power on gain percentage.</value>
        public double PowerOnGainPercent { get; set; }

        /// <summary>
        /// Starts as NotApplicable, so an aid that never reports streaming shows neither Active nor
        /// inactive.
        /// </summary>
        private FeatureState _isStreaming = FeatureState.NotApplicable;

        /// <summary>
        /// Gets or sets whether the aid is streaming or not.
        /// </summary>
        /// <value>The aid's streaming status.</value>
        public FeatureState StreamingStatus
        {
            get { return _isStreaming; }
            // Only a transition to Active records the volume; leaving streaming keeps the last
            // snapshot, so PreStreamingVolume stays available after streaming ends.
            set 
            { 
                _isStreaming = value; 
                if (_isStreaming == FeatureState.Active)
                {
                    // Snapshots the current Volume, so Volume must be set before StreamingStatus
                    // turns Active for the snapshot to reflect pre-streaming level. Setting Active
                    // twice overwrites the snapshot with whatever Volume is then.
                    PreStreamingVolume = Volume;
                }


            }
        }

		private FeatureState _noiseControl = FeatureState.NotApplicable;

		public FeatureState NoiseControl
		{
			get { return _noiseControl; }
			set { _noiseControl = value; }
		}

		public FeatureSupport SupportsNoiseControl { get; set; }

        /// <summary>
        /// Tells if the aid is curretly reconnecting after a lost connection,
        /// or if the sides are connecting with each other.
        /// </summary>
        /// <value><c>true</c> if this instance is reconnecting; otherwise, <c>false</c>.</value>
        public bool IsReconnecting { get; set; }

        /// <summary>
        /// The aid's manufacturer.
        /// </summary>
        /// <value>The manufacturer.</value>
        public string Manufacturer { get; set; }

		/// <summary>
		/// Defaults to NotAvailable until a tier is assigned.
		/// </summary>
		public Tier ProductTier { get; set; } = Tier.NotAvailable;


        /// <summary>
        /// Pre-streaming Volume Control value
        /// </summary>
        /// <value>The pre-streaming volume.</value>
        public int PreStreamingVolume {get; private set;}

        /// <summary>
        /// Gets or sets the raw firmware version bytes.
        /// </summary>
        /// <value>The firmware version bytes.</value>
        public Byte[] FirmwareVersion { get; set; }
        #endregion

        /// <summary>
        /// Constructor to intialize a hearing aid.  This method sets the POG value
        /// to the not applicable value.
        /// </summary>
        public HearingAid ()
        {
            // Minus one marks power on gain as not applicable; a real percentage is never
            // negative, so callers can test for it.
            PowerOnGainPercent = -1d;
        }

        /// <summary>
        /// Returns the geo memory store.
        /// </summary>
        /// <returns>The geo memory store.</returns>
        public IMemoryProvider GetGeoMemories ()
        {
            return _mediator;
        }

        /// <summary>
        /// Adds the memory.
        /// </summary>
        /// <remarks>Should only be called before connected to HA</remarks>
        /// <param name="memoryID">Memory identifier.</param>
        public void AddMemory (int memoryID)
        {
            // The mediator only exists once ID has been set, so adding a memory without an ID
            // would dereference a null store; failing loudly here gives a clear error instead.
            if (ID == null)
            {
                Logger.Error ("memory added before we even have a hearing aid id in HearingAid.AddMemory");

                throw new InvalidOperationException ("Whoa, so somebody is trying to give us memories before we have a hearing aid ID. Call the cops!");
            }

            _mediator.AddMemory (memoryID);
        }

        #region Memory Provider Delegates

        /// <summary>
        /// The active professional memory
        /// </summary>
        /// <value>The active professional memory.</value>
        public IGeoMemory ActiveProfessionalMemory
        {
            get {
                // The mediator is null until ID is assigned, so these delegates return null rather
                // than throwing for an aid without an ID.
                return (_mediator != null) ? _mediator.ActiveProfessionalMemory : null;
            }
        }

        /// <summary>
        /// The active custom memory
        /// </summary>
        /// <value>The active custom memory.</value>
        public IGeoMemory ActiveCustomMemory
        {
            get {
                return (_mediator != null) ? _mediator.ActiveCustomMemory : null;
            }
        }

        /// <summary>
        /// Get the active memory.  If there is custom memory on the aid, this will
        /// return the custom memory.  Otherwise, it will return the current
        /// professional memory.
        /// </summary>
        /// <value>The active memory.</value>
        public IGeoMemory ActiveMemory
        {
            get {
                return (_mediator != null) ? _mediator.ActiveMemory : null;
            }
        }

        /// <summary>
        /// Gets the custom memory on aid.
        /// </summary>
        /// <value>The custom memory on aid.</value>
        public IGeoMemory CustomOnAid
        {
            get {
                return (_mediator != null) ? _mediator.CustomOnAid : null;
            }
        }

        /// <summary>
        /// Gets the professional memories.
        /// </summary>
        /// <value>The professional memories.</value>
        public List<IGeoMemory> ProfessionalMemories
        {
            get {
                return (_mediator != null) ? _mediator.ProfessionalMemories : null;
            }
        }

        /// <summary>
        /// Gets the custom memories.
        /// </summary>
        /// <value>The custom memories.</value>
        public IReadOnlyList<IGeoMemory> CustomMemories
        {
            get {
                return (_mediator != null) ? _mediator.CustomMemories : null;
            }
        }

        /// <summary>
        /// Tells whether the aid supports autostreaming or not
        /// </summary>
        /// <value>If the aid supports autostreaming.</value>
        public FeatureSupport SupportsAutostreaming
        {
            get {
                // No mediator or no professional memories yet means support cannot be decided, so
                // Unknown is returned instead of NotSupported.
                if (_mediator == null || _mediator.ProfessionalMemories.Count == 0)
                {
                    return FeatureSupport.Unknown;
                }
                // Support is inferred purely from the presence of a professional memory at the
                // autostream memory index; for example, memories at indices 0 and 1 only would
                // give NotSupported if that index is neither.
                if (!ProfessionalMemories.Exists(mem => mem.MemoryIndex == Constants.AutostreamMemoryIndex))
                {
                    return FeatureSupport.NotSupported;
                }
                return FeatureSupport.Supported;
            }
        }

        /// <summary>
        /// If all of the professional memories have been loaded by the aid instance.
        /// </summary>
        /// <value><c>true</c> if all professional memories already loaded; otherwise, <c>false</c>.</value>
        public bool AreAllProfessionalMemoriesLoaded { get; set; }

        /// <summary>
        /// Backing field with plain get and set; no side effects on change.
        /// </summary>
        private AutostreamingState _isAutostreamingFeatureOn;

        public AutostreamingState IsAutostreamingFeatureOn
        {
            get { return _isAutostreamingFeatureOn; }
            set { _isAutostreamingFeatureOn = value; }
        }
        #endregion

    }
}
