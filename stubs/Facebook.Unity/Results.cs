// Stand-in for the Facebook.Unity result types (Facebook SDK for Unity): IResult, ILoginResult,
// IGraphResult, FacebookDelegate<T> and HttpMethod, as the game reads them.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>Called with the result of a request.</summary>
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    /// <summary>The HTTP method of a graph request.</summary>
    public enum HttpMethod
    {
        /// <summary>Reads.</summary>
        GET,
        /// <summary>Writes.</summary>
        POST
    }

    /// <summary>The result of a request.</summary>
    public interface IResult
    {
        /// <summary>The error, or null when the request succeeded.</summary>
        string Error { get; }

        /// <summary>Whether the player cancelled the request.</summary>
        bool Cancelled { get; }

        /// <summary>The answer's JSON as dictionaries, lists (List&lt;object&gt;), long, double, string and bool.</summary>
        IDictionary<string, object> ResultDictionary { get; }
    }

    /// <summary>The result of a log-in.</summary>
    public interface ILoginResult : IResult
    {
    }

    /// <summary>The result of a graph request.</summary>
    public interface IGraphResult : IResult
    {
        /// <summary>The picture the request answered, or null.</summary>
        Texture2D Texture { get; }
    }

    internal class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }

        public bool Cancelled { get; }

        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();

        public Texture2D Texture { get; set; }
    }
}
