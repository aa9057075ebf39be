/*
 * Runs queued actions one after another on a single background worker. Add appends a job, Insert
 * puts one at the front, and PrioritizeJob moves a waiting job with the given id to the front; the
 * worker always takes the first job. Every access to the list and to the worker flag happens under
 * the lock on the waiting list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Shared.Helpers
{
    public class BackgroundActionExecuter
    {
        private class Job
        {
            public string Id;
            public Action Action;
        }

        private readonly LinkedList<Job> _waiting = new LinkedList<Job>();
        private Task _running = Task.FromResult(0);
        private bool _isWorking;

        public static BackgroundActionExecuter Instance { get; } = new BackgroundActionExecuter();

        public int Count
        {
            get { lock (_waiting) { return _waiting.Count; } }
        }

        public void Add(Action action)
        {
            Queue(new Job { Action = action }, false);
        }

        public void Insert(string id, Action action)
        {
            Queue(new Job { Id = id, Action = action }, true);
        }

        public void PrioritizeJob(string id)
        {
            lock (_waiting)
            {
                for (var node = _waiting.First; node != null; node = node.Next)
                {
                    if (node.Value.Id == id)
                    {
                        _waiting.Remove(node);
                        _waiting.AddFirst(node);
                        return;
                    }
                }
            }
        }

        public Task ClearAsync()
        {
            lock (_waiting)
            {
                _waiting.Clear();
                // Dropped jobs never run; the returned task is the job running now, or the last
                // one run, so awaiting it waits for the worker to finish that job.
                return _running;
            }
        }

        private void Queue(Job job, bool first)
        {
            lock (_waiting)
            {
                if (first)
                {
                    _waiting.AddFirst(job);
                }
                else
                {
                    _waiting.AddLast(job);
                }

                // _isWorking is set under the same lock the worker clears it under, so at most one
                // worker loop runs at a time.
                if (!_isWorking)
                {
                    _isWorking = true;
                    Task.Run(() => RunWaitingJobs());
                }
            }
        }

        private void RunWaitingJobs()
        {
            while (true)
            {
                Task job;
                lock (_waiting)
                {
                    if (_waiting.Count == 0)
                    {
                        _isWorking = false;
                        return;
                    }

                    var action = _waiting.First.Value.Action;
                    _waiting.RemoveFirst();
                    job = new Task(() =>
                    {
                        try
                        {
                            action();
                        }
                        catch (Exception)
                        {
                        }
                    });
                    _running = job;
                }

                // The job runs outside the lock so new jobs can be queued meanwhile; exceptions
                // from an action are swallowed inside the task, so one failing action doesn't end
                // the loop.
                job.RunSynchronously();
            }
        }
    }
}
