using System;
using System.Collections.Generic;

namespace UpdateManager {
    /// <summary>
    /// An object whose methods UpdateCaller calls. It is subscribed as soon as it is built.
    /// </summary>
    public abstract class UpdatableObject {
        private readonly List<KeyValuePair<UpdateType, Action>> subscriptions = new List<KeyValuePair<UpdateType, Action>>();

        protected UpdatableObject() {
            Subscribe();
        }

        protected abstract void Subscribe();

        protected void SubscribeSingle(UpdateType type, Action method) {
            UpdateCaller.Add(type, method);
            subscriptions.Add(new KeyValuePair<UpdateType, Action>(type, method));
        }

        protected void UnsubscribeSingle(UpdateType type, Action method) {
            UpdateCaller.Remove(type, method);
            subscriptions.Remove(new KeyValuePair<UpdateType, Action>(type, method));
        }

        /// <summary>
        /// Removes every method this object subscribed.
        /// </summary>
        public virtual void Unsubscribe() {
            foreach (KeyValuePair<UpdateType, Action> subscription in subscriptions) {
                UpdateCaller.Remove(subscription.Key, subscription.Value);
            }
            subscriptions.Clear();
        }
    }
}
