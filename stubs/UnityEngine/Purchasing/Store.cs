// Stand-in for the store (billing and review request) behind UnityEngine.Purchasing: a purchase answers unpaid and a restore finds nothing, on a later frame.
using System;
using StandInSupport;

namespace UnityEngine.Purchasing
{
    public static class Store
    {
        // Test-only switch: only a test's own call may set it; no option, setting or key of the game
        // sets it. When true, Purchase answers paid. Host.Reset sets it back to false.
        public static bool TestAnswersPaid;

        static Store()
        {
            Host.Resetting += () => TestAnswersPaid = false;
        }

        // The answer comes on the next frame, so a loading icon shows meanwhile.
        public static void Purchase(string productId, Action<bool> done)
        {
            Host.Print("[store] purchase " + productId);
            bool paid = TestAnswersPaid;
            SdkRunner.NextFrame(() =>
            {
                Host.Print("[store] purchase " + productId + (paid ? " paid" : " not paid"));
                if (done != null)
                {
                    done(paid);
                }
            });
        }

        // Nothing was bought on this device before, so nothing is restored.
        public static void Restore(Action<bool> done)
        {
            Host.Print("[store] restore");
            SdkRunner.NextFrame(() =>
            {
                Host.Print("[store] restore: nothing to restore");
                if (done != null)
                {
                    done(false);
                }
            });
        }

        public static void RequestReview()
        {
            Host.Print("[store] review requested");
        }
    }
}
