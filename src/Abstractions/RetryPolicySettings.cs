/*
 * Holds mutable retry settings with getter and setter pairs. The defaults are three retries, a
 * backoff factor of 0.5, a 30-second timeout and the status codes 429 and 503.
 */
using System.Collections.Generic;

namespace Abstractions;

internal class RetryPolicySettings
{
    private int _maxRetries = 3;
    private double _backoffFactor = 0.5;
    private double _timeoutSeconds = 30.0;
    private List<int> _retryStatusCodes = new List<int>
    {
        429,
        503
    };

    public int GetMaxRetries()
    {
        return _maxRetries;
    }

    public void SetMaxRetries(int maxRetries)
    {
        _maxRetries = maxRetries;
    }

    public double GetBackoffFactor()
    {
        return _backoffFactor;
    }

    public void SetBackoffFactor(double backoffFactor)
    {
        _backoffFactor = backoffFactor;
    }

    public double GetTimeoutSeconds()
    {
        return _timeoutSeconds;
    }

    public void SetTimeoutSeconds(double timeoutSeconds)
    {
        _timeoutSeconds = timeoutSeconds;
    }

    public List<int> GetRetryStatusCodes()
    {
        return _retryStatusCodes;
    }

    public void SetRetryStatusCodes(List<int> retryStatusCodes)
    {
        _retryStatusCodes = retryStatusCodes;
    }

    public bool ShouldRetry()
    {
        // True only when at least one retry is allowed and the status code list has any entry. A
        // null list from SetRetryStatusCodes makes Any throw ArgumentNullException.
        return GetMaxRetries() > 0 && System.Linq.Enumerable.Any(GetRetryStatusCodes());
    }
}
