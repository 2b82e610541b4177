/*
 * Tracks one active focus object plus named attachments that also count as focused, and sends the
 * focus callbacks. Focus and Blur go through DoFocus, which checks IFocusRule vetoes unless
 * forced, calls IFocusAware.WillGetFocus, swaps the active object and drops attachments. It then
 * sends IFocusReceiver.LostFocus, raises the ActiveFocus change and finally sends GotFocus. Attach
 * and Detach go through ReplaceAttachment instead. Reason, PrevFocus and AttachmentKey hold values
 * only during one operation so callbacks can read them; DoFocus and ReplaceAttachment clear them
 * through Exit before returning.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Reactive;
using UnityEngine;

namespace Brineria
{
    public class FocusScope : ReactiveObject
    {
        public static readonly string NameProperty = "Name";
        public static readonly string ActiveFocusProperty = "ActiveFocus";



        protected string name;
        /// <summary>
        /// reason, prevFocus and attachmentKey are per-operation values for callbacks to read;
        /// ClearTemporary resets all three.
        /// </summary>
        protected object reason;
        protected object prevFocus;
        protected object activeFocus;
        protected string attachmentKey;
        /// <summary>
        /// Values may be proxies: GetAttachment returns them unwrapped, Find and FindOfType test
        /// them unwrapped, and Contains compares them as stored.
        /// </summary>
        protected readonly LazyDictionaryAccess<string, object> attachments;
        /// <summary>
        /// Built once in the constructor for the Blur overloads; the second one discards
        /// BlurAttachByReason's result.
        /// </summary>
        private readonly Action<object> _doLostFocus;
        private readonly Action<string, object> _blurAttachByReson;



        public FocusScope()
        {
            attachments = new Dictionary<string, object>();
            _doLostFocus = DoLostFocus;
            _blurAttachByReson = (key, attachment) => BlurAttachByReason(key, attachment);
        }

        public FocusScope(string name) : this()
        {
            this.name = name;
        }



        public string Name { get { return name; } }
        public object ActiveFocus { get { return activeFocus; } }

        // Temporary properties

        public object PrevFocus { get { return prevFocus; } }
        public object Reason { get { return reason; } }
        public string AttachmentKey { get { return attachmentKey; } }
        /// <summary>
        /// This is the live dictionary, so changes made through it fire no focus callbacks.
        /// </summary>
        public IDictionary<string, object> Attachments { get { return attachments.dictionary; } }

        public object GetActiveProxy()
        {
            return FocusTools.GetProxyFocus(activeFocus);
        }

        public bool Contains(object focus)
        {
            return activeFocus == focus || attachments.dictionary.ContainsValue(focus);
        }

        public object GetAttachment(string key)
        {
            object attachment;
            if (!attachments.dictionary.TryGetValue(key, out attachment)) {
                return null;
            }

            return FocusTools.GetProxyFocus(attachment);
        }

        public object Find(Predicate<object> match)
        {
            // The predicate sees unwrapped elements (null when nothing is active), but the stored
            // object is returned; FindOfType uses the same order.
            if (match(FocusTools.GetProxyFocus(activeFocus))) { return activeFocus; }
            foreach (var attach in attachments.values) {
                if (match(FocusTools.GetProxyFocus(attach))) { return attach; }
            }
            return null;
        }

        public object FindOfType(Type type)
        {
            if (type == null) { throw new ArgumentNullException("type"); }
            if (activeFocus != null && type.IsInstanceOfType(FocusTools.GetProxyFocus(activeFocus))) {
                return activeFocus;
            }
            foreach (var attach in attachments.values) {
                if (type.IsInstanceOfType(FocusTools.GetProxyFocus(attach))) { return attach; }
            }
            return null;
        }

        public bool Attach(string key, object focus)
        {
            // Attach(key, null) detaches the key when something is active, and returns false when
            // nothing is.
            if (activeFocus == focus) { return false; }

            return ReplaceAttachment(key, focus, true);
        }

        public bool MoveActiveToAttach(string key)
        {
            if (activeFocus == null) { return false; }

            // With notify false, neither the moved object nor a displaced occupant of the key gets
            // callbacks, and clearing the active slot raises no property change.
            var replaced = ReplaceAttachment(key, activeFocus, false);
            if (!replaced) { return false; }

            activeFocus = null;
            return false;
        }

        public bool Detach(string key)
        {
            return ReplaceAttachment(key, null);
        }

        public bool Detach(object focus)
        {
            // Removes the object under every key holding it, then sends LostFocus once.
            if (!RemoveAttachment(focus)) { return false; }

            DoLostFocus(focus);
            return true;
        }

        public bool Focus(object other, bool force = false)
        {
            return DoFocus(other, force);
        }

        public bool Focus(object other, object focusReason)
        {
            // Readable through Reason during the DoFocus callbacks.
            reason = focusReason;
            return DoFocus(other, false);
        }

        public bool Blur(bool force = false)
        {
            // DoFocus(null) clears the active object and drops the attachments, honoring vetoes
            // unless forced.
            if (activeFocus != null) { return DoFocus(null, force); }

            var count = attachments.dictionary.Count;
            if (count < 1) { return false; }

            // Nothing is active here: each distinct attachment gets LostFocus with no rule check,
            // and then all are removed.
            ForEachAttachConcurent(_doLostFocus);
            attachments.dictionary.Clear();

            return true;
        }

        public bool Blur(object blurReason)
        {
            reason = blurReason;

            if (activeFocus != null) { return DoFocus(null, false); }

            var count = attachments.dictionary.Count;
            if (count < 1) { return false; }

            // Here each attachment may veto through CanLoseFocus and stays if it does; the result
            // is true regardless.
            ForEachAttachConcurent(_blurAttachByReson);

            return true;
        }

        // Compound

        public bool BlurWhenFocusOn(object active)
        {
            // Matches either the stored active object or the element a proxy wraps.
            if (activeFocus != active && GetActiveProxy() != active) { return false; }
            return Blur();
        }



        /// <summary>
        /// Returns false with no change when other is already active or a rule vetoes; force skips
        /// only the rule checks. Example: with A active and attachments k1→B and k2→C, Focus(D)
        /// removes both keys, sends LostFocus to A, B and C, raises ActiveFocus, then sends
        /// GotFocus to D.
        /// </summary>
        protected bool DoFocus(object other, bool force)
        {
            // Exit from the scope effect
            if (activeFocus == other) { return Exit(false); } // do nothing!

            // Check scope availability for the next other object
            if (!force && other != null) {
                var otherRule = other as IFocusRule;
                if (otherRule != null && !otherRule.CanGetFocus(this)) { return Exit(false); }
            }

            // Check current object availability
            if (!force && activeFocus != null) {
                var activeRule = activeFocus as IFocusRule;
                if (activeRule != null && !activeRule.CanLoseFocus(this, other)) { return Exit(false); }
            }

            // Attach focus notification
            var awareOther = other as IFocusAware;
            // WillGetFocus runs before the swap, while ActiveFocus still shows the old object.
            if (awareOther != null) { awareOther.WillGetFocus(this); }

            prevFocus = activeFocus;
            activeFocus = other; // MUST contain value other, even if null

            List<string> removeKeys = null;
            HashSet<object> lostSet = null;

            // Move other from attach to active
            // Prepare attach to lost focus
            removeKeys = ListPool<string>.Lazy.Get();
            lostSet = HashSetPool<object>.Lazy.Get();
            lostSet.Add(prevFocus);
            foreach (var attach in attachments.dictionary) {
                if (attach.Value == prevFocus) {
                    // An attachment equal to the previous focus is kept, and that object gets no
                    // LostFocus because it stays attached.
                    lostSet.Remove(prevFocus);
                    continue;
                }
                lostSet.Add(attach.Value);
                // Every other attachment is dropped, other included if it was attached, so that
                // object gets LostFocus before GotFocus.
                removeKeys.Add(attach.Key);
            }

            // Clear attachments
            for (int i = 0, n = removeKeys.Count; i < n; ++i) {
                attachments.dictionary.Remove(removeKeys[i]);
            }
            ListPool<string>.Lazy.Return(removeKeys);

            // Notify lost focus
            foreach (var focusObject in lostSet) {
                // The set gives each object at most one LostFocus, even one attached under several
                // keys.
                DoLostFocus(focusObject);
            }

            // Return prev set back to pool
            HashSetPool<object>.Lazy.Return(lostSet);

            // PrevFocus and Reason are still set here; Exit clears them after GotFocus.
            OnPropertyChanged(ActiveFocusProperty);

            // Notify got focus
            DoGotFocus(other);

            return Exit(true);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Forced, so no IFocusRule can keep the active object through disposal.
            Blur(true);
        }

        /// <summary>
        /// Chooses a Clear, Set or Switch template by whether other is null and whether something
        /// is active, adding a Reason line when focusReason is non-null.
        /// </summary>
        protected virtual string GetFocusMessage(object other, object focusReason, bool force)
        {
            if (other == null) {
                if (focusReason != null) {
                    return string.Format("Clear focus of <b>{0}</b> scope \n<b>Active:</b> {1} \n<b>Reason:</b> {2}", name, activeFocus, reason);
                }

                return string.Format("Clear focus of <b>{0}</b> scope \n<b>Active:</b> {1}", name, activeFocus);
            }

            if (activeFocus == null) {
                if (focusReason != null) {
                    return string.Format("Set focus of <b>{0}</b> scope \n<b>Next:</b> {1} \n<b>Reason:</b> {2}", name, other, reason);
                }

                return string.Format("Set focus of <b>{0}</b> scope \n<b>Next:</b> {1}", name, other);
            }

            if (focusReason == null) {
                return string.Format("Switch focus of <b>{0}</b> scope \n<b>Active:</b> {1} \n<b>Next:</b> {2}", name, activeFocus, other);
            }

            return string.Format("Switch focus of <b>{0}</b> scope \n<b>Active:</b> {1} \n<b>Next:</b> {2} \n<b>Reason:</b> {3}",
                                 name, activeFocus, other, reason);
        }

        protected bool Exit(bool value)
        {
            ClearTemporary();
            return value;
        }

        protected virtual void ClearTemporary()
        {
            reason = null;
            prevFocus = null;
            attachmentKey = null;
        }

        public override string ToString()
        {
            return "<b>FocusScope</b> Name: " + name + " Focus: " + activeFocus + " Reason: " + reason;
        }

        protected void DoGotFocus(object focus)
        {
            if (focus == null) { return; }
            // Only IFocusReceiver objects are told, as stored and not unwrapped; null is ignored.
            var focusAware = focus as IFocusReceiver;
            if (focusAware != null) { focusAware.GotFocus(this); }
        }

        protected void DoLostFocus(object focus)
        {
            if (focus == null) { return; }
            var focusAware = focus as IFocusReceiver;
            if (focusAware != null) { focusAware.LostFocus(this); }
        }

        protected bool BlurAttachByReason(string key, object attachment)
        {
            // Visible as AttachmentKey during the callbacks, and reset on both exits.
            attachmentKey = key;

            // The stored object is asked first and its unwrapped element second; other is null
            // because nothing replaces it.
            var rule = attachment as IFocusRule ?? FocusTools.GetProxyFocus(attachment) as IFocusRule;
            if (rule != null && !rule.CanLoseFocus(this, null)) {
                attachmentKey = null;
                return false;
            }

            var receiver = attachment as IFocusReceiver ?? FocusTools.GetProxyFocus(attachment) as IFocusReceiver;
            if (receiver != null) {
                receiver.LostFocus(this);
            }
            attachmentKey = null;
            attachments.dictionary.Remove(key);

            return true;
        }

        protected void ForEachAttach(Action<object> action)
        {
            // Iterates the live values, so action must not change attachments.
            foreach (var attach in attachments.values) {
                action(attach);
            }
        }

        protected void ForEachAttachConcurent(Action<object> action)
        {
            // A pooled snapshot lets action change attachments; an object stored under several
            // keys is visited once.
            var attachClone = HashSetPool<object>.Lazy.Get();
            foreach (var attach in attachments.values) {
                attachClone.Add(attach);
            }

            foreach (var attach in attachClone) {
                action(attach);
            }
            HashSetPool<object>.Lazy.Return(attachClone);
        }

        protected void ForEachAttachConcurent(Action<string, object> action)
        {
            var keys = ListPool<string>.Lazy.Get();
            var values = ListPool<object>.Lazy.Get();

            // keys[i] pairs with values[i] by position, so both snapshots must enumerate in the
            // same order.
            keys.AddRange(attachments.keys);
            values.AddRange(attachments.values);

            for (int i = 0, n = keys.Count; i < n; ++i) {
                action(keys[i], values[i]);
            }

            ListPool<string>.Lazy.Return(keys);
            ListPool<object>.Lazy.Return(values);
        }

        protected bool RemoveAttachment(object value)
        {
            var keys = ListPool<string>.Lazy.Get();
            // Keys are removed in a second pass so the dictionary isn't changed while it is
            // enumerated.
            foreach (var attach in attachments.dictionary) {
                if (value == attach.Value) {
                    keys.Add(attach.Key);
                }
            }

            for (int i = 0, n = keys.Count; i < n; ++i) {
                attachments.dictionary.Remove(keys[i]);
            }
            ListPool<string>.Lazy.Return(keys);
            return true;
        }

        /// <summary>
        /// Sets key to other, or removes it when other is null. For example, a key holding A given
        /// B sends LostFocus to A and GotFocus to B and returns true. notify false silences adding
        /// and replacing, but removal always sends LostFocus. The old occupant is in PrevFocus
        /// during callbacks.
        /// </summary>
        protected bool ReplaceAttachment(string key, object other, bool notify = true)
        {
            // Temporary assignment
            attachmentKey = key;

            // Check for remove key from attachments
            if (!attachments.dictionary.TryGetValue(key, out prevFocus)) {
                if (other == null) {
                    return Exit(false);
                }
                attachments.dictionary[key] = other;
                if (notify) { DoGotFocus(other); }
                return Exit(true);
            }

            // Check for replace attached object
            if (other == prevFocus) { return Exit(false); }

            if (other == null) {
                attachments.dictionary.Remove(key);
                DoLostFocus(prevFocus);
            } else {
                attachments.dictionary[key] = other;
                if (notify) {
                    DoLostFocus(prevFocus);
                    DoGotFocus(other);
                }
            }

            return Exit(true);
        }
    }
}
