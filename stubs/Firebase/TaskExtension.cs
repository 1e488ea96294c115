// Stand-in for Firebase's task extensions (Firebase.Extensions): ContinueWithOnMainThread runs the continuation on the engine's next frame.
using System;
using System.Threading.Tasks;
using StandInSupport;
using UnityEngine;

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        public static Task ContinueWithOnMainThread(this Task task, Action<Task> continuation)
        {
            return OnMainThread(task, () => continuation(task));
        }

        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            return OnMainThread(task, () => continuation(task));
        }

        // Once the task is done (at once or on another thread), the continuation is queued for the
        // first frame after that; the returned task completes when it has run.
        static Task OnMainThread(Task task, Action run)
        {
            // Taken here, on the engine's thread, so another thread only posts to it.
            SdkRunner runner = SdkRunner.Current;
            TaskCompletionSource<bool> done = new TaskCompletionSource<bool>();
            task.ContinueWith(_ => runner.Post(() =>
            {
                try
                {
                    run();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                    throw;
                }
            }), System.Threading.CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
            return done.Task;
        }
    }
}
