/*
 * Declares one event, CheckCoachmarks, for a remote control view.
 */
using System;
using evlaLio.Common;
using evlaLio.Audiology;

namespace evlaLio.Logic {
	public interface IRemoteCoachmarksManager {
		event EventHandler CheckCoachmarks;
	}
}
