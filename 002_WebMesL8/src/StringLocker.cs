/*
 * Runs work under a lock chosen by a case-insensitive string key. Each key maps to a Locker whose
 * object is the monitor, so calls with the same key run one at a time while calls with different
 * keys can run in parallel. The dictionary is guarded by locking it, and entries are removed only
 * by Clear.
 */
using Apewer;
using System;
using System.Collections.Generic;

namespace WebMes_L8
{

    /// <summary>
    /// 以字符串为键的线程锁。
    /// </summary>
    public static class StringLocker
    {

        static Dictionary<string, Locker> dict = new Dictionary<string, Locker>();


        class Locker
        {
            internal object locker = new object();
        }

        static string Key(string s)
        {
            return s.Lower();
        }
        /// <summary>
        /// 清除字典。
        /// </summary>
        public static void Clear()
        {
            lock (dict)
                dict.Clear();
        }

        /// <summary>
        /// 在通过动态字符串锁定的写入操作中读取或执行某项操作。
        /// </summary>
        /// <param name="s">锁定的字符串值，不区分大小写。</param>
        /// <param name="action">执行的操作。</param>
        public static void InLock(string s, Action action)
        {
            if (action == null)
                return;
            // Wraps the action as a Func that returns null, so both overloads share one locking
            // path.
            InLock(s, () =>
            {
                action();
                return (object)null;
            });
        }

        /// <summary>
        /// 在通过动态字符串锁定的写入操作中读取或执行某项操作。
        /// </summary>
        /// <typeparam name="T">操作执行后的结果类型。</typeparam>
        /// <param name="s">锁定的字符串值，不区分大小写。</param>
        /// <param name="func">执行的操作。</param>
        public static T InLock<T>(string s, Func<T> func)
        {
            if (func == null)
                return default;

            // Key lowercases the string, so "Abc" and "ABC" share one Locker.
            Locker locker; string key = Key(s);
            // The lookup-or-add runs under the dictionary lock, so two threads with a new key get
            // the same Locker. That lock is released before func runs, so a slow func blocks only
            // its own key.
            lock (dict)
                if (!dict.TryGetValue(key, out locker))
                {
                    locker = new Locker();
                    dict.Add(key, locker);
                }

            lock (locker.locker)
                return func();
        }

    }

}
