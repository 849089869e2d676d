// Helper for the service stand-ins (PlayFab, Play Games, Mobile Ads, IAP): delivers an answer on a later engine frame, like a network reply.
using System;
using UnityEngine;

internal static class NextFrame
{
    public static void Run(Action pAnswer)
    {
        int called = Host.frameCount;
        Action handler = null;
        handler = () =>
        {
            if (Host.frameCount == called)
            {
                return;
            }
            Host.Frame -= handler;
            pAnswer();
        };
        Host.Frame += handler;
    }

    // A full-screen service page (an ad, the store's payment dialog) sends the app to the background while it shows.
    public static void InBackground(Action pWhileShown)
    {
        Host.SendApplicationFocus(false);
        Host.SendApplicationPause(true);
        pWhileShown();
        Host.SendApplicationPause(false);
        Host.SendApplicationFocus(true);
    }
}
