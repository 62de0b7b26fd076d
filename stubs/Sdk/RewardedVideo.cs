// Stand-in for the device's side of the game's showRewardedVideo(true) (its Java helper and the ad networks behind it):
// on a later frame, the rewarded video of the first ad network stand-in the game started plays to its end and raises that SDK's own events.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Stubs
{
    public static class RewardedVideo
    {
        static readonly List<KeyValuePair<int, Action>> networks = new List<KeyValuePair<int, Action>>();

        // An ad network stand-in the game started: how its rewarded video plays to the end.
        public static void Offer(Action playToEnd)
        {
            SdkPump.Ensure();
            lock (networks) networks.Add(new KeyValuePair<int, Action>(SdkPump.Generation, playToEnd));
        }

        public static void Show()
        {
            SdkPump.Ensure();
            Action play = null;
            lock (networks)
            {
                networks.RemoveAll(n => n.Key != SdkPump.Generation);
                if (networks.Count > 0) play = networks[0].Value;
            }
            if (play == null)
            {
                Debug.Log("RewardedVideo: no ad network started, no video");
                return;
            }
            SdkPump.Post(play);
        }
    }
}
