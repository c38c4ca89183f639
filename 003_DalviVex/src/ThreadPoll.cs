/*
 * Runs delegates on background threads. MiniThreadPool keeps a fixed set of worker threads, each
 * holding at most one task, plus an allocator thread that takes queued delegates in FIFO order and
 * hands each one to the first worker whose slot is empty. ProducerConsumerQueue has a single
 * consumer thread that runs queued actions one at a time in arrival order. In both classes,
 * Monitor.Pulse on the queue object wakes the waiting thread, and Halt clears the running flag and
 * pulses so that thread can leave its loop.
 */
using System;
using System.Threading;
using System.Collections.Generic;

namespace DalviVex {

    internal class MiniThreadPool {

        public delegate void ThreadFunction();

        class ThreadTask {
            Thread mThread;
            ThreadFunction mTask = null;
            bool mRunning = true;
            object mKey = new Object();

            public ThreadTask() {
                mThread = new System.Threading.Thread(Run);
                mThread.Start();
            }

            /// <summary>
            /// The slot is filled and the worker pulsed under the same lock the worker checks the
            /// slot under, so a task set while the worker is busy or not yet waiting is found at
            /// its next check instead of being missed.
            /// </summary>
            public void SetTask(ThreadFunction func) {
                lock (mKey) {
                    mTask = func;
                    Monitor.Pulse(mKey);
                }
            }

            public void Run() {
                while (mRunning) {
                    lock (mKey) {
                        if (mTask != null) {
                            // The task runs with mKey held and the slot is cleared only after it
                            // returns, so Available reports this worker busy for the whole run.
                            mTask();
                            mTask = null;
                        }

                        if (mRunning) {
                            Monitor.Wait(mKey);
                        }
                    }
                }
            }

            public void Stop() {
                mRunning = false;
                lock (mKey) {
                    Monitor.Pulse(mKey);
                }
            }

            public bool IsRunning() {return mRunning;}
            public bool Available() {return mTask == null;}
        };


        LinkedList<ThreadFunction> mTaskQueue;
        ThreadTask[] mPool;
        bool mRunning = true;
        Thread mThreadAllocator;
        int mThreads;

        public MiniThreadPool(int threads) {
            mThreads = threads;
            mTaskQueue = new LinkedList<ThreadFunction>();
            mPool = new ThreadTask[threads];
            for (int t = 0; t < mThreads; ++t) {
                mPool[t] = new ThreadTask();
            }

            mThreadAllocator = new System.Threading.Thread(() => {
                while (mRunning)
                {
                    AllocateThreads();
                }
            });
            mThreadAllocator.Start();

        }

        public void Queue(ThreadFunction task) {
            lock (mTaskQueue) {
                mTaskQueue.AddLast(task);
                Monitor.Pulse(mTaskQueue);
            }
        }

        public void Halt() {
            mRunning = false;
            lock (mTaskQueue) {
                Monitor.Pulse(mTaskQueue);
                for (int t = 0; t < mThreads; ++t) {
                    mPool[t].Stop();
                }
            }
        }

        /// <summary>
        /// One step of the allocator loop: waits until the queue has an item or Halt runs, takes
        /// the head and gives it to the lowest-indexed free worker. With three workers and only
        /// worker 2 free, the scan skips 0 and 1 and hands the task to 2.
        /// </summary>
        private void AllocateThreads() {
            ThreadFunction task = null;
            lock (mTaskQueue) {
                while (mTaskQueue.Count == 0 && mRunning) Monitor.Wait(mTaskQueue);
                if (mTaskQueue.Count > 0) {
                    task = mTaskQueue.First.Value;
                    mTaskQueue.RemoveFirst();
                }
            }
            if (task != null) {
                bool queued = false;
                for (int t = 0; t < mThreads && !queued; ++t) {
                    if (mPool[t].Available()) {
                        mPool[t].SetTask(task);
                        queued = true;
                    }
                }
                // No worker was free, so the task goes back to the head to keep queue order, and
                // the allocator's next call retries it.
                if (!queued) {
                    lock (mTaskQueue) {mTaskQueue.AddFirst(task);}
                }
            }
        }
    }

    public class ProducerConsumerQueue    {
        Queue<Action> mSharedQueue;
        Thread mConsumerThread;
        bool mRunning = true;

        public ProducerConsumerQueue()        {
            mSharedQueue = new Queue<Action>();
            mConsumerThread = new System.Threading.Thread(() =>
            {
                while (mRunning)
                {
                    ConsumeActions();
                }
            });
            mConsumerThread.Start();
        }

        public void QueueAction(Action action)        {
            lock (mSharedQueue)            {
                mSharedQueue.Enqueue(action);
                Monitor.Pulse(mSharedQueue);
            }
        }
        
        public void Halt()
        {
            mRunning = false;
            lock (mSharedQueue) {  Monitor.Pulse(mSharedQueue);  }
        }


        /// <summary>
        /// The action runs outside the lock so producers can keep queueing while it executes; a
        /// null that was queued is dequeued and dropped.
        /// </summary>
        void ConsumeActions()        {
            Action action = null;
            lock (mSharedQueue)            {
                while (mSharedQueue.Count == 0 && mRunning)            {
                    Monitor.Wait(mSharedQueue);
                }
                if (mSharedQueue.Count > 0)                {
                    action = mSharedQueue.Dequeue();
                }
            }
            if (action != null)            {
                action();
            }
        }
    }
}
