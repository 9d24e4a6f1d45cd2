using System;
using System.Collections.Generic;
using UnityEngine;

namespace UpdateManager {
    /// <summary>
    /// The engine calls its Update each frame and its OnGUI each GUI pass; it calls on every method
    /// subscribed for that kind of update.
    /// </summary>
    public class UpdateCaller : MonoBehaviour {
        private static readonly Dictionary<UpdateType, List<Action>> subscribers = new Dictionary<UpdateType, List<Action>> {
            { UpdateType.GameUnpaused, new List<Action>() },
            { UpdateType.OnGui, new List<Action>() }
        };

        internal static void Add(UpdateType type, Action method) {
            subscribers[type].Add(method);
        }

        internal static void Remove(UpdateType type, Action method) {
            subscribers[type].Remove(method);
        }

        private void Update() {
            Raise(UpdateType.GameUnpaused);
        }

        private void OnGUI() {
            Raise(UpdateType.OnGui);
        }

        // Calls a copy of the list, so a method may unsubscribe during the pass.
        private static void Raise(UpdateType type) {
            foreach (Action method in subscribers[type].ToArray()) {
                method();
            }
        }
    }
}
