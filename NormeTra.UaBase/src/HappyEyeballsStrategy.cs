using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Class <see cref="HappyEyeballsStrategy"/> implements the IETF Happy Eyeballs algorithm for
    /// establishing connections.
    /// Based on RFC 8305: https://tools.ietf.org/html/rfc8305
    /// </summary>
    internal static class HappyEyeballsStrategy
    {
        /// <summary>
        /// Invokes an asynchronous function and gracefully handles its timeout even if it ignores the input cancellation token.
        /// </summary>
        /// <typeparam name="TSource">The element type of the source collection.</typeparam>
        /// <typeparam name="TResult">The result type of the async function.</typeparam>
        /// <param name="source">The source collection.</param>
        /// <param name="func">The function to invoke asynchronously for each element of the input.</param>
        /// <param name="dispose">A function to dispose resources for faulted tasks.</param>
        /// <returns>
        /// A <see cref="Task"/> representing the first result value of a successful invocation of the function. If all invocations
        /// fail, the last failed task will be returned.
        /// </returns>
        public static async Task<TResult> InvokeAsync<TSource, TResult>(IEnumerable<TSource> source, Func<TSource, CancellationToken, Task<TResult>> func, Action<TResult> dispose)
        {
            /*
             * This algorithm is essentially an interleaving of /attempts/ and /race conditions/. We initialize all
             * listeners, then iteratively pick up the fastest task (WhenAny) and try to clean up the others afterwards. An invocation
             * may specify a delay per item. The next target to connect to will be the /next/ item, whether it's already accessible
             * or not. This algorithm is left working for at most one item after the first successful connection though; just to make
             * sure connection attempts are always alive long enough.
             */

            var tasks = new List<Task<TResult>>();
            var index = 0;
            var cts = new CancellationTokenSource();
            Task<TResult> last = null;
            foreach (var element in source)
            {
                var task = InvokeSingleAsync(last, element, func, index, cts);
                tasks.Add(task);
                last = task;

                if (cts.IsCancellationRequested)
                {
                    break;
                }

                index++;
            }

            // reset last task, it will be used as the return value if all tasks fail, so need to reset it for handling the first iteration
            last = null;

            while (tasks.Any())
            {
                var task = await Task.WhenAny(tasks).ConfigureAwait(false);
                tasks.Remove(task);
                if (!task.IsCanceled && !task.IsFaulted)
                {
                    cts.Cancel();
                    CleanupRemainingTasksAsync(tasks, dispose);
                    return await task.ConfigureAwait(false);
                }
                last = task;
            }

            return await last.ConfigureAwait(false);
        }

        private static async Task<TResult> InvokeSingleAsync<TSource, TResult>(
            Task last,
            TSource element,
            Func<TSource, CancellationToken, Task<TResult>> func,
            int index,
            CancellationTokenSource cts)
        {
            var token = cts.Token;
            if (last != null)
            {
                var task = await Task.WhenAny(last, Task.Delay(s_delay * index, token)).ConfigureAwait(false);
                if (task == last && !last.IsFaulted && !last.IsCanceled)
                {
                    throw new OperationCanceledException();
                }
            }

            token.ThrowIfCancellationRequested();

            var result = await func(element, token).ConfigureAwait(false);
            cts.Cancel();
            return result;
        }

        private static async Task CleanupRemainingTasksAsync<TResult>(List<Task<TResult>> tasks, Action<TResult> dispose)
        {
            while (tasks.Any())
            {
                var task = await Task.WhenAny(tasks).ConfigureAwait(false);
                tasks.Remove(task);
                if ((!task.IsCanceled) && (!task.IsFaulted))
                {
                    var result = await task.ConfigureAwait(false);
                    try
                    {
                        dispose(result);
                    }
                    catch (Exception)
                    {}
                }
            }
        }

        private static readonly int s_delay = 50;
    }
}
