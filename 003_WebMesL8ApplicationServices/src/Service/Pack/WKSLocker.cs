/*
 * Runs callbacks under a lock of their own for each key, so calls that share a key run one at a
 * time while calls with different keys can overlap.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using WebMes_L8.Application.Services.IService;
using Apewer;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Entity.Dravafen;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.Pack
{
    public static class WKSLocker
    {

        private class Locker
        {

            internal string wksId;

            internal object locker = new object();

        }

        /// <summary>
        /// Maps each lowercased key to its Locker. The map is guarded by locking on the dictionary
        /// itself, and entries are never removed.
        /// </summary>
        private static Dictionary<string, WKSLocker.Locker> _dict = new Dictionary<string, WKSLocker.Locker>();

        /// <summary>
        /// This overload wraps the action as a function returning null and reuses the generic path.
        /// </summary>
        public static void Lock(string wksId, Action action)
        {
            if (wksId.IsEmpty())
            {
                return;
            }
            if (action == null)
            {
                return;
            }
            WKSLocker.Lock<object>(wksId, () =>
            {
                action();
                return null;
            });
        }

        public static T Lock<T>(string wksId, Func<T> func)
        {
            if (wksId.IsEmpty())
            {
                return default(T);
            }
            if (func == null)
            {
                return default(T);
            }
            // Keys are lowercased, so "WKS01" and "wks01" share one lock.
            wksId = wksId.Lower();
            WKSLocker.Locker locker;
            Dictionary<string, WKSLocker.Locker> dictionary = WKSLocker._dict;
            // The dictionary lock covers only finding or creating the Locker, so waiting on one
            // key does not block lookups for other keys.
            lock (dictionary)
            {
                if (!WKSLocker._dict.TryGetValue(wksId, out locker))
                {
                    locker = new WKSLocker.Locker();
                    locker.wksId = wksId;
                    WKSLocker._dict.Add(wksId, locker);
                }
            }
            T result;
            // The callback runs while holding only this key's lock, and any exception it raises
            // passes to the caller after the lock is released.
            lock (locker.locker)
            {
                result = func();
            }
            return result;
        }
    }
}
