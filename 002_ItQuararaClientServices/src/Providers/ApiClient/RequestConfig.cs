/*
 * Pairs an HTTP method with an endpoint path and builds a fresh request message on each call,
 * since HttpClient refuses to send one message twice.
 */
using System.Net.Http;

namespace It.Quarara.Client.Services.Providers.ApiClient;

internal class RequestConfig
{
    internal HttpMethod HttpMethod { get; }
    internal string EndPoint { get; }

    internal RequestConfig(HttpMethod httpMethod, string endPoint)
    {
        HttpMethod = httpMethod;
        EndPoint = endPoint;
    }

    internal HttpRequestMessage CreateRequest() => new(HttpMethod, EndPoint);

    public override string ToString()
    {
        return $"[{HttpMethod}]:{EndPoint}";
    }
}
