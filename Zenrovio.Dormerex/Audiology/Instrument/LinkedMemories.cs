/*
 * Keeps the memories linked together within one parent Memories list, wrapping each public add,
 * remove or clear in a "Memory Link" undo transaction on the owning instrument and raising
 * LinkedMemoriesChanged afterwards. Changing ActiveMemoryLinkingStyle empties the links and then
 * raises ActiveMemoryLinkingStyleChanged; Add and LinkAllValidMemories skip memories the active
 * style rejects. The links can be saved and restored as a comma-separated string or as an int
 * list, and both forms are resolved against the parent list given to the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Zenrovio.Dormerex.Engineering.Instrument;
using System.Globalization;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public class LinkedMemories : List<IMemory>
    {
        public event EventHandler LinkedMemoriesChanged;
        public event EventHandler ActiveMemoryLinkingStyleChanged;

        /// <summary>
        /// Used by SetState, SetStateFromFastSerialization and LinkAllValidMemories to find
        /// memories by number.
        /// </summary>
        private readonly Memories m_parentMemories;
        public LinkedMemories(Memories parentMemories)
        {
            m_parentMemories = parentMemories;
        }

        /// <summary>
        /// Starts at the enum's default value, and MemoryIsLinkable returns false for any style
        /// other than TwoWay and OneWay.
        /// </summary>
        private MemoryLinkingStyle _activeMemoryLinkingStyle;
        public MemoryLinkingStyle ActiveMemoryLinkingStyle 
        { 
            get { return _activeMemoryLinkingStyle; }
            set 
            { 
                if(_activeMemoryLinkingStyle != value) 
                {
                    _activeMemoryLinkingStyle = value;

                    // Clear runs before the event, so style-changed handlers always see an empty
                    // list.
                    Clear();
                    OnActiveMemoryLinkingStyleChanged();
                }
            }
        }


        /// <summary>
        /// This sets up one transaction for clearing all linked memories. Avoid using this code path directly.
        /// </summary>
        public void Clear()
        {

            // The undo transaction and the change event happen only when something is removed, so
            // clearing an empty list records no undo step and raises no event.
            if(this.Count > 0)
            {
                // The instrument comes from the first linked memory; if that cast yields null, the
                // list is still cleared and the event raised, but no transaction is opened.
                AudiologyInstrumentBase instrument = this[0].ParentInstrument as AudiologyInstrumentBase;
                try
                {
                    if (instrument != null)
                    {
                        instrument.FireUndoTransactionBegin("Memory Link");
                    }
                    // These methods hide List<IMemory>'s members rather than overriding them, so a
                    // call made through a List<IMemory> reference goes straight to the base list
                    // with no transaction or event.
                    base.Clear();
                    OnLinkedMemoriesChanged();
                }
                finally
                {
                    if (instrument != null)
                    {
                        instrument.FireUndoTransactionEnd();
                    }
                }

            }
            else
            {
                base.Clear();
            }

        }

        /// <summary>
        /// Creates an audiology transaction at the level of memory and instument. At instrument level code, linking is performed to prevent sending action progress
        /// Avoid calling from a base level function base type function.
        /// </summary>
        /// <param name="memory"></param>

        public void Add(IMemory memory)
        {
            // Rejected memories are ignored without any event, and duplicates are skipped, so the
            // list never holds the same memory twice.
            if (!MemoryIsLinkable(memory))
                return;
            if (!this.Contains(memory))
            {
                (memory.ParentInstrument as AudiologyInstrumentBase).FireUndoTransactionBegin("Memory Link");
                try
                {
                    base.Add(memory);
                    OnLinkedMemoriesChanged();
                }
                finally
                {
                    (memory.ParentInstrument as AudiologyInstrumentBase).FireUndoTransactionEnd();
                }
            }
        }

        /// <summary>
        /// Creates an audiology transaction at the level of memory and instument.
        /// At instrument level code, linking is performed to prevent sending action progress.
        /// Avoid calling from a base level function base type function.
        /// </summary>
        /// <param name="collection"></param>
        public void AddRange(IEnumerable<IMemory> collection)
        {
            // One transaction covers the whole batch and one event is raised, and only if at least
            // one memory was added; unlike Add, no linkability check is made here.
            bool anyAdded = false;
            AudiologyInstrumentBase instrument = null;
            try
            {
                foreach (IMemory memory in collection)
                {
                    if (!this.Contains(memory))
                    {
                        // The transaction opens lazily on the first new memory, using that
                        // memory's instrument, so if nothing new is in the collection no
                        // transaction is opened.
                        if (instrument == null)
                        {
                            instrument = memory.ParentInstrument as AudiologyInstrumentBase;
                            instrument.FireUndoTransactionBegin("Memory Link");
                        }
                        base.Add(memory);
                        anyAdded = true;
                    }
                }
                if (anyAdded)
                    OnLinkedMemoriesChanged();
            }
            finally
            {
                // Ends the transaction even when adding throws, but only if one was begun.
                if (instrument != null)
                {
                    instrument.FireUndoTransactionEnd();
                }
            }
        }


        private void OnLinkedMemoriesChanged()
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            EventHandler handlers = this.LinkedMemoriesChanged;
            if (handlers != null)
                handlers(this, EventArgs.Empty);
        }

        private void OnActiveMemoryLinkingStyleChanged()
        {
            EventHandler handlers = this.ActiveMemoryLinkingStyleChanged;
            if (handlers != null)
                handlers(this, EventArgs.Empty);
        }

        /// <summary>
        /// Creates an audiology transaction at the level of memory and instument. 
        /// At instrument level code, linking is performed to prevent sending action progress.
        /// Avoid calling from a base level function base type function.
        /// </summary>
        /// <param name="memory"></param>
        public void Remove(IMemory memory)
        {
            // Removing a memory that is not linked does nothing and raises no event.
            if (this.Contains(memory))
            {
                (memory.ParentInstrument as AudiologyInstrumentBase).FireUndoTransactionBegin("Memory Link");
                try
                {
                    base.Remove(memory);
                    OnLinkedMemoriesChanged();
                }
                finally
                {
                    (memory.ParentInstrument as AudiologyInstrumentBase).FireUndoTransactionEnd();
                }

            }
        }

        public void SetState(string linkedMemoryState)
        {
            if(this.Count > 0)
            {
                // Existing links are dropped through base.Remove, so this step opens no
                // transaction and raises no event.
                foreach (var memory in m_parentMemories)
                {
                    if(this.Contains(memory))
                        base.Remove(memory);
                }
            }
            
            // An empty string only clears the links. Each entry is a position in the parent list,
            // so "0,2" links m_parentMemories[0] and m_parentMemories[2], each through Add with
            // its own transaction, linkability check and event.
            if(!linkedMemoryState.Equals(String.Empty))
            {
                foreach (string index in linkedMemoryState.Split(",".ToCharArray()))
                {
                    // Parses with the invariant culture to match GetState; a non-numeric entry
                    // throws FormatException, and an out-of-range one throws
                    // ArgumentOutOfRangeException.
                    this.Add(m_parentMemories[int.Parse(index, CultureInfo.InvariantCulture)]);
                }
            }

            // Raised even when nothing changed, so listeners always refresh after a restore.
            OnLinkedMemoriesChanged();
        }

        public string GetState()
        {
            // Writes each linked memory's MemoryIndex in list order, for example "0,3" for
            // memories 0 and 3; with no links the result is String.Empty.
            string linkedMemoriesState = String.Empty;
            if (this.Count > 0)
            {
                string[] linkedMemories = new string[this.Count];
                int index = 0;
                foreach (var memory in this)
                {
                    linkedMemories[index] = memory.MemoryIndex.ToString(CultureInfo.InvariantCulture);
                    index++;
                }
                linkedMemoriesState = string.Join(",", linkedMemories);
            }

            return linkedMemoriesState;
        }

        public List<int> GetStateForFastSerialization()
        {
            List<int> linkedMemoryState = new List<int>();

            // Same content as GetState but as integers, in list order.
            linkedMemoryState.AddRange(this.Select(mem => mem.MemoryIndex));

            return linkedMemoryState;
        }

        public void SetStateFromFastSerialization(List<int> listOfMemories)
        {
            // Bypasses the transactions, the linkability check and the duplicate check, and raises
            // a single event at the end.
            base.Clear();
            foreach (int memory in listOfMemories)
            {
                // Looks memories up by MemoryIndex rather than by position; when no memory
                // matches, Find returns null and that null is added.
                base.Add(m_parentMemories.Find(m => m.MemoryIndex == memory));
            }

            OnLinkedMemoriesChanged();
        }

        public bool MemoryIsLinkable(IMemory memory)
        {
            switch (this.ActiveMemoryLinkingStyle)
            {
                case MemoryLinkingStyle.TwoWay:
                    return MemoryIsTwoWayLinkable(memory);
                case MemoryLinkingStyle.OneWay:
                    return MemoryIsOneWayLinkable(memory);
            }

            return false;
        }

        public bool MemoryIsTwoWayLinkable(IMemory memory)
        {
            // Two-way linking rejects music MECO memories and accepts every other memory.
            if (memory.IsMusicMECOMemory())
                return false;

            return true;
        }

        public bool MemoryIsOneWayLinkable(IMemory memory)
        {
            if (memory.IsMusicMECOMemory())
                return false;

            var environment = memory.MemoryEnvironment;
            // Coil or loop environments, the three listed environments and auto-streaming memories
            // can never be one-way linked.
            if (environment.IsCoilOrLoopEnvironment() ||
                environment == MemoryEnvironment.CoSTContinuousAcousticOptimized ||
                environment == MemoryEnvironment.Offset ||
                environment == MemoryEnvironment.CoSTCoilReverseTelecoil ||
                memory.IsAutoStreamingMemory)
                return false;

            // For an offset-type environment, the memory with the same index on the other-side
            // instrument decides: a coil or loop environment there blocks the link. With no
            // other-side instrument, the memory is linkable.
            if (environment.GetMemoryEnvironmentType().IsOffsetEnvironment())
            {
                var otherSideInstrument = memory.ParentInstrument.GetOtherSideInstrument();
                if (otherSideInstrument != null)
                {
                    return !otherSideInstrument.GetMemory(memory.MemoryIndex).MemoryEnvironment.IsCoilOrLoopEnvironment();
                }
            }
            return true;
        }

        public void LinkAllValidMemories()
        {
            // Add filters out unlinkable and already-linked memories, so this links only what the
            // current style allows, with one transaction per added memory.
            foreach (var memory in m_parentMemories)
            {
                this.Add(memory);
            }
        }
    }
}
