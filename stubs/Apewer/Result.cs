// Stand-in for the Apewer library (no registry serves it), written from the project's calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Apewer
{

    /// <summary>A value, or the message of the error that kept it from being made.</summary>
    public class Result<T>
    {

        public Result(T value)
        {
            Value = value;
        }

        public Result(string message)
        {
            Message = string.IsNullOrEmpty(message) ? "未知错误。" : message;
        }

        public Result(Exception exception)
        {
            Exception = exception;
            Message = exception == null ? "未知错误。" : exception.Message;
        }

        /// <summary>The value; default when there was an error.</summary>
        public T Value { get; private set; }

        /// <summary>The error message; null on success.</summary>
        public string Message { get; private set; }

        /// <summary>The exception that caused the error, if any.</summary>
        public Exception Exception { get; private set; }

        /// <summary>No error occurred.</summary>
        public bool Success { get { return Message == null; } }

        public static implicit operator bool(Result<T> result) => !ReferenceEquals(result, null) && result.Success;

        public static implicit operator string(Result<T> result) => ReferenceEquals(result, null) ? null : result.Message;

        /// <summary>The value; default for null.</summary>
        public static implicit operator T(Result<T> result) => ReferenceEquals(result, null) ? default(T) : result.Value;

    }

    /// <summary>An array of records, or the message of the error that kept it from being read; it enumerates
    /// the records (none after an error).</summary>
    public sealed class Result<T, TItem> : Result<T>, IEnumerable<TItem> where T : IEnumerable<TItem>
    {
        public Result(T value) : base(value) { }

        public Result(Exception exception) : base(exception) { }

        public IEnumerator<TItem> GetEnumerator()
        {
            if (Value != null)
            {
                foreach (var item in Value) yield return item;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

}
