/*
 * Loads card details on one background thread: LoadInfo and SendTerminateCommand queue tasks, and
 * the semaphore counts queued tasks so the worker wakes once per task. Each card read is passed to
 * the infoLoaded callback on that worker thread. A terminate task ends the loop, tasks queued
 * after it are never run, and Join waits for the thread to finish.
 */
using System;
using System.Collections.Generic;

using cz.ralnoria.telvator.pkcs11;
using System.Threading;
using System.Diagnostics;

namespace cz.ralnoria.telvator.manager.card
{
    internal class CardLoader
    {
        private CardInfoLoaded infoLoaded;
        private Thread thr;
        private Queue<CardLoaderTask> tasks;
        private Semaphore taskSemaphore;

        public CardLoader(CardInfoLoaded infoLoaded, string threadName)
        {
            if (infoLoaded == null)
                throw new ArgumentNullException();

            this.infoLoaded = infoLoaded;

            tasks = new Queue<CardLoaderTask>();
            // Starts at zero, so the worker blocks until the first task is queued.
            taskSemaphore = new Semaphore(0, Int32.MaxValue);
            thr = new Thread(WorkerThread);
            // Copies the creating thread's UI culture so resources read on the worker use the same
            // language.
            thr.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            thr.Name = threadName == null ? "CardLoader" : threadName;
            thr.Start();
        }

        /// <summary>
        /// A failed Load is only traced; the callback still receives the card info with whatever
        /// was loaded.
        /// </summary>
        private void TryToLoad(Slot s)
        {
            CardInfo info = CardInfo.ReadCard(s);
            if (info is CardInfoFull)
            {
                try
                {
                    ((CardInfoFull)info).Load();
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e);
                }
            }

            infoLoaded(info);
        }


        private void WorkerThread()
        {
            while (taskSemaphore.WaitOne())
            {
                CardLoaderTask task;
                lock (tasks)
                    task = tasks.Dequeue();
                switch (task.Task)
                {
                    case CardLoaderTaskType.TERMINATE:
                        return;
                    case CardLoaderTaskType.LOAD_CARD:
                        TryToLoad(task.Slot);
                        break;
                }
            }
        }


        /// <summary>
        /// The queue is locked, as the worker thread dequeues from it meanwhile.
        /// </summary>
        private void IssueTask(CardLoaderTask t)
        {
            lock (tasks)
                tasks.Enqueue(t);
            // Release comes after Enqueue, so the worker never finds the queue empty when woken.
            taskSemaphore.Release();
        }


        public void SendTerminateCommand()
        {
            CardLoaderTask t = new CardLoaderTask();
            t.Task = CardLoaderTaskType.TERMINATE;
            IssueTask(t);
        }


        public void LoadInfo(Slot s)
        {
            CardLoaderTask t = new CardLoaderTask();
            t.Task = CardLoaderTaskType.LOAD_CARD;
            t.Slot = s;
            IssueTask(t);
        }

        public void Join()
        {
            try
            {
                thr.Join();
            }
            catch (Exception) { }
        }


    }
}
