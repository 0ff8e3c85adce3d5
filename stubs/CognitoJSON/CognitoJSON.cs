// Stand-in for the CognitoJSON helper of the AWS Cognito samples: the game's files import the namespace and use
// nothing from it.
namespace CognitoJSON
{
    internal static class Marker { }
}
