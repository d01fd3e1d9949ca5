namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// This interface defines the set of methods that the <code>CommunicationAgent</code> uses to
    /// direct the <code>TaskExecutive</code> in its efforts to execute the <code>Task</code> objects that the agent generates.
    /// </summary>
    internal interface ITaskExecutive
    {
        // True is the execution is engaged, False is not.
        bool IsRunning
        {
            // Read only; it changes only through Startup and Shutdown.
            get;
        }


        /// <summary>
        /// Fire up the execution manager.
        /// </summary>
        void Startup();

        
        /// <summary>
        /// Shutdown Communications stuff.
        /// </summary>
        void Shutdown();

		/// <summary>
		/// Add a task to be executed
		/// </summary>
		/// <param name="task"></param>
		/// <returns></returns>
		bool AddTask(CommunicationAgent.Task task);

        /// <summary>
        /// invokeCallBack decides whether the callbacks of the removed tone tasks still run.
        /// </summary>
        void DeleteAllTaskToneGenerationTasks(bool invokeCallBack);

    	void ClearProgrammerFailureMode(string programmerSerialNumber);

		/// <summary>
		/// Only tasks belonging to the given agent are aborted; tasks of other agents stay queued.
		/// </summary>
		void AbortTasksForCommunicationAgent(CommunicationAgent commAgent);
	}
}
