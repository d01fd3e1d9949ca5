/*
 * Contract for creating, refreshing and dismissing a coachmark sequence, with an event raised
 * after dismissal.
 */
using System;

namespace Coachmarks.Core.Abstract
{
	public interface ICoachmarksFactory : IDisposable
	{
		void Dismiss();

        void Refresh(Sequence sequence, PagingOptions pagingOptions = null, string executeOnDismiss = null);

        void Create(Sequence sequence, PagingOptions pagingOptions = null, string executeOnDismiss = null, long sleepTimeInMillis = 0);

		void HandleActivityDestroyed();

        event EventHandler Dismissed;
    }
}
