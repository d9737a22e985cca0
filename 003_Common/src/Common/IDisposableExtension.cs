/*
 * Disposes every element of an array in order.
 */
using System;

namespace Common
{
    public static class IDisposableExtension
    {
        public static void DisposeAll(this IDisposable[] disposables)
        {
            foreach (IDisposable disposable in disposables)
                disposable?.Dispose();
        }
    }
}
