// Stand-in for UnityEngine.SocialPlatforms: src only imports the namespace (nothing of it is used),
// so it holds one of Unity's plain types to exist.
namespace UnityEngine.SocialPlatforms
{
    public enum UserState { Online, OnlineAndAway, OnlineAndBusy, Offline, Playing }
}
