// Stand-in for the device's native store plug-in (the game reaches it through NativeCaller's Java activity
// and hears back by messages to GameMain, at a later frame): no store is there. Asked to check the server's
// packages, it checks none ("v2": the game keeps the server's list, as with a store that cannot check);
// every purchase fails (paymentError), so nothing is ever paid.
using System.Collections.Generic;
using UnityEngine;

namespace GameHost {
    public static class NativeStore {
        static readonly Queue<(string message, string value)> answers = new Queue<(string, string)>();

        public static void Call(string method, object[] args) {
            if (method == "ItunesCheckPackages") answers.Enqueue(("valideProducts", "v2"));
            else if (method == "BuyAppProduct") answers.Enqueue(("paymentError", "no store"));
        }

        // Before a frame: the answers of the calls made since the last one.
        public static void Answer() {
            while (answers.Count > 0) {
                var (message, value) = answers.Dequeue();
                GameObject.Find("GameMain")?.SendMessage(message, value);
            }
        }
    }
}
