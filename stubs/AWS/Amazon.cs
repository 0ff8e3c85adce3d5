// Stand-in for the AWS Mobile SDK for Unity (Amazon, Amazon.Runtime, Amazon.CognitoIdentity, Amazon.Util): the
// cloud service is not reachable from here. UnityInitializer is the MonoBehaviour the first scene holds.
using System;
using UnityEngine;

namespace Amazon
{
    /// <summary>The SDK's object in the scene; the game waits for one before it goes on.</summary>
    public class UnityInitializer : MonoBehaviour
    {
        public static void AttachToGameObject(GameObject gameObject)
        {
            if (FindObjectOfType<UnityInitializer>() == null && gameObject != null) gameObject.AddComponent<UnityInitializer>();
        }
    }

    public static class AWSConfigs
    {
        public enum HttpClientOption { UnityWWW, UnityWebRequest }

        public static HttpClientOption HttpClient { get; set; }
    }

    public class RegionEndpoint
    {
        public static readonly RegionEndpoint USEast1 = new RegionEndpoint("us-east-1", "US East (Virginia)");

        RegionEndpoint(string systemName, string displayName)
        {
            SystemName = systemName;
            DisplayName = displayName;
        }

        public string SystemName { get; private set; }
        public string DisplayName { get; private set; }

        public override string ToString() { return DisplayName + " (" + SystemName + ")"; }
    }
}

namespace Amazon.Runtime
{
    public abstract class AWSCredentials { }

    public class AmazonServiceResult<TRequest, TResponse>
    {
        public AmazonServiceResult(TRequest request, TResponse response, Exception exception)
        {
            Request = request;
            Response = response;
            Exception = exception;
        }

        public TRequest Request { get; private set; }
        public TResponse Response { get; private set; }
        public Exception Exception { get; private set; }
    }

    public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> responseObject);
}

namespace Amazon.Runtime.Internal
{
    // The namespace is imported by the game's files; nothing in it is used.
    internal static class Marker { }
}

namespace Amazon.Util
{
    // The namespace is imported by the game's files; nothing in it is used.
    internal static class Marker { }
}

namespace Amazon.CognitoIdentity
{
    /// <summary>Credentials of a Cognito identity pool; no identity is ever fetched here.</summary>
    public class CognitoAWSCredentials : Runtime.AWSCredentials
    {
        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
            IdentityPoolId = identityPoolId;
            Region = region;
        }

        public string IdentityPoolId { get; private set; }
        public RegionEndpoint Region { get; private set; }
    }
}

namespace Amazon.CognitoIdentity.Model
{
    // The namespace is imported by the game's files; nothing in it is used.
    internal static class Marker { }
}
