/*
 * Wraps an API call's outcome as a success flag, the HTTP status, and either data or an error. The
 * factory methods set IsSuccess to match whichever of Data or Error they fill. The non-generic
 * form carries no data and serves calls where only the status matters.
 */
using System.Net;

namespace It.Quarara.Client.Services.Providers.ApiClient.Model;

public class ApiResponse<T>
{
    public bool IsSuccess { get; set; }
    public T? Data { get; set; }
    public ApiError? Error { get; set; }
    public HttpStatusCode StatusCode { get; set; }

    public static ApiResponse<T> Success(T data, HttpStatusCode statusCode)
    {
        return new ApiResponse<T> { IsSuccess = true, Data = data, StatusCode = statusCode };
    }

    public static ApiResponse<T> Fail(ApiError error, HttpStatusCode statusCode)
    {
        return new ApiResponse<T> { IsSuccess = false, Error = error, StatusCode = statusCode };
    }
}

public class ApiResponse
{
    public bool IsSuccess { get; set; }
    public ApiError? Error { get; set; }
    public HttpStatusCode StatusCode { get; set; }

    public static ApiResponse Success(HttpStatusCode statusCode)
    {
        return new ApiResponse { IsSuccess = true, StatusCode = statusCode };
    }

    public static ApiResponse Fail(ApiError error, HttpStatusCode statusCode)
    {
        return new ApiResponse { IsSuccess = false, Error = error, StatusCode = statusCode };
    }
}
