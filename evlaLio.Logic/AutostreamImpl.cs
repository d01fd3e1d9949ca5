/*
 * Implements IAutostream and IChangeMemoriesAutomatically with bodies that do nothing or return
 * fixed values: IsAutostreaming is false, DefaultAutostreamingMemory is null, and
 * CreateCustomMemoryCopy returns a task whose action is empty. Create and the constructor accept
 * their arguments without storing them, so the instance holds no dispenser or fitting state. Only
 * the memory-change members carry state: IsActive is a plain auto-property and
 * MemoryChangePriority reads a shared constant.
 */
using System;
using evlaLio.Audiology;
using evlaLio.Common;
using evlaLio.Data;
using System.Threading.Tasks;
namespace evlaLio.Logic
{
    public class AutostreamImpl : IAutostream, IChangeMemoriesAutomatically
    {    
        public void InterruptAutostream()
        {}

        public void SwitchAutostreamMemories(FeatureState state, FittingSide side)
        {}

        public void DeleteMemoriesIfNeeded()
        {}

        public void ForceUpdateAutostreamMemory()
        {}

        public bool IsAutostreaming()
        {
            return false;
        }
        public event EventHandler<EventArgs> AutostreamToggled;

        public void GetAutostreamingStateAndUpdateModel(HearingAid aid, FittingSide fittingSide)
        {}

        public void TurnAutostreamingOffIfInconsistentPerSide()
        {}

        public void ToggleAutostreaming(bool enable, bool refreshActiveMemory)
        {}

        public void SaveApplicableAutostreamMemoriesAsCurrentActiveMemory()
        {}

        public void DeleteMemoriesIfNeeded(int memoryIndex)
        {}

        /// <summary>
        /// The task runs an empty lambda on the thread pool and completes right after, so awaiting
        /// it returns without touching any memory; both arguments are ignored.
        /// </summary>
        public Task CreateCustomMemoryCopy(int professionalMemoryIndex, string memoryName)
        {
            return Task.Run(() => {});
        }

        public IGeoMemory DefaultAutostreamingMemory
        {
            get
            {
                return null;
            }
        }

        #region IChangeMemoriesAutomatically implementation
        public AutostreamImpl(IBringTheGeoAidsToTheParty aids)
        {}

        /// <summary>
        /// Only the dispenser is passed on, and the constructor discards it as well; fitting and
        /// updateModelImmediately are not used.
        /// </summary>
        public static IAutostream Create(IFittingDispenser aids, IFitting fitting, Action<int> updateModelImmediately)
        {
            return new AutostreamImpl(aids);
        }


        /// <summary>
        /// Read from AutomaticMemoryChangePriority so autostream ranks against other automatic
        /// memory changers through one shared constant.
        /// </summary>
        public int MemoryChangePriority => AutomaticMemoryChangePriority.AutoStreamPriority;


        public bool IsActive { get; set; }

        /// <summary>
        /// The protected setters let a derived class assign ChangeAction and RevertAction; this
        /// class never sets them, so on a plain instance both stay null.
        /// </summary>
        public Func<bool> ChangeAction { get; protected set; }


        public Action<bool> RevertAction { get; protected set; }
        #endregion
    }

}
