using System;
using System.Xml;
using System.Xml.XPath;
using Audiology.Instrument;
using Engineering.Firmware.Data;
using Engineering.Firmware.Memory;
using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.Audiology.Communications.Tasks;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.Communications
{
	public partial class CommunicationAgent : ICommunicationAgent 
	{
		#region SHARC DETECTED

		public IAsyncResult BeginAreOtherSharcsDetected(AsyncCallback userCallback, object stateObject, bool calledExternally)
		{
			// calledExternally is forwarded so that TestPreconditions can treat calls from outside
			// the agent differently from internal ones.
			TestPreconditions(calledExternally);

			// Create a task.
			Task task = new TaskAreOtherSharcsDetected(userCallback, stateObject, this);

			// In multi-threaded mode the task is queued on the executive and this method returns
			// at once. Otherwise Execute runs the whole task inline, and the task is already
			// complete when it is returned.
			if (IsMultiThreaded)
				TaskExecutive.Instance.AddTask(task);
			else
				task.Execute();

			return task;

		}

		public bool EndAreOtherSharcsDetected(IAsyncResult result)
		{
			TestPreconditions();

			// Extract and test the task type
			TaskAreOtherSharcsDetected taskAreOtherSharcsDetected = result as TaskAreOtherSharcsDetected;
			if (taskAreOtherSharcsDetected == null)
				throw new ArgumentException("Invalid IAsyncResult argument for EndAreOtherSharcsDetected");

			// Only a queued task has to be waited for; in single-threaded mode Begin already ran
			// it to completion.
			if (IsMultiThreaded)
				taskAreOtherSharcsDetected.WaitOne();

			// ThrowException rethrows, on the caller's thread, the failure that the task captured
			// during execution.
			if (taskAreOtherSharcsDetected.Exception != null)
				taskAreOtherSharcsDetected.ThrowException();

			return taskAreOtherSharcsDetected.AreOtherSharcsDetected;
		}

		#endregion


		#region REMOTE CONTROL ADDRESS COLLECTION

		public uint RemoteControlAddressCollection(TimeSpan collectionDuration)
		{
			TestPreconditions();

			// Zero repeat interval makes this a one-shot collection. calledExternally is false
			// because the call originates inside the agent.
			IAsyncResult asyncResult = BeginRemoteControlAddressCollection(null, null, TimeSpan.Zero, collectionDuration, false);
			EndRemoteControlAddressCollection(asyncResult);

			// The cast always succeeds because the result came from
			// BeginRemoteControlAddressCollection. End has already rethrown any failure, so the
			// address is read only after a successful run.
			return ((TaskRemoteControlAddressCollection)asyncResult).RemoteControlAddress;
		}

		public IAsyncResult BeginRemoteControlAddressCollection(AsyncCallback userCallback, object stateObject, TimeSpan taskRepeatInterval, TimeSpan collectionDuration, bool calledExternally)
		{
			TestPreconditions(calledExternally);

			// Create a task.
			Task task = new TaskRemoteControlAddressCollection(userCallback, stateObject, this, taskRepeatInterval, collectionDuration);

			if (IsMultiThreaded)
				TaskExecutive.Instance.AddTask(task);
			else
				task.Execute();

			return task;
		}

		public void EndRemoteControlAddressCollection(IAsyncResult result)
		{
			TestPreconditions();

			// Extract and test the task type
			TaskRemoteControlAddressCollection taskRemoteControlAddressCollection = result as TaskRemoteControlAddressCollection;
			if (taskRemoteControlAddressCollection == null)
				throw new ArgumentException("Invalid IAsyncResult argument for EndRemoteControlAddressCollection");

			if (IsMultiThreaded)
				taskRemoteControlAddressCollection.WaitOne();

			if (taskRemoteControlAddressCollection.Exception != null)
				taskRemoteControlAddressCollection.ThrowException();
		}

		#endregion

		#region WIRELESS PROGRAMMER CONFIGURATION

		/** @defgroup GetUSBWirelessProgrammerConfig Get USB Wireless Programmer Configuration
		 * <hr>
		 * <table border="0">
		 *  <tr>
		 *	 <td width="120"><b>Async. Action</b></td>       <td width="20">:</td>  <td>Retrieving the configuration of a USB Wireless Programmer</td></tr>
		 *  <tr><td width="120"><b>Sync. Action</b></td>      <td width="20">:</td>  <td>None</td></tr>
		 *  <tr><td width="120"><b>Service</b></td>           <td width="20">:</td>  <td>Programming</td></tr>
		 *  <tr><td width="120"><b>Expected States</b></td>   <td width="20">:</td>  <td>Programmer is Open; Aid is Not Discovered.</td></tr>
		 *  <tr><td width="120"><b>Resulting States</b></td>  <td width="20">:</td>  <td>No State Change.</td></tr>
		 * </table>
		 * <B>Detailed Information</B>\n\n
		 * The usage of GetUSBWirelessProgrammerConfig() MUST result in achieving the Expected States listed above. 
		 * The Resulting States of GetUSBWirelessProgrammerConfig() will reside in the XML customer 
		 * device configuration structure.\n\n
		 *
		 * The format of the XmlNode returned would be as follows:\n
		 * @verbatim
		 * <Device Address="1" DeviceName="CC1" FirmwareVersion="2.0.6" SerialNumber="Wireless Programmer001" SWRevision="2.0.6" ConfigurationVersion="0"> 
		 * @endverbatim
		 * For a detailed description of the ProgrammerConfiguration XML,  \latexonly\autoref{appendix_ProgrammerConfiguration} \endlatexonly.\n\n
		 *
		 * <b>Prerequisites</b>\n
		 * <I>All Styles</I>\n
		 * The Programmer must be Open, and the Aid must NOT be Discovered.\n\n
		 *
		 * <I>Async Style</I>\n
		 * See above.\n\n
		 *
		 * <I>EAP style</I>\n
		 * The IAsyncResult must be correct for this call, or an argument exception will be generated.\n
		 * EndGetUSBWirelessProgrammerConfig() must be called after BeginGetUSBWirelessProgrammerConfig() to close the async request.\n\n
		 *
		 * <I>Sync Style</I>\n
		 * GetUSBWirelessProgrammerConfig() blocks until the operation is complete.
		 *
		 * @retval XmlDocument a document containing the programmer configurations
		 * @exception ArgumentException thrown if this routine was called with an IAsyncResult parameter 
		 *						       coming from a different routine other than their corresponding Begin call
		 * @exception ApiErrorException thrown if the error code returned from the service layer is non zero
		 * @exception ApiError custom type
		 * @exception Exception  Base class for all .Net exceptions.
		 * @exception DependencyErrorException thrown if the USB Wireless Programmer Driver is Not available.
		 * @exception NotInitializedException        This exception is thrown when the programmer has not been initialized.\n\n
		 *		
		 * @sa IHiaCommunicationsAgent_BeginGetUSBWirelessProgrammerConfig\n
		 * @sa IHiaCommunicationsAgent_EndGetUSBWirelessProgrammerConfig\n
		 * @sa IHiaCommunicationsAgent_GetUSBWirelessProgrammerConfig \n
		 * \n This external tag (or link) goes to the documentation of your desired spot.
		 * \link IHiaCommunicationsAgent_GetUSBWirelessProgrammerConfig Zenrovio.Hia.Audiology.CommunicationsAgent.GetUSBWirelessProgrammerConfig() \endlink 
		 * \n This internal tag (or link) only works within documentation of the same library.
		 * \ref IHiaCommunicationsAgent_GetUSBWirelessProgrammerConfig "Zenrovio.Hia.Audiology.CommunicationsAgent.GetUSBWirelessProgrammerConfig()"	
		*/
		/** \anchor GetUSBWirelessProgrammerConfig */
		public IAsyncResult BeginGetUSBWirelessProgrammerConfig()
		{
			// Unlike the Begin calls that branch on IsMultiThreaded, this one always queues on the
			// task executive, so End must wait on another thread to complete the task.
			TestPreconditions();

			// Create a task.
			TaskGetUSBWirelesssProgrammerConfiguration task = new TaskGetUSBWirelesssProgrammerConfiguration(null, null, this);
			TaskExecutive.Instance.AddTask(task);

			return task;

		}

		public XmlDocument EndGetUSBWirelessProgrammerConfig(IAsyncResult asyncResult)
		{
			TestPreconditions();

			// Extract and test the task type
			TaskGetUSBWirelesssProgrammerConfiguration taskGetUSBWirelesssProgrammerConfiguration = asyncResult as TaskGetUSBWirelesssProgrammerConfiguration;
			if (taskGetUSBWirelesssProgrammerConfiguration == null)
				throw new System.ArgumentException("Invalid IAsyncResult argument for EndGetUSBWirelessProgrammerConfig");

			// A task with a non-zero RepeatDuration is rescheduled over and over and never signals
			// completion, so WaitOne would block forever. Such a task is cancelled silently, and
			// the End call returns whatever the task holds at that moment. A one-shot task is
			// waited on until it finishes.
			if (taskGetUSBWirelesssProgrammerConfiguration.RepeatDuration != TaskExecutive.TimeDiff.Zero)
				taskGetUSBWirelesssProgrammerConfiguration.SilentCancel();
			else
				taskGetUSBWirelesssProgrammerConfiguration.WaitOne();

			if (taskGetUSBWirelesssProgrammerConfiguration.Exception != null)
				taskGetUSBWirelesssProgrammerConfiguration.ThrowException();

			return taskGetUSBWirelesssProgrammerConfiguration.USBWirelessProgrammerConfiguration;
		}

		/*! @} */	// Members of GetUSBWirelessProgrammerConfig

		public XmlDocument GetUSBWirelessProgrammerConfig()
		{
			// The synchronous form passes IsMultiThreaded as calledExternally. It then chains
			// Begin and End, blocking until the queued task completes.
			TestPreconditions(IsMultiThreaded);
			IAsyncResult iar = this.BeginGetUSBWirelessProgrammerConfig();
			return this.EndGetUSBWirelessProgrammerConfig(iar);
		}


		/** @defgroup SetWirelessEnabledAndFirmwareLoggingLevel Set Wireless Enabled and Firmware Logging Level
		 * <hr>
	 	* <table border="0">
		 * <tr>
		 *	 <td width="140"><b>Async. Action</b></td>       <td width="20">:</td>  <td>Setting the wireless logging enabled variable and firmware logging level word</td></tr>
		 * <tr><td width="140"><b>Sync. Action</b></td>       <td width="20">:</td>  <td>None</td></tr>
		 * <tr><td width="140"><b>Service</b></td>            <td width="20">:</td>  <td>Programming</td></tr>
		 * <tr><td width="140"><b>Expected States</b></td>    <td width="20">:</td>  <td>Programmer is Open; Aid is Not Discovered.</td></tr>
		 * <tr><td width="140"><b>Resulting States</b></td>   <td width="20">:</td>  <td>No State Change.</td></tr>
		 * </table>
		 * <B>Detailed Information</B>\n\n
		 * The usage of SetWirelessEnabledAndFirmwareLoggingLevel() MUST result in achieving the 
		 * Expected States listed above. The Resulting States of 
		 * SetWirelessEnabledAndFirmwareLoggingLevel() will reside in the hardware.\n\n
		 *
		 * <b>Prerequisites</b>\n
		 * <I>All Styles</I>\n
		 * The Programmer must be Open, and the Aid must NOT be Discovered.\n
		 * The DependencyError exception is thrown if Echo is not supported.\n\n
		 *
		 * <I>Async Style</I>\n
		 * See above.\n\n
		 *
		 * <I>EAP style</I>\n
		 * The IAsyncResult must be correct for this call, or an argument exception will be generated.\n
		 * EndSetWirelessEnabledAndFirmwareLoggingLevel() must be called after BeginSetWirelessEnabledAndFirmwareLoggingLevel() to close the async request.\n\n
		 *
		 * <I>Sync Style</I>\n
		 * SetWirelessEnabledAndFirmwareLoggingLevel() blocks until the operation is complete.
		 *
		 * @param enableLogging is true if detailed logging is to occur.
		 * @param firmwareLoggingLevel number representing the Hiapi logging level.
		 * @exception NotInitializedException        This exception is thrown when the programmer has not been initialized.
		 * @exception ArgumentException thrown if this routine was called with an IAsyncResult parameter 
		 *						       coming from a different routine other than their corresponding Begin call.
		 * @exception ApiErrorException thrown if the error code returned from the service layer is non zero.
		 * @exception ApiError custom type.
		 * @exception Exception Base class for all .Net exceptions.
		 * @exception DependencyErrorException thrown if the USB Wireless Programmer Driver is Not available.\n\n
		 *		
		 * @sa IHiaCommunicationsAgent_BeginSetWirelessEnabledAndFirmwareLoggingLevel\n
		 * @sa IHiaCommunicationsAgent_EndSetWirelessEnabledAndFirmwareLoggingLevel\n
		 * @sa IHiaCommunicationsAgent_SetWirelessEnabledAndFirmwareLoggingLevel\n
		 * \n This external tag (or link) goes to the documentation of your desired spot.
		 * \link IHiaCommunicationsAgent_SetWirelessEnabledAndFirmwareLoggingLevel Zenrovio.Hia.Audiology.CommunicationsAgent.SetWirelessEnabledAndFirmwareLoggingLevel() \endlink 
		 * \n This internal tag (or link) only works within documentation of the same library.
		 * \ref IHiaCommunicationsAgent_SetWirelessEnabledAndFirmwareLoggingLevel "Zenrovio.Hia.Audiology.CommunicationsAgent.SetWirelessEnabledAndFirmwareLoggingLevel()"	
		*/
		/** \anchor SetWirelessEnabledAndFirmwareLoggingLevel */
		public IAsyncResult BeginSetWirelessEnabledAndFirmwareLoggingLevel(bool enableLogging, ushort firmwareLoggingLevel)
		{
			TestPreconditions();

			// Create a task.
			TaskSetWirelessEnabledAndFirmwareLoggingLevel task = new TaskSetWirelessEnabledAndFirmwareLoggingLevel(enableLogging, firmwareLoggingLevel, null, null, this);
			// Always queued, regardless of IsMultiThreaded.
			TaskExecutive.Instance.AddTask(task);
			return task;

		}

		public void EndSetWirelessEnabledAndFirmwareLoggingLevel(IAsyncResult asyncResult)
		{
			TestPreconditions();

			// Extract and test the task type
			TaskSetWirelessEnabledAndFirmwareLoggingLevel taskSetWirelessEnabledAndFirmwareLoggingLevel = asyncResult as TaskSetWirelessEnabledAndFirmwareLoggingLevel;
			if (taskSetWirelessEnabledAndFirmwareLoggingLevel == null)
				throw new System.ArgumentException("Invalid IAsyncResult argument for EndSetWirelessEnabledAndFirmwareLoggingLevel");

			// Same rule as every End call in this region: a repeating task is cancelled silently
			// rather than awaited, because it would never complete; a one-shot task is awaited.
			if (taskSetWirelessEnabledAndFirmwareLoggingLevel.RepeatDuration != TaskExecutive.TimeDiff.Zero)
				taskSetWirelessEnabledAndFirmwareLoggingLevel.SilentCancel();
			else
				taskSetWirelessEnabledAndFirmwareLoggingLevel.WaitOne();

			if (taskSetWirelessEnabledAndFirmwareLoggingLevel.Exception != null)
				taskSetWirelessEnabledAndFirmwareLoggingLevel.ThrowException();
		}

		/*! @} */	//Members of SetWirelessEnabledAndFirmwareLoggingLevel


		public void SetWirelessEnabledAndFirmwareLoggingLevel(bool enableLogging, ushort firmwareLoggingLevel)
		{
			// Blocks until the queued task completes; any task failure is rethrown by End.
			TestPreconditions(IsMultiThreaded);
			IAsyncResult iar = this.BeginSetWirelessEnabledAndFirmwareLoggingLevel(enableLogging, firmwareLoggingLevel);
			this.EndSetWirelessEnabledAndFirmwareLoggingLevel(iar);
		}



		/** @defgroup GetWirelessEnabledAndFirmwareLoggingLevel Get Wireless Enabled and Firmware Logging Level
		 * <hr>
		 * <table border="0">
		 * <tr>
	*	 <td width="140"><b>Async. Action</b></td>       <td width="20">:</td>  <td>Retrieving the wireless logging enabled variable and firmware logging level word</td></tr>
		 * <tr><td width="140"><b>Sync. Action</b></td>       <td width="20">:</td>  <td>None</td></tr>
		 * <tr><td width="140"><b>Service</b></td>            <td width="20">:</td>  <td>Programming</td></tr>
		 * <tr><td width="140"><b>Expected States</b></td>    <td width="20">:</td>  <td>Programmer is Open; Aid is Not Discovered.</td></tr>
		 * <tr><td width="140"><b>Resulting States</b></td>   <td width="20">:</td>  <td>No State Change.</td></tr>
		 * </table>
		 * <B>Detailed Information</B>\n\n
		 * The usage of GetWirelessEnabledAndFirmwareLoggingLevel() MUST result in achieving the
		 * Expected States listed above. The Resulting States of
		 * GetWirelessEnabledAndFirmwareLoggingLevel() will reside in the XML Variable.\n\n
		 *
		 * <b>Prerequisites</b>\n
		 * <I>All Styles</I>\n
		 * The Programmer must be Open, and the Aid must NOT be Discovered.\n
		 * The DependencyError exception is thrown if Echo is not supported.\n\n
		 *
		 * <I>Async Style</I>\n
		 * See above.\n\n
		 *
		 * <I>EAP style</I>\n
		 * The IAsyncResult must be correct for this call, or an argument exception will be generated.\n
		 * EndGetWirelessEnabledAndFirmwareLoggingLevel() must be called after BeginGetWirelessEnabledAndFirmwareLoggingLevel() to close the async request.\n\n
		 *
		 * <I>Sync Style</I>\n
		 * GetWirelessEnabledAndFirmwareLoggingLevel() blocks until the operation is complete.
		 *
		 * @param enableLogging is true if detailed logging is to occur.
		 * @param firmwareLoggingLevel number representing the Hiapi logging level.
		 * @exception NotInitializedException        This exception is thrown when the programmer has not been initialized.
		 * @exception ArgumentException thrown if this routine was called with an IAsyncResult parameter
		 *						       coming from a different routine other than their corresponding Begin call.
		 * @exception ApiErrorException thrown if the error code returned from the service layer is non zero.
		 * @exception ApiError custom type.
		 * @exception Exception Base class for all .Net exceptions.
		 * @exception DependencyErrorException thrown if the USB Wireless Programmer Driver is Not available.\n\n

		 * @sa IHiaCommunicationsAgent_GetWirelessEnabledAndFirmwareLoggingLevel
		 * @sa IHiaCommunicationsAgent_BeginGetWirelessEnabledAndFirmwareLoggingLevel
		 * @sa IHiaCommunicationsAgent_EndGetWirelessEnabledAndFirmwareLoggingLevel
		*/
		/** \anchor GetWirelessEnabledAndFirmwareLoggingLevel */
		public IAsyncResult BeginGetWirelessEnabledAndFirmwareLoggingLevel()
		{
			TestPreconditions();

			// Create a task.
			TaskGetWirelessEnabledAndFirmwareLoggingLevel task = new TaskGetWirelessEnabledAndFirmwareLoggingLevel(null, null, this);
			// Always queued, regardless of IsMultiThreaded.
			TaskExecutive.Instance.AddTask(task);
			return task;

		}

		public void EndGetWirelessEnabledAndFirmwareLoggingLevel(IAsyncResult asyncResult, out bool enableLogging, out ushort firmwareLoggingLevel)
		{
			TestPreconditions();

			// Extract and test the task type
			TaskGetWirelessEnabledAndFirmwareLoggingLevel taskGetWirelessEnabledAndFirmwareLoggingLevel = asyncResult as TaskGetWirelessEnabledAndFirmwareLoggingLevel;
			if (taskGetWirelessEnabledAndFirmwareLoggingLevel == null)
				throw new System.ArgumentException("Invalid IAsyncResult argument for EndSetWirelessEnabledAndFirmwareLoggingLevel");

			// A repeating task is cancelled rather than awaited. The out values read below are
			// then whatever the task had stored when it was cancelled, not a fresh reading.
			if (taskGetWirelessEnabledAndFirmwareLoggingLevel.RepeatDuration != TaskExecutive.TimeDiff.Zero)
				taskGetWirelessEnabledAndFirmwareLoggingLevel.SilentCancel();
			else
				taskGetWirelessEnabledAndFirmwareLoggingLevel.WaitOne();

			if (taskGetWirelessEnabledAndFirmwareLoggingLevel.Exception != null)
				taskGetWirelessEnabledAndFirmwareLoggingLevel.ThrowException();

			// The out values are assigned only when no exception is rethrown above.
			enableLogging = taskGetWirelessEnabledAndFirmwareLoggingLevel.LoggingEnabled;
			firmwareLoggingLevel = taskGetWirelessEnabledAndFirmwareLoggingLevel.FirmwareLoggingLevel;

		}


		public void GetWirelessEnabledAndFirmwareLoggingLevel(out bool enableLogging, out ushort firmwareLoggingLevel)
		{
			// Blocks until the queued task completes, then passes the results through the out
			// parameters.
			TestPreconditions(IsMultiThreaded);
			IAsyncResult iar = this.BeginGetWirelessEnabledAndFirmwareLoggingLevel();
			this.EndGetWirelessEnabledAndFirmwareLoggingLevel(iar, out enableLogging, out firmwareLoggingLevel);
		}

		/*! @} */	//Members of GetWirelessEnabledAndFirmwareLoggingLevel



		/*! @defgroup SetWirelessProtocolErrorControlMask SetWirelessProtocolErrorControlMask
		 * <hr>
		* <table border="0">
		 * <tr>
	 	 *	 <td width="120"><b>Async. Action</b></td>       <td width="20">:</td>  <td>Controlling what are the errors that are logged in the packet data log?</td></tr>
		 * <tr><td width="120"><b>Sync. Action</b></td>      <td width="20">:</td>  <td>None</td></tr>
		 * <tr><td width="120"><b>Service</b></td>           <td width="20">:</td>  <td>Programming</td></tr>
		 * <tr><td width="120"><b>Expected States</b></td>   <td width="20">:</td>  <td>Programmer is Open; Aid is Not Discovered.</td></tr>
		 * <tr><td width="120"><b>Resulting States</b></td>  <td width="20">:</td>  <td>No State Change.</td></tr>
		 * </table>
		 *
		 * <B>Detailed Information</B>\n\n
		 * The usage of SetWirelessProtocolErrorControlMask() MUST result in achieving the Expected States listed above.
		 * The Resulting States of SetWirelessProtocolErrorControlMask() is reflected in the packet data log
		 * output variable.\n\n
		 *
		 * <b>Prerequisites</b>\n
		 * <I>All Styles</I>\n
		 * The Programmer must be Open. The Aid must NOT be Discovered.\n\n
		 *
		 * <I>Async Style</I>\n
		 * See above.\n\n
		 *
		 * <I>EAP style</I>\n
		 * The IAsyncResult must be correct for this call, or an argument exception will be generated.\n
		 * EndSetWirelessProtocolErrorControlMask() must be called after BeginSetWirelessProtocolErrorControlMask()
		 * to close the async request.\n\n
		 *
		 * <I>Sync Style</I>\n
		 * SetWirelessProtocolErrorControlMask() blocks until the operation is complete.
		 *
		 * @param protocolErrorControlMask byte value used to control the packet data log.
		 * @exception NotInitializedException This exception is thrown when the programmer has not been initialized.
		 * @exception ArgumentException thrown if this routine was called with an IAsyncResult parameter
		 *						       coming from a different routine other than their corresponding Begin call
		 * @exception ApiErrorException Thrown if the error code returned from the service layer is non zero.
		 * @exception ApiError custom type
		 * @exception Exception Base class for all .Net exceptions.
		 * @exception DependencyErrorException Echo Protocol is not supported. \n\n
		 *
		 * @sa IHiaCommunicationsAgent_BeginSetWirelessProtocolErrorControlMask\n
		 * @sa IHiaCommunicationsAgent_EndSetWirelessProtocolErrorControlMask\n
		 * @sa IHiaCommunicationsAgent_SetWirelessProtocolErrorControlMask\n
		 * \n This external tag (or link) goes to the documentation of your desired spot.
		 * \link IHiaCommunicationsAgent_SetWirelessProtocolErrorControlMask Zenrovio.Hia.Audiology.CommunicationsAgent.SetWirelessProtocolErrorControlMask() \endlink 
		 * \n This internal tag (or link) only works within documentation of the same library.
		 * \ref IHiaCommunicationsAgent_SetWirelessProtocolErrorControlMask "Zenrovio.Hia.Audiology.CommunicationsAgent.SetWirelessProtocolErrorControlMask()"	
		*/
		/*! \anchor SetWirelessProtocolErrorControlMask */
		public IAsyncResult BeginSetWirelessProtocolErrorControlMask(byte protocolErrorControlMask)
		{
			TestPreconditions();

			// Create a task.
			TaskSetWirelessProtocolErrorControlMask task = new TaskSetWirelessProtocolErrorControlMask(protocolErrorControlMask, null , null, this);
			// Always queued, regardless of IsMultiThreaded.
			TaskExecutive.Instance.AddTask(task);
			return task;

		}

		public void EndSetWirelessProtocolErrorControlMask(IAsyncResult asyncResult)
		{
			TestPreconditions();

			// Extract and test the task type
			TaskSetWirelessProtocolErrorControlMask taskProtocolErrorControlMask = asyncResult as TaskSetWirelessProtocolErrorControlMask;
			if(taskProtocolErrorControlMask == null)
				throw new System.ArgumentException("Invalid IAsyncResult argument for EndSetWirelessProtocolErrorControlMask");

			// A repeating task is cancelled silently, because it would never signal; a one-shot
			// task is awaited.
			if (taskProtocolErrorControlMask.RepeatDuration != TaskExecutive.TimeDiff.Zero)
				taskProtocolErrorControlMask.SilentCancel();
			else
				taskProtocolErrorControlMask.WaitOne();

			if(taskProtocolErrorControlMask.Exception != null)
				taskProtocolErrorControlMask.ThrowException();
		}

		public void SetWirelessProtocolErrorControlMask(byte protocolErrorControlMask)
		{
			// Blocks until the queued task completes.
			TestPreconditions(IsMultiThreaded);
			IAsyncResult iar = this.BeginSetWirelessProtocolErrorControlMask(protocolErrorControlMask);
			this.EndSetWirelessProtocolErrorControlMask(iar);
		}
		
		/*! @} */	// Members of SetWirelessProtocolErrorControlMask



		/** @defgroup GetWirelessProgrammerStatistics Get Wireless Programmer Statistics
		 * <hr>
		 * <table border="0">
		 * <tr>
		 *	 <td width="160"><b>Async. Action</b></td>       <td width="20">:</td>  <td>Retrieving a combination of Echo (Wireless Communications) and USB Wireless Programmer Driver Statistics</td></tr>
		 * <tr><td width="160"><b>Sync. Action</b></td>      <td width="20">:</td>  <td>None</td></tr>
		 * <tr><td width="160"><b>Service</b></td>           <td width="20">:</td>  <td>Programming</td></tr>
		 * <tr><td width="160"><b>Expected States</b></td>   <td width="20">:</td>  <td>Programmer is Open; Aid is Not Discovered.</td></tr>
		 * <tr><td width="160"><b>Resulting States</b></td>  <td width="20">:</td>  <td>No State Change.</td></tr>
		 * </table>
		 *
		 * <B>Detailed Information</B>\n\n
		 * The usage of GetWirelessProgrammerStatistics() MUST result in achieving the Expected States listed above.
		 * The Resulting States of GetWirelessProgrammerStatistics() will reside in the XML output variable.
		 * The format of the XmlNode returned is as follows:\n
		 * @verbatim
		 * <?xml version="1.0" encoding="utf-16"?>
		 * <Device Address="1" DeviceName="ResetAids" FirmwareVersion="2.1.0" SerialNumber="Wireless Programmer001" SWRevision="2.1.0" ConfigurationVersion="1">
		 *   <Command Name="WIRELESS_PROGRAMMER_STATISTICS">
		 *     <PacketStats nAckReceived="0" nNackReceived="0" nNoAckReceived="0" nPacketsDelivered="0" nPacketsReceived="0" nPacketsSent="0" />
		 *     <WirelessProgBridgeStats nBulkInAborted="0" nBulkInQueuedBytes="3" nBulkInQueuedPackets="1" nBulkInStarted="0" nBulkInSubmitted="0" nBulkInSuspended="0" />
		 *     <WirelessProgLinkStats nBulkErrors="0" nBulkOctetsIn="0" nBulkOctetsOut="0" nBulkTFUCErrors="0" nBulkUnknownErrors="13" nControl0Errors="0" nControl1Errors="4" nControl2Errors="13" nIntPacketsOut="0" nIntPacketsTooShort="0" nIntRateOut="0" nIntTFUCErrors="0" nIntUnknownErrors="0" />
		 *   </Command>
		 * </Device>
		 * @endverbatim
		 * For a detailed description of the statistics XML, \latexonly\autoref{appendix_EchoStatistics} and 
		 * \autoref{appendix_USBWirelessProgrammerStatistics} \endlatexonly.\n\n
		 *
		 * <b>Prerequisites</b>\n
		 * <I>All Styles</I>\n
		 * The Programmer must be Open. The Aid must NOT be Discovered.\n\n
		 *
		 * <I>Async Style</I>\n
		 * See above.\n\n
		 *
		 * <I>EAP style</I>\n
		 * The IAsyncResult must be correct for this call, or an argument exception will be generated.\n
		 * EndGetWirelessProgrammerStatistics() must be called after BeginGetWirelessProgrammerStatistics() to close the
		 * async request.\n\n
		 *
		 * <I>Sync Style</I>\n
		 * GetWirelessProgrammerStatistics() blocks until the operation is complete.
		 *
		 * @retval	XmlDocument a document containing a combination of Echo (Wireless Communications) and 
		 * USB Wireless Programmer Driver Statistics
		 * @exception ArgumentException thrown if this routine was called with an IAsyncResult parameter 
		 *							   coming from a different routine other than their corresponding Begin call
		 * @exception ApiErrorException thrown if the error code returned from the service layer is non zero
		 * @exception ApiError		   custom type
		 * @exception Exception		   base class for all .Net exceptions
		 * @exception DependencyErrorException thrown if either the USB Wireless Programmer Driver or Echo are not 
		 * supported, or Echo is Enabled.\n\n
		 *
		 * @sa IHiaCommunicationsAgent_BeginGetWirelessProgrammerStatistics\n
		 * @sa IHiaCommunicationsAgent_EndGetWirelessProgrammerStatistics\n
		 * @sa IHiaCommunicationsAgent_GetWirelessProgrammerStatistics
		 * \n This external tag (or link) goes to the documentation of your desired spot.
		 * \link IHiaCommunicationsAgent_GetWirelessProgrammerStatistics Zenrovio.Hia.Audiology.CommunicationsAgent.GetWirelessProgrammerStatistics() \endlink 
		 * \n This internal tag (or link) only works within documentation of the same library.
		 * \ref IHiaCommunicationsAgent_GetWirelessProgrammerStatistics "Zenrovio.Hia.Audiology.CommunicationsAgent.GetWirelessProgrammerStatistics()"	
		*/
		/** \anchor GetWirelessProgrammerStatistics */
		public IAsyncResult BeginGetWirelessProgrammerStatistics()
		{
			TestPreconditions();

			// Create a task.
			TaskGetWirelessProgrammerStatistics task = new TaskGetWirelessProgrammerStatistics(new AsyncCallback(GetWirelessProgrammerStatisticsAsyncCallback), null, this);
			TaskExecutive.Instance.AddTask(task);
			return task;
		}

		public XmlDocument EndGetWirelessProgrammerStatistics(IAsyncResult asyncResult)
		{
			TestPreconditions();

			// Extract and test the task type
			TaskGetWirelessProgrammerStatistics task = asyncResult as TaskGetWirelessProgrammerStatistics;
			if (task == null)
				throw new System.ArgumentException("Invalid IAsyncResult argument for EndGetWirelessProgrammerStatistics");

			// A repeating statistics task is cancelled rather than awaited.
			// GetProgrammerStatistics below then returns the last statistics the task gathered.
			if (task.RepeatDuration != TaskExecutive.TimeDiff.Zero)
				task.SilentCancel();
			else
				task.WaitOne();

			if (task.Exception != null)
				task.ThrowException();

			// Reached only when the task finished or was cancelled without a stored exception.
			return task.GetProgrammerStatistics();
		}

		/// <summary>
		/// Completion callback for queued statistics tasks. It logs rather than throws for task
		/// failures, because throwing here would happen on the executive's thread instead of the
		/// caller's. It does throw ArgumentException if it receives any other result type.
		/// </summary>
		private void GetWirelessProgrammerStatisticsAsyncCallback(IAsyncResult iar)
		{
			TaskGetWirelessProgrammerStatistics task = iar as TaskGetWirelessProgrammerStatistics;
			if (task == null)
				throw new System.ArgumentException("Invalid IAsyncResult argument for GetWirelessProgrammerStatisticsAsyncCallback");

			if (task.Exception != null)
			{
				this.LogErrorEntry("GetWirelessProgrammerStatisticsAsyncCallback Error", task.Exception);
			}

		}

		public XmlDocument GetWirelessProgrammerStatistics()
		{
			// Blocks until the queued task completes.
			TestPreconditions(IsMultiThreaded);
			IAsyncResult iar = this.BeginGetWirelessProgrammerStatistics();
			return this.EndGetWirelessProgrammerStatistics(iar);
		}

		/*! @} */	// Members of GetWirelessProgrammerStatistics

		/** Returns True is the programmer hardware is wireless. */
		public bool IsProgrammerWireless()
		{
			// Reports false when no programming service is attached, rather than throwing.
			bool isWirelessProgrammer = false;
			if (_programmingService != null)
			{
				isWirelessProgrammer = _programmingService.IsProgrammerWireless();
			}
			return isWirelessProgrammer;
		}

		/** Returns True is the programmer hardware is remote. */
		public bool IsProgrammerRemote()
		{
			// Reports false when no programming service is attached.
			bool isRemoteProgrammer = false;
			if (_programmingService != null)
			{
				isRemoteProgrammer = _programmingService.IsProgrammerRemote();
			}
			return isRemoteProgrammer;
		}

		/** Returns True is the programmer hardware is open. */
		public bool IsProgrammerOpen()
		{
			// Reports false when no programming service is attached; otherwise reflects the
			// service's IsOpen state.
			bool isProgrammerOpen = false;
			if (_programmingService != null)
			{
				isProgrammerOpen = _programmingService.IsOpen;
			}
			return isProgrammerOpen;
		}

		/** @defgroup BeginGetHearingAidResponseWaitTime Get Hearing Aid Response Wait Time
		 * <hr>
		 * <table border="0">
		 * <tr>
		 *	 <td width="115"><b>Async. Action</b></td>       <td width="20">:</td>  <td>Retrieving the hearing aid response wait time.</td></tr>
		 * <tr><td width="115"><b>Sync. Action</b></td>      <td width="20">:</td>  <td>None</td></tr>
		 * <tr><td width="115"><b>Service</b></td>           <td width="20">:</td>  <td>Programming</td></tr>
		 * <tr><td width="115"><b>Expected States</b></td>   <td width="20">:</td>  <td>Programmer is Open; Aid is Not Discovered.</td></tr>
		 * <tr><td width="115"><b>Resulting States</b></td>  <td width="20">:</td>  <td>No State Change.</td></tr>
		 * </table>
		 *
		 * <B>Detailed Information</B>\n\n
         * The usage of GetHearingAidResponseWaitTime() MUST result in achieving the Expected States listed above.
		 * The Resulting States of GetHearingAidResponseWaitTime() is the time wireless will wait for a response 
		 * from the hearing aid.
		 *
		 * <b>Prerequisites</b>\n
		 * <I>All Styles</I>\n
		 * The Programmer must be Open. The Aid must NOT be Discovered.\n\n
		 *
		 * <I>Async Style</I>\n
		 * See above.\n\n
		 *
		 * <I>EAP style</I>\n
		 * The IAsyncResult must be correct for this call, or an argument exception will be generated.\n
		 * EndGetHearingAidResponseWaitTime() must be called after BeginGetHearingAidResponseWaitTime() 
		 * to close the async request.\n\n
		 *
		 * <I>Sync Style</I>\n
		 * GetHearingAidResponseWaitTime() blocks until the operation is complete.
		 *
		 * @retval	the hearing aid response wait time in milliseconds
		 * @exception ArgumentException thrown if this routine was called with an IAsyncResult parameter 
		 * coming from a different routine other than their corresponding Begin call
		 * @exception ApiErrorException thrown if the error code returned from the service layer is non zero
		 * @exception ApiError custom type
		 * @exception Exception  base class for all .Net exceptions
		 * @exception DependencyErrorException thrown if Wireless or Echo are not supported or Echo is Enabled.
		 *
		 *
		 * @sa IHiaCommunicationsAgent_BeginGetHearingAidResponseWaitTime()"\n
		 * @sa IHiaCommunicationsAgent_EndGetHearingAidResponseWaitTime\n
		 * @sa IHiaCommunicationsAgent_GetHearingAidResponseWaitTime
		*/
		/** \anchor BeginGetHearingAidResponseWaitTime */
		public IAsyncResult BeginGetHearingAidResponseWaitTime()
		{
			TestPreconditions();

			// Create a task.
			TaskGetHearingAidResponseWaitTime task = new TaskGetHearingAidResponseWaitTime(null, null, this);
			// Always queued, regardless of IsMultiThreaded.
			TaskExecutive.Instance.AddTask(task);
			return task;
		}
		
		public uint EndGetHearingAidResponseWaitTime(IAsyncResult asyncResult)
		{
			TestPreconditions();

			// Extract and test the task type
			TaskGetHearingAidResponseWaitTime task = asyncResult as TaskGetHearingAidResponseWaitTime;
			if (task == null)
				throw new System.ArgumentException("Invalid IAsyncResult for EndGetHearingAidResponseWaitTime");

			// A repeating task is cancelled silently; only a one-shot task is waited for.
			if (task.RepeatDuration != TaskExecutive.TimeDiff.Zero)
				task.SilentCancel();
			else
				task.WaitOne();

			if (task.Exception != null)
				task.ThrowException();

			return task.GetHearingAidResponseWaitTime();
		}

		public uint GetHearingAidResponseWaitTime()
		{
			// Blocks until the queued task completes and returns the wait time.
			TestPreconditions(IsMultiThreaded);
			IAsyncResult iar = this.BeginGetHearingAidResponseWaitTime();
			return this.EndGetHearingAidResponseWaitTime(iar);
		}
	
		/*! @} */	// Members of GetHearingAidResponseWaitTime

		/** @defgroup BeginSetHearingAidResponseWaitTime Set Hearing Aid Response Wait Time
		 * <hr>
		 * <table border="0">
		 * <tr>
		 *	 <td width="110"><b>Async. Action</b></td>  <td width="20">:</td>  <td>Setting the hearing aid response wait time.</td></tr>
		 * <tr><td width="110"><b>Sync. Action</b></td>  <td width="20">:</td>  <td>None</td></tr>
		 * <tr><td width="110"><b>Service</b></td>	 <td width="20">:</td>  <td>Programming</td></tr>
		 * <tr><td width="110"><b>Expected States</b></td><td width="20">:</td>  <td>Programmer is Open; Aid is Not Discovered.</td></tr>
		 * <tr><td width="110"><b>Resulting States</b></td><td width="20">:</td>  <td>Aid Side is set</td></tr>
		 * </table>
		 *
		 * <B>Detailed Information</B>\n\n
		 * The usage of SetHearingAidResponseWaitTime() MUST result in achieving the Expected States listed above.
		 * The Resulting States of SetHearingAidResponseWaitTime() is the time wireless will wait for a response from the hearing aid.
		 *
		 * <b>Prerequisites</b>\n
		 * <I>All Styles</I>\n
		 * The Programmer must be Open. The Aid must NOT be Discovered.\n
		 *
		 * <I>Async Style</I>\n
		 * See above.\n\n
		 *
		 * <I>EAP style</I>\n
		 * The IAsyncResult must be correct for this call, or an argument exception will be generated.\n
		 * EndSetHearingAidResponseWaitTime() must be called after BeginSetHearingAidResponseWaitTime() to close the async request.\n\n
		 *
		 * <I>Sync Style</I>\n
		 * SetHearingAidResponseWaitTime() blocks until the operation is complete.
		 *
		 * @param HARespTime the hearing aid response wait time in milliseconds
		 *
		 * @exception ArgumentException thrown if this routine was called with an IAsyncResult parameter 
		 * coming from a different routine other than their corresponding Begin call
		 * @exception ApiErrorException thrown if the error code returned from the service layer is non zero
		 * @exception ApiError custom type
		 * @exception Exception  base class for all .Net exceptions
		 * @exception DependencyErrorException thrown if Wireless or Echo are not supported or Echo is Enabled.
		 *
		 *
		 * @sa IHiaCommunicationsAgent_BeginSetHearingAidResponseWaitTime()"\n
		 * @sa IHiaCommunicationsAgent_EndSetHearingAidResponseWaitTime\n
		 * @sa IHiaCommunicationsAgent_SetHearingAidResponseWaitTime
		*/
		/** \anchor SetHearingAidResponseWaitTime */
		public IAsyncResult BeginSetHearingAidResponseWaitTime(uint HARespTime)
		{
			TestPreconditions();

			// Create a task.
			TaskSetHearingAidResponseWaitTime task = new TaskSetHearingAidResponseWaitTime(HARespTime, null, null, this);
			// Always queued, regardless of IsMultiThreaded.
			TaskExecutive.Instance.AddTask(task);
			return task;

		}

		public void EndSetHearingAidResponseWaitTime(IAsyncResult asyncResult)
		{
			TestPreconditions();

			// Extract and test the task type
			TaskSetHearingAidResponseWaitTime task = asyncResult as TaskSetHearingAidResponseWaitTime;
			if (task == null)
				throw new System.ArgumentException("Invalid IAsyncResult for EndSetHearingAidResponseWaitTime");

			// A repeating task is cancelled silently; only a one-shot task is waited for.
			if (task.RepeatDuration != TaskExecutive.TimeDiff.Zero)
				task.SilentCancel();
			else
				task.WaitOne();

			if (task.Exception != null)
				task.ThrowException();
		}

		public void SetHearingAidResponseWaitTime(uint HARespTime)
		{
			// Blocks until the queued task completes.
			TestPreconditions(IsMultiThreaded);
			IAsyncResult iar = this.BeginSetHearingAidResponseWaitTime(HARespTime);
			this.EndSetHearingAidResponseWaitTime(iar);
		}

		/*! @} */	// Members of SetHearingAidResponseWaitTime

		/** @defgroup GetWirelessAidLevels Get Wireless Aid Levels
		 * <hr>
		 * <table border="0">
		 * <tr>
		 *	 <td width="95"><b>Async. Action</b></td>       <td width="20">:</td>  <td>Retrieving the wireless signal strength, noise value and battery level.</td></tr>
		 * <tr><td width="95"><b>Sync. Action</b></td>      <td width="20">:</td>  <td>None</td></tr>
		 * <tr><td width="95"><b>Service</b></td>           <td width="20">:</td>  <td>Programming</td></tr>
		 * <tr><td width="95"><b>Expected States</b></td>   <td width="20">:</td>  <td>Programmer is Open; Aid is Not Discovered.</td></tr>
		 * <tr><td width="95"><b>Resulting States</b></td>  <td width="20">:</td>  <td>No State Change.</td></tr>
		 * </table>
		 *
		 * <B>Detailed Information</B>\n\n
         * The usage of GetWirelessAidLevels() MUST result in achieving the Expected States listed above.
		 * The Resulting States of GetWirelessAidLevels() will reside in the output variable. \n\n
		 *
		 * <b>Prerequisites</b>\n
		 * <I>All Styles</I>\n
		 * The Programmer must be Open. The Aid must NOT be Discovered.\n\n
		 *
		 * <I>Async Style</I>\n
		 * See above.\n\n
		 *
		 * <I>EAP style</I>\n
		 * The IAsyncResult must be correct for this call, or an argument exception will be generated.\n
		 * EndGetWirelessAidLevels() must be called after BeginGetWirelessAidLevels() to close the async request.\n\n
		 *
		 * <I>Sync Style</I>\n
		 * GetWirelessAidLevels() blocks until the operation is complete.
		 *
		 * @param side The potential Aid side that is to be detected.
		 * 
		 * @retval	a structure containing the levels
		 * @exception ApiErrorException thrown if the error code returned from the service layer is non zero
		 * @exception ApiError custom type
		 * @exception Exception  base class for all .Net exceptions
		 * @exception DependencyErrorException thrown if either Wireless or Echo are not supported or Echo is Enabled.
		 *
		 *
		 * @sa IHiaCommunicationsAgent_BeginGetWirelessAidLevels\n
		 * @sa IHiaCommunicationsAgent_EndGetWirelessAidLevels\n
		 * @sa IHiaCommunicationsAgent_GetWirelessAidLevels
		 * \n This external tag (or link) goes to the documentation of your desired spot.
		 * \link IHiaCommunicationsAgent_GetWirelessAidLevels Zenrovio.Hia.Audiology.CommunicationsAgent.GetWirelessAidLevels() \endlink 
		 * \n This internal tag (or link) only works within documentation of the same library.
		 * \ref IHiaCommunicationsAgent_GetWirelessAidLevels "Zenrovio.Hia.Audiology.CommunicationsAgent.GetWirelessAidLevels()"	
		*/
		/** \anchor GetWirelessAidLevels */

		// Implements GetWirelessAidLevels without tasks. Returns a populated WirelessAidLevels struct.
		internal WirelessAidLevels TaskImplGetWirelessAidLevels(Side side)
		{
			// Passes IsMultiThreaded as the calledExternally flag, matching the synchronous
			// wrappers, because this body runs inside a task rather than from an outside caller.
			TestPreconditions(IsMultiThreaded);

			byte signalLevel = 0;
			byte noiseLevel = 0;
			double batteryLevel = 0;
			byte batteryPercent = 0;
			ushort wirelessChannel = 0;
			byte antenna = 0;

			// Obtained before the try block, so a failure to get an initialized service propagates
			// to the caller instead of being swallowed.
			IProgrammingService ps = this.GetInitializedProgrammingService();
			// Any failure from the service is logged and swallowed, not rethrown. All six levels
			// then keep their zero defaults, and a zeroed reading is indistinguishable from a real
			// one.
			try
			{
				ps.GetWirelessAidLevels(side, out signalLevel, out noiseLevel, out batteryLevel, out batteryPercent, out wirelessChannel, out antenna);
			}
			catch(Exception ex)
			{
				BasicLogManager.GetLogger(base.GetType()).Error("Swallowing GetWirelessAidLevels exception.", ex);
			}

			WirelessAidLevels wal = new WirelessAidLevels();
			wal.Side = side;
				
			wal.SignalLevel = signalLevel;
			wal.NoiseLevel = noiseLevel;

			wal.BatteryLevel = batteryLevel;
			wal.BatteryPercent = batteryPercent;

			wal.WirelessChannel = wirelessChannel;
			wal.Antenna = antenna;

			// The reading is cached on the instrument for this side even when the service call
			// failed, so the cache can hold all zeros after an error. This requires _instruments
			// to hold an entry for the side.
			_instruments[side].WirelessAidLevels = wal;

			return wal;
		}
		
		public IAsyncResult BeginGetWirelessAidLevels(Side side)
		{
			TestPreconditions();

			// Create a task.
			TaskGetWirelessAidLevels task = new TaskGetWirelessAidLevels(new AsyncCallback(GetWirelessAidLevelsAsyncCallback), null, this, side);
			TaskExecutive.Instance.AddTask(task);
			return task;
		}

		public WirelessAidLevels EndGetWirelessAidLevels(IAsyncResult asyncResult)
		{
			TestPreconditions();

			// Extract and test the task type
			TaskGetWirelessAidLevels taskBeginGetWirelessAidLevels = asyncResult as TaskGetWirelessAidLevels;
			if (taskBeginGetWirelessAidLevels == null)
				throw new System.ArgumentException("Invalid IAsyncResult for EndGetWirelessAidLevels");

			// A repeating task is cancelled rather than awaited, and GetLevels returns the last
			// levels it read.
			if (taskBeginGetWirelessAidLevels.RepeatDuration != TaskExecutive.TimeDiff.Zero)
				taskBeginGetWirelessAidLevels.SilentCancel();
			else
				taskBeginGetWirelessAidLevels.WaitOne();

			if (taskBeginGetWirelessAidLevels.Exception != null)
				taskBeginGetWirelessAidLevels.ThrowException();

			return taskBeginGetWirelessAidLevels.GetLevels();

		}

		/// <summary>
		/// Completion callback for queued aid-level tasks. It logs failures and throws
		/// ArgumentException only for a result of another type.
		/// </summary>
		private void GetWirelessAidLevelsAsyncCallback(IAsyncResult iar)
		{
			TaskGetWirelessAidLevels task = iar as TaskGetWirelessAidLevels;
			if(task == null)
				throw new System.ArgumentException("Invalid IAsyncResult argument for GetWirelessAidLevelsAsyncCallback");

			if (task.Exception != null)
			{
				this.LogErrorEntry("GetWirelessAidLevelsAsyncCallback Error", task.Exception);
			}

		}

		public WirelessAidLevels GetWirelessAidLevels(Side side)
		{
			// Blocks until the queued task completes and returns the levels for the given side.
			TestPreconditions(IsMultiThreaded);
			IAsyncResult iar = this.BeginGetWirelessAidLevels(side);
			return this.EndGetWirelessAidLevels(iar);
		}

		/*! @} */	// Members of GetWirelessAidLevels


		/** @defgroup ResetAidSide ResetAidSide
		 * <hr>
		 * <table border="0">
		 *  <tr>
		 *	 <td width="120"><b>Async. Action</b></td>       <td width="20">:</td>  <td>Reset the Wireless Aid.</td></tr>
		 *  <tr><td width="120"><b>Sync. Action</b></td>      <td width="20">:</td>  <td>None</td></tr>
		 *  <tr><td width="120"><b>Service</b></td>           <td width="20">:</td>  <td>Programming</td></tr>
		 *  <tr><td width="120"><b>Expected States</b></td>   <td width="20">:</td>  <td>Programmer is Open; Aid is Not Discovered.</td></tr>
		 *  <tr><td width="120"><b>Resulting States</b></td>  <td width="20">:</td>  <td>Wireless Programmer is Closed; Default Device Addressing.</td></tr>
		 * </table>
		 *
		 * <B>Detailed Information</B>
		 *
		 * The usage of ResetAidSide() MUST result in achieving the Expected States listed above. 
		 * The Resulting States of ResetAidSide() is that the Hardware Programmer connection is closed
		 * and the Aid addressing is reset to the default addressing in preparation for restoring 
		 * the Aid to the factory configuration.
		 *
		 * <b>Prerequisites</b>\n
		 * <I>All Styles</I>\n
		 * The Programmer must be Open, and the Aid must NOT be Discovered.\n\n
		 *
		 * <I>Async Style</I>\n
		 * See above.\n\n
		 *
		 * <I>EAP style</I>\n
		 * The IAsyncResult must be correct for this call, or an argument exception will be generated.\n
		 * EndResetAidSide() must be called after BeginResetAidSide() to close the async request.\n\n
		 *
		 * <I>Sync Style</I>\n
		 * ResetAidSide() blocks until the operation is complete.
		 *
		 * @param aidDiscoveryInfo aidDiscoveryInfo
		 * @param newSide the channel that has been selected for the Aid side.
		 * @param connectionTimeOut A TimeSpan value that represents the duration for connection timeout.
		 * @param oneTimeCallback oneTimeCallback
		 *
		 * @exception ArgumentException thrown if this routine was called with an IAsyncResult parameter 
		 *							   coming from a different routine other than their corresponding Begin call
		 * @exception ApiErrorException thrown if the error code returned from the service layer is non zero
		 * @exception ApiError custom type
		 * @exception Exception  base class for all .Net exceptions\n\n
		 *
		 * @sa IHiaCommunicationsAgent_BeginResetAidSide()\n
		 * @sa IHiaCommunicationsAgent_EndResetAidSide()\n
		 * @sa IHiaCommunicationsAgent_ResetAidSide()
		 * \n This external tag (or link) goes to the documentation of your desired spot.
		 * \link IHiaCommunicationsAgent_ResetAidSide Zenrovio.Hia.Audiology.CommunicationsAgent.ResetAidSide() \endlink 
		 * \n This internal tag (or link) only works within documentation of the same library.
		 * \ref IHiaCommunicationsAgent_ResetAidSide "Zenrovio.Hia.Audiology.CommunicationsAgent.ResetAidSide()"	
		*/
		/** \anchor ResetAidSide */
		public IAsyncResult BeginResetAidSide(AsyncCallback userCallback, object stateObject, WirelessAidDiscoveryInfo aidDiscoveryInfo, Side newSide, TimeSpan connectionTimeOut, AsyncCallback oneTimeCallback)
		{
			TestPreconditions();

			// Create a task.
			TaskResetAidSide task = new TaskResetAidSide(userCallback, stateObject, this, aidDiscoveryInfo, newSide, connectionTimeOut, oneTimeCallback);

			// Always queued, regardless of IsMultiThreaded.
			TaskExecutive.Instance.AddTask(task);

			return task;
		}
				
		public void EndResetAidSide(IAsyncResult asyncResult)
		{
			TestPreconditions();

			// Extract and test the task type
			TaskResetAidSide task = asyncResult as TaskResetAidSide;
			if (task == null)
				throw new System.ArgumentException("Invalid IAsyncResult for EndResetAidSide");

			// A repeating reset task is cancelled silently; a one-shot reset is awaited until it
			// completes.
			if (task.RepeatDuration != TaskExecutive.TimeDiff.Zero)
				task.SilentCancel();
			else
				task.WaitOne();

			if (task.Exception != null)
				task.ThrowException();

		}

		public void ResetAidSide(WirelessAidDiscoveryInfo aidDiscoveryInfo, Side newSide, TimeSpan connectionTimeOut, AsyncCallback oneTimeCallback)
		{
			// The caller gets no user callback and no state. Only oneTimeCallback is passed
			// through to the task.
			TestPreconditions(IsMultiThreaded);
			IAsyncResult iar = this.BeginResetAidSide((AsyncCallback) null, null, aidDiscoveryInfo, newSide, connectionTimeOut, oneTimeCallback);
			this.EndResetAidSide(iar);
		}

		/*! @} */	// Members of ResetAidSide


		/** @defgroup ResetWiredAidSide ResetWiredAidSide
		 * <hr>
		 * <table border="0">
		 * <tr>
		 *	 <td width="90"><b>Async. Action</b></td>       <td width="20">:</td>  <td>Reset the Wired Aid.</td></tr>
		 * <tr><td width="90"><b>Sync. Action</b></td>      <td width="20">:</td>  <td>None</td></tr>
		 * <tr><td width="90"><b>Service</b></td>           <td width="20">:</td>  <td>Programming</td></tr>
		 * <tr><td width="90"><b>Expected States</b></td>   <td width="20">:</td>  <td>Programmer is Open; Aid is Not Discovered.</td></tr>
		 * <tr><td width="90"><b>Resulting States</b></td>  <td width="20">:</td>  <td>Wired Programmer is Closed; Default Device Addressing.</td></tr>
		 * </table>
		 *
		 * <B>Detailed Information</B>\n\n
		 *
		 * The usage of ResetWiredAidSide() MUST result in achieving the Expected States listed above.
		 * The Resulting States of ResetWiredAidSide() is that the Hardware Programmer connection is closed and
		 * the Aid addressing is reset to the default addressing in preparation for restoring the Aid to the factory configuration.\n\n
		 *
		 * <b>Prerequisites</b>\n
		 * <I>All Styles</I>\n
		 * The Programmer must be Open and the Aid must NOT be Discovered.\n\n
		 *
		 * <I>Async Style</I>\n
		 * See above.\n\n
		 *
		 * <I>EAP style</I>\n
		 * The IAsyncResult must be correct for this call, or an argument exception will be generated.\n
		 * EndResetWiredAidSide() must be called after BeginResetWiredAidSide() to close the async request.\n\n
		 *
		 * <I>Sync Style</I>\n
		 * ResetWiredAidSide() blocks until the operation is complete.
		 *
		 * @param newSide the channel that has been selected for the Aid side.
		 * @param userCallback userCallback
		 *
		 * @exception ArgumentException thrown if this routine was called with an IAsyncResult parameter 
		 *                             coming from a different routine other than their corresponding Begin call
		 * @exception ApiErrorException thrown if the error code returned from the service layer is non zero
		 * @exception ApiError custom type
		 * @exception Exception  base class for all .Net exceptions\n\n
		 *
		 * @sa IHiaCommunicationsAgent_BeginResetWiredAidSide()\n
		 * @sa IHiaCommunicationsAgent_EndResetWiredAidSide()\n
		 * @sa IHiaCommunicationsAgent_ResetWiredAidSide()
		 * \n This external tag (or link) goes to the documentation of your desired spot.
		 * \link IHiaCommunicationsAgent_ResetWiredAidSide Zenrovio.Hia.Audiology.CommunicationsAgent.ResetWiredAidSide() \endlink 
		 * \n This internal tag (or link) only works within documentation of the same library.
		 * \ref IHiaCommunicationsAgent_ResetWiredAidSide "Zenrovio.Hia.Audiology.CommunicationsAgent.ResetWiredAidSide()"	
		*/
		/** \anchor ResetWiredAidSide */
		public IAsyncResult BeginResetWiredAidSide(AsyncCallback userCallback, object stateObject, Side newSide)
		{
			TestPreconditions();

			// Create a task.
			TaskResetWiredAidSide task = new TaskResetWiredAidSide(userCallback, stateObject, this, newSide);

			// Runs before the task is queued or executed, so this step always happens on the
			// calling thread, even when the task body later runs on the task executive. Moving it
			// after AddTask would let the queued body start before it has finished.
			task.PreProcessOnMainThread();

			// Queued in multi-threaded mode; otherwise run inline, after the pre-processing step
			// above.
			if (IsMultiThreaded)
				TaskExecutive.Instance.AddTask(task);
			else
				task.Execute();

			return task;

		}

		public void EndResetWiredAidSide(IAsyncResult asyncResult)
		{
			TestPreconditions();

			// Extract and test the task type
			TaskResetWiredAidSide task = asyncResult as TaskResetWiredAidSide;
			if (task == null)
				throw new System.ArgumentException("Invalid IAsyncResult for EndResetWiredAidSide");

			// A repeating task is cancelled silently; a one-shot task is awaited. In
			// single-threaded mode the task has already run inside Begin, so WaitOne should return
			// at once.
			if (task.RepeatDuration != TaskExecutive.TimeDiff.Zero)
				task.SilentCancel();
			else
				task.WaitOne();

			if (task.Exception != null)
				task.ThrowException();

		}

		public void ResetWiredAidSide(Side newSide, TimeSpan connectionTimeOut, AsyncCallback oneTimeCallback)
		{
			TestPreconditions(IsMultiThreaded);
			// Only newSide is forwarded; connectionTimeOut and oneTimeCallback are not passed to
			// the task.
			IAsyncResult iar = this.BeginResetWiredAidSide((AsyncCallback) null, null, newSide);
			this.EndResetWiredAidSide(iar);
		}

		/*! @} */	// Members of ResetWiredAidSide

	
		/** @defgroup GetWirelessAidStatistics Get Wireless Aid Statistics
		 * <hr>
		 * <table border="0">
		 * <tr>
		 *	 <td width="135"><b>Async. Action</b></td>       <td width="20">:</td>  <td>Retrieving level, battery, response and other echo statistics from the aid.</td></tr>
		 * <tr><td width="135"><b>Sync. Action</b></td>      <td width="20">:</td>  <td>None</td></tr>
		 * <tr><td width="135"><b>Service</b></td>           <td width="20">:</td>  <td>Programming</td></tr>
		 * <tr><td width="135"><b>Expected States</b></td>   <td width="20">:</td>  <td>Programmer is Open; Aid is Not Discovered.</td></tr>
		 * <tr><td width="135"><b>Resulting States</b></td>  <td width="20">:</td>  <td>No State Change.</td></tr>
		 * </table>
		 *
		 * <B>Detailed Information</B>\n\n
         * The usage of GetWirelessAidStatistics() MUST result in achieving the Expected States listed above.
		 * The Resulting States of GetWirelessAidStatistics() will reside in the XML output variable.\n\n
		 * The format of the XmlNode returned is as follows:\n
		 * @verbatim
		 * <Device
		 *	Address="1"
		 *	DeviceName="CC1"
		 *	FirmwareVersion="2.0.87"
		 *	SerialNumber="Wireless Programmer001"
		 *	SWRevision="2.0.87"
		 *	ConfigurationVersion="0"
		 * >
		 *		<Command
		 *		Name="WIRELESS_AID_STATISTICS"
		 *		>
		 *			<WirelessStats
		 *			AverageBatteryLevel="2.7299999599811903"
		 *			AverageNoiseLevel="0.40000024738153002"
		 *			AverageRFToneFail="0"
		 *			AverageRSSI="61.436800076717003"
		 *			AverageRespTimeRR="0"
		 *			AverageRespTimeToneBurst="0"
		 *			MotionInIndicationFlagError="0"
		 *			TotalMotionIn="0"
		 *			TotalNoiseLevelCount="3749"
		 *			TotalSignalLevelCount="3749"
		 *			/>
		 *		</Command>
		 * </Device>
		 * @endverbatim
		 * For a detailed description of the statistics XML, \latexonly\autoref{appendix_WirelessAidStatistics}.\endlatexonly\n\n
		 *
		 * <b>Prerequisites</b>\n
		 * <I>All Styles</I>\n
		 * The Programmer must be Open. The Aid must NOT be Discovered.\n\n
		 *
		 * <I>Async Style</I>\n
		 * See above.\n\n
		 *
		 * <I>EAP style</I>\n
		 * The IAsyncResult must be correct for this call, or an argument exception will be generated.\n
		 * EndGetWirelessAidStatistics() must be called after BeginGetWirelessAidStatistics() to close the async request.\n\n
		 *
		 * <I>Sync Style</I>\n
		 * GetWirelessAidStatistics() blocks until the operation is complete.
		 *
		 * @param side The potential Aid side that is to be detected.
		 *
		 * @exception NotInitializedException        This exception is thrown when the programmer has not been initialized.
		 * @exception ArgumentException thrown if this routine was called with an IAsyncResult parameter 
		 * coming from a different routine other than their corresponding Begin call
		 * @exception ApiErrorException thrown if the error code returned from the service layer is non zero
		 * @exception ApiError custom type
		 * @exception Exception  base class for all .Net exceptions
		 * @exception DependencyErrorException thrown if either Wireless or Echo are not supported or Echo is Enabled.
		 * 
		 * @sa IHiaCommunicationsAgent_BeginGetWirelessAidStatistics\n
		 * @sa IHiaCommunicationsAgent_EndGetWirelessAidStatistics\n
		 * @sa IHiaCommunicationsAgent_GetWirelessAidStatistics
		 * \n This external tag (or link) goes to the documentation of your desired spot.
		 * \link IHiaCommunicationsAgent_GetWirelessAidStatistics Zenrovio.Hia.Audiology.CommunicationsAgent.GetWirelessAidStatistics() \endlink 
		 * \n This internal tag (or link) only works within documentation of the same library.
		 * \ref IHiaCommunicationsAgent_GetWirelessAidStatistics "Zenrovio.Hia.Audiology.CommunicationsAgent.GetWirelessAidStatistics()"	
		*/
		/** \anchor GetWirelessAidStatistics */
		public IAsyncResult BeginGetWirelessAidStatistics(Side side)
		{
			TestPreconditions();

			// Create a task.
			TaskGetWirelessAidStatistics task = new TaskGetWirelessAidStatistics(new AsyncCallback(GetWirelessAidStatisticsAsyncCallback), null, this, side);
			// Always queued, regardless of IsMultiThreaded.
			TaskExecutive.Instance.AddTask(task);
			return task;

		}

		public XmlDocument EndGetWirelessAidStatistics(IAsyncResult asyncResult)
		{
			TestPreconditions();

			// Extract and test the task type
			TaskGetWirelessAidStatistics task = asyncResult as TaskGetWirelessAidStatistics;
			if (task == null)
				throw new System.ArgumentException("Invalid IAsyncResult argument for EndGetWirelessAidStatistics");

			// A repeating task is cancelled rather than awaited, and GetAidStatistics returns what
			// it last gathered.
			if (task.RepeatDuration != TaskExecutive.TimeDiff.Zero)
				task.SilentCancel();
			else
				task.WaitOne();

			if (task.Exception != null)
				task.ThrowException();

			return task.GetAidStatistics();

		}

		/// <summary>
		/// Completion callback for queued aid-statistics tasks. It logs failures instead of
		/// throwing them on the executive's thread.
		/// </summary>
		private void GetWirelessAidStatisticsAsyncCallback(IAsyncResult iar)
		{
			TaskGetWirelessAidStatistics task = iar as TaskGetWirelessAidStatistics;
			if (task == null)
				throw new System.ArgumentException("Invalid IAsyncResult argument for GetWirelessAidStatisticsAsyncCallback");

			if (task.Exception != null)
			{
				this.LogErrorEntry("GetWirelessAidStatisticsAsyncCallback Error", task.Exception);
			}

		}

		public XmlDocument GetWirelessAidStatistics(Side side)
		{
			// Blocks until the queued task completes and returns the statistics XML for the side.
			TestPreconditions(IsMultiThreaded);
			IAsyncResult iar = this.BeginGetWirelessAidStatistics(side);
			return this.EndGetWirelessAidStatistics(iar);
		}

		/*! @} */	// Members of GetWirelessAidStatistics

		#endregion

		#region FREQUENCY BAND

		public void SetFrequencyBand(Byte FrequencyBand)
		{
			// Synchronous form: it calls the protected overload with calledExternally false, then
			// End. In single-threaded mode the band is already set when Begin returns.
			TestPreconditions();
			IAsyncResult iar = this.BeginSetFrequencyBand((AsyncCallback)null, null, false, FrequencyBand);
			this.EndSetFrequencyBand(iar);
		}

		public IAsyncResult BeginSetFrequencyBand(AsyncCallback userCallback, object stateObject, Byte FrequencyBand)
		{
			// The public asynchronous overload marks the call as external, so TestPreconditions
			// applies the external-caller checks.
			return this.BeginSetFrequencyBand(userCallback, stateObject, true, FrequencyBand);
		}

		protected IAsyncResult BeginSetFrequencyBand(AsyncCallback userCallback, object stateObject, bool calledExternally, Byte FrequencyBand)
		{
			TestPreconditions(calledExternally);

			// Create a task.
			Task task = new TaskSetFrequencyBand(userCallback, stateObject, this, FrequencyBand);

			// Queued in multi-threaded mode; otherwise run inline, so the task is complete on
			// return.
			if (IsMultiThreaded)
				TaskExecutive.Instance.AddTask(task);
			else
				task.Execute();

			return task;

		}

		public void EndSetFrequencyBand(IAsyncResult result)
		{
			TestPreconditions();

			// Extract and test the task type
			TaskSetFrequencyBand taskSetFrequencyBand = result as TaskSetFrequencyBand;
			if (taskSetFrequencyBand == null)
				throw new ArgumentException("Invalid IAsyncResult argument for EndSetFrequencyBand");

			// Only a queued task needs waiting; an inline task already finished in Begin.
			if (IsMultiThreaded)
				taskSetFrequencyBand.WaitOne();

			if (taskSetFrequencyBand.Exception != null)
				taskSetFrequencyBand.ThrowException();
		}

		#endregion FREQUENCY BAND

		#region TEMPORARY FREQUENCY BAND

		public void SetTemporaryFrequencyBand(Byte FrequencyBand)
		{
			TestPreconditions();
			// Same pattern as SetFrequencyBand: an internal call, then End, which rethrows any
			// task failure.
			IAsyncResult iar = this.BeginSetTemporaryFrequencyBand((AsyncCallback)null, null, false, FrequencyBand);
			this.EndSetTemporaryFrequencyBand(iar);
		}


		public IAsyncResult BeginSetTemporaryFrequencyBand(AsyncCallback userCallback, object stateObject, Byte FrequencyBand)
		{
			// Marks the call as external for TestPreconditions.
			return this.BeginSetTemporaryFrequencyBand(userCallback, stateObject, true, FrequencyBand);
		}

		protected IAsyncResult BeginSetTemporaryFrequencyBand(AsyncCallback userCallback, object stateObject, bool calledExternally, Byte temporaryFrequencyBand)
		{
			TestPreconditions(calledExternally);

			// Create a task.
			Task task = new TaskSetTemporaryFrequencyBand(userCallback, stateObject, this, temporaryFrequencyBand);

			// Queued in multi-threaded mode; otherwise run inline.
			if (IsMultiThreaded)
				TaskExecutive.Instance.AddTask(task);
			else
				task.Execute();

			return task;

		}

		public void EndSetTemporaryFrequencyBand(IAsyncResult result)
		{
			TestPreconditions();

			// Extract and test the task type
			TaskSetTemporaryFrequencyBand taskSetTemporaryFrequencyBand = result as TaskSetTemporaryFrequencyBand;
			if (taskSetTemporaryFrequencyBand == null)
				throw new ArgumentException("Invalid IAsyncResult argument for EndSetTemporaryFrequencyBand");

			// Only a queued task needs waiting.
			if (IsMultiThreaded)
				taskSetTemporaryFrequencyBand.WaitOne();

			if (taskSetTemporaryFrequencyBand.Exception != null)
				taskSetTemporaryFrequencyBand.ThrowException();
		}

		#endregion 



		#region PROGRAMMER LOGIN HANDLE

		public UInt32 GetProgrammerLoginHandle()
		{
			TestPreconditions();
			// Internal call (calledExternally false), followed by End, which returns the handle or
			// rethrows.
			IAsyncResult iar = this.BeginGetProgrammerLoginHandle((AsyncCallback)null, null, false);
			return this.EndGetProgrammerLoginHandle(iar);
		}

		public IAsyncResult BeginGetProgrammerLoginHandle(AsyncCallback userCallback, object stateObject)
		{
			// Marks the call as external for TestPreconditions.
			return this.BeginGetProgrammerLoginHandle(userCallback, stateObject, true);
		}

		protected IAsyncResult BeginGetProgrammerLoginHandle(AsyncCallback userCallback, object stateObject, bool calledExternally)
		{
			TestPreconditions(calledExternally);

			// Create a task.
			Task task = new TaskGetProgrammerLoginHandle(userCallback, stateObject, this);

			// Queued in multi-threaded mode; otherwise run inline.
			if (IsMultiThreaded)
				TaskExecutive.Instance.AddTask(task);
			else
				task.Execute();

			return task;

		}

		public UInt32 EndGetProgrammerLoginHandle(IAsyncResult result)
		{
			TestPreconditions();

			// Extract and test the task type
			TaskGetProgrammerLoginHandle taskGetProgrammerLoginHandle = result as TaskGetProgrammerLoginHandle;
			if (taskGetProgrammerLoginHandle == null)
				throw new ArgumentException("Invalid IAsyncResult argument for EndGetProgrammerLoginHandle");

			if (IsMultiThreaded)
				taskGetProgrammerLoginHandle.WaitOne();

			if (taskGetProgrammerLoginHandle.Exception != null)
				taskGetProgrammerLoginHandle.ThrowException();

			// Read only after the task completed without a stored exception.
			return taskGetProgrammerLoginHandle.GetProgrammerLoginHandle();
		}

		#endregion PROGRAMMER LOGIN HANDLE

		#region GET FREQUENCY BAND

		public Byte GetFrequencyBand()
		{
			TestPreconditions();
			// Internal call, followed by End, which returns the band or rethrows.
			IAsyncResult iar = this.BeginGetFrequencyBand((AsyncCallback)null, null, false);
			return this.EndGetFrequencyBand(iar);
		}

		public IAsyncResult BeginGetFrequencyBand(AsyncCallback userCallback, object stateObject)
		{
			// Marks the call as external for TestPreconditions.
			return this.BeginGetFrequencyBand(userCallback, stateObject, true);
		}

		protected IAsyncResult BeginGetFrequencyBand(AsyncCallback userCallback, object stateObject, bool calledExternally)
		{
			TestPreconditions(calledExternally);

			// Create a task.
			Task task = new TaskGetFrequencyBand(userCallback, stateObject, this);

			// Queued in multi-threaded mode; otherwise run inline.
			if (IsMultiThreaded)
				TaskExecutive.Instance.AddTask(task);
			else
				task.Execute();

			return task;

		}

		public byte EndGetFrequencyBand(IAsyncResult result)
		{
			TestPreconditions();

			// Extract and test the task type
			TaskGetFrequencyBand taskGetFrequencyBand = result as TaskGetFrequencyBand;
			if (taskGetFrequencyBand == null)
				throw new ArgumentException("Invalid IAsyncResult argument for EndGetFrequencyBand");

			if (IsMultiThreaded)
				taskGetFrequencyBand.WaitOne();

			if (taskGetFrequencyBand.Exception != null)
				taskGetFrequencyBand.ThrowException();

			// Read only after the task completed without a stored exception.
			return taskGetFrequencyBand.GetFrequencyBand();
		}

		#endregion GET FREQUENCY BAND

		#region PAUSE
		/// <summary>
		/// pauseMS is the pause length in milliseconds and is handed to the task unchanged.
		/// </summary>
		public IAsyncResult BeginPause(int pauseMS, AsyncCallback userCallback, object stateObject)
		{
			TestPreconditions();

			// Create a task.
			Task task = new TaskPause(userCallback, stateObject, this, Side.Left, pauseMS);

			// The pause task is always built for Side.Left, whatever the caller is working with.
			// In single-threaded mode the pause runs inline here, so the caller is blocked for its
			// full length.
			if (IsMultiThreaded)
				TaskExecutive.Instance.AddTask(task);
			else
				task.Execute();

			return task;

		}

		public void EndPause(IAsyncResult result)
		{
			TestPreconditions();

			// Extract and test the task type
			TaskPause taskPause = result as TaskPause;
			if (taskPause == null)
				throw new ArgumentException("Invalid IAsyncResult argument for EndPause");

			// Only a queued pause needs waiting.
			if (IsMultiThreaded)
				taskPause.WaitOne();

			if (taskPause.Exception != null)
				taskPause.ThrowException();
		}
		#endregion PAUSE

		#region STOP SESSION

		public void StopSession()
		{
			TestPreconditions();
			// Internal call, followed by End; the session is stopped, or the failure rethrown,
			// before this returns.
			IAsyncResult iar = this.BeginStopSession((AsyncCallback)null, null, false);
			this.EndStopSession(iar);
		}

		public IAsyncResult BeginStopSession(AsyncCallback userCallback, object stateObject)
		{
			// Marks the call as external for TestPreconditions.
			return this.BeginStopSession(userCallback, stateObject, true);
		}

		protected IAsyncResult BeginStopSession(AsyncCallback userCallback, object stateObject, bool calledExternally)
		{
			TestPreconditions(calledExternally);

			// Create a task.
			Task task = new TaskStopSession(userCallback, stateObject, this);

			// Queued in multi-threaded mode; otherwise run inline.
			if (IsMultiThreaded)
				TaskExecutive.Instance.AddTask(task);
			else
				task.Execute();

			return task;

		}

		public void EndStopSession(IAsyncResult result)
		{
			TestPreconditions();

			// Extract and test the task type
			TaskStopSession taskStopSession = result as TaskStopSession;
			if (taskStopSession == null)
				throw new ArgumentException("Invalid IAsyncResult argument for EndStopSession");

			// Only a queued task needs waiting.
			if (IsMultiThreaded)
				taskStopSession.WaitOne();

			if (taskStopSession.Exception != null)
				taskStopSession.ThrowException();
		}
		#endregion STOP SESSION


		#region FIRMWARE UPGRADE COUNT DOWN
		
		/// <summary>
        /// Get Firmware Upgrade CountDown
        /// </summary>
        /// <param name="side">Aid side</param>
        /// <returns>Returns the firmware field upgrade info of the instrument on the given side, or null if there is none.</returns>
        public HAFirmwareFieldUpgradeInfo GetFirmwareUpgradeInfo(Side side)
        {

			// Returns null when there is no instrument for the side. It reads only cached state
			// and makes no call to the hardware or to TestPreconditions.
			if (_instruments[side] != null)
				return _instruments[side].FirmwareUpgradeInfo;
			return null;
        }

        #endregion
	}
}
