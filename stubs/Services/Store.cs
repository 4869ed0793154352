// Stand-ins for the app store that the purchaser calls and for the native consent dialog. The
// store answers unpaid: a purchase fails and a restore finds nothing owned; only a test's own
// call to SetPaying may change that.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public static class AppStore
    {
        static bool paying;
        static readonly List<string> owned = new List<string>();
        public static void SetPaying(bool pays) { paying = pays; if (!pays) owned.Clear(); }
        public static void Purchase(string productId, Action<string, bool> onResult)
        {
            if (paying) owned.Add(productId);
            onResult(productId, paying);
        }
        public static void Restore(Action<string> onRestored)
        {
            foreach (string id in owned.ToArray()) onRestored(id);
        }
    }
}

/// <summary>The native consent dialog: the host presses its two buttons.</summary>
public class GDPRPopup
{
    public static GDPRPopup current;
    public readonly string title, body;
    Action onToS, onOkay;
    public bool showing;
    public GDPRPopup(string title, string body) { this.title = title; this.body = body; }
    public void AddToSListener(Action a) => onToS += a;
    public void AddOkayListener(Action a) => onOkay += a;
    public void Show() { showing = true; current = this; }
    public void PressToS() { showing = false; onToS?.Invoke(); }
    public void PressOkay() { showing = false; onOkay?.Invoke(); }
}
