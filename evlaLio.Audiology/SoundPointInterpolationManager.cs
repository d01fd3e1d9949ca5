/*
 * Runs sound point interpolation on one background task and keeps only the newest pending request.
 * StartBackgroundProcessing subscribes two handlers and loops taking actions from a queue that
 * holds at most one. Interpolate raises an event, and its handler discards any pending action and
 * queues the new one, so rapid position changes collapse to the latest. StopBackgroundProcessing
 * completes the queue; the loop then ends, unsubscribes and disposes the queue. Interpolate does
 * nothing unless StartBackgroundProcessing has run first.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Zenrovio.Dormerex.Audiology.Feature.SoundPoint;
using Zenrovio.Dormerex.Audiology.Feature.SoundPoint.Interfaces;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Public;

namespace evlaLio.Audiology
{
    public class SoundPointInterpolationManager
    {
        private class InterpolateEventArgs : EventArgs
        {
            public float x { get; set; }
            public float y { get; set; }
            public ISoundpoint SoundPoint { get; set; }
            public CancellationTokenSource WriteCancellationTokenSource { get; set; }
        }

        private event EventHandler<EventArgs> OnStopBackGroundProcessing;
        private event EventHandler<InterpolateEventArgs> OnInterpolate;

        public void StartBackgroundProcessing()
        {
            Task.Run(() =>
            {
                // Capacity 1 holds at most one pending interpolation.
                using(var queueAction = new BlockingCollection<Action>(1))
                {
                    EventHandler<EventArgs> stop = (object sender, EventArgs e) =>
                    {
                        if(queueAction != null)
                        {
                            queueAction.CompleteAdding ();
                        }
                    };
                    OnStopBackGroundProcessing += stop;
                    EventHandler<InterpolateEventArgs> interpolate = (object sender, InterpolateEventArgs e) =>
                    {
                        if (queueAction != null && !queueAction.IsCompleted)
                        {
                            Action action;
                            // Drops a request that has not started yet. TryTake and TryAdd do not
                            // block, so the caller never waits on the background task.
                            queueAction.TryTake(out action);
                            queueAction.TryAdd(() => {
                                try
                                {	
                                    Common.Logger.Debug("****Interpolating: "+e.x+" "+e.y);
                                    // Exceptions from interpolation are swallowed, so one failed
                                    // request does not end the loop.
                                    e.SoundPoint.DoInterpolation(e.x, e.y, e.WriteCancellationTokenSource);
                                }
                                catch (System.Exception)
                                {
                                }
                            });
                        }
                    };
                    OnInterpolate += interpolate;
                    while(!queueAction.IsCompleted)
                    {
                        Action action;
                        try
                        {
                            // Take blocks until an action arrives. It throws
                            // InvalidOperationException once adding is complete and the queue is
                            // empty, which ends the loop.
                            action = queueAction.Take();					
                        }
                        catch(System.InvalidOperationException)
                        {
                            break;
                        }
                        action.Invoke();
                    }

                    // Unsubscribing means later Interpolate or Stop calls find no handler from
                    // this loop.
                    OnStopBackGroundProcessing -= stop;
                    OnInterpolate -= interpolate;
                }
            });
        }

        public void Interpolate(ISoundpoint soundPoint, float xCoord, float yCoord, CancellationTokenSource cancellationTokenSource)
        {
            if(OnInterpolate != null)
            {
                OnInterpolate(this, new InterpolateEventArgs{
                    SoundPoint = soundPoint,
                    x = xCoord,
                    y = yCoord,
                    WriteCancellationTokenSource = cancellationTokenSource
                });
            }
        }

        public void StopBackgroundProcessing()
        {
            if(OnStopBackGroundProcessing != null)
            {
                OnStopBackGroundProcessing(this, null);
            }
        }
    }
}
