// Stand-in for UnityEngine.Social (which Unity puts beside SocialPlatforms): the local user of the social
// platform. There is no service to sign in to: Authenticate calls back with false.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        public static ILocalUser localUser { get; } = new LocalUser();

        private sealed class LocalUser : ILocalUser
        {
            public bool authenticated => false;

            public void Authenticate(Action<bool, string> callback)
            {
                callback?.Invoke(false, "No social platform is available.");
            }
        }
    }
}
