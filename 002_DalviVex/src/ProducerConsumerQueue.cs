/*
 * Runs queued actions one at a time, in arrival order, on a single worker thread started by the
 * constructor. Producers may call QueueAction from any thread. The queue is guarded by locking on
 * it, and Monitor.Wait and Pulse wake the worker when work arrives or when Halt is called.
 */
using System;
using System.Collections;
using System.Threading;
using System.Collections.Generic;

namespace DalviVex
{
    public class ProducerConsumerQueue
    {
        // NOTE: Queue is not thread safe, use with locking.
        private Queue< Action > mSharedQueue;
        private Thread mConsumerThread;
        private bool mRunning = true;

        public ProducerConsumerQueue()
        {
            mSharedQueue = new Queue< Action >();

            mConsumerThread = new Thread( () =>
                {
                    while ( mRunning )
                    {
                        ConsumeActions();
                    }
                } );
            mConsumerThread.Start();
        }

        public void QueueAction( Action action )
        {
            lock ( mSharedQueue )
            {
                mSharedQueue.Enqueue( action );
                // Pulse wakes the waiting worker and must be called while the lock is held.
                Monitor.Pulse( mSharedQueue );
            }
        }

        public void Halt()
        {
            // Clearing the flag before pulsing lets the woken worker see it and leave its wait.
            // After Halt, at most one more queued action starts, and the rest stay in the queue.
            mRunning = false;
            lock ( mSharedQueue )
            {
                Monitor.Pulse( mSharedQueue );
            }
        }

        private void ConsumeActions()
        {
            Action action = null;
            lock ( mSharedQueue )
            {
                // The loop rechecks after every wake, so a wake with nothing queued while still
                // running goes back to waiting.
                while ( mSharedQueue.Count == 0 && mRunning )
                {
                    Monitor.Wait( mSharedQueue );
                }
                if ( mSharedQueue.Count > 0 )
                {
                    action = mSharedQueue.Dequeue();
                }
            }
            if ( action != null )
            {
                // Runs outside the lock so producers can keep enqueuing while the action executes.
                action();
            }
        }
    }
}
