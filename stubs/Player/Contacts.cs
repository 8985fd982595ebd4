// Stand-in for what the 2D physics engine reports when two objects touch (there is no simulation):
// the trigger or collision enter messages, sent to both sides.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityStub
{
    public static class Physics
    {
        /// <summary>Sends what Unity sends when a and b start touching: OnTriggerEnter2D(other collider)
        /// when either collider is a trigger, else OnCollisionEnter2D(Collision2D of the other side),
        /// to the MonoBehaviours (disabled ones too, as Unity does) of each collider's object and of its
        /// rigidbody's object. Returns what went out; throws if an object has no 2D collider.</summary>
        public static string Collide(GameObject a, GameObject b)
        {
            var ca = ColliderOf(a);
            var cb = ColliderOf(b);
            if (!ca.isActiveAndEnabled || !cb.isActiveAndEnabled)
                return "no contact: " + (!ca.isActiveAndEnabled ? a.name : b.name) + "'s collider is inactive or disabled";
            bool trigger = ca.isTrigger || cb.isTrigger;
            string message = trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D";
            object ForA() => trigger ? cb : new Collision2D { collider = cb, otherCollider = ca };
            object ForB() => trigger ? ca : new Collision2D { collider = ca, otherCollider = cb };
            // Both sides' receivers are found before either message runs (a handler may destroy its object).
            var ra = Receivers(ca);
            var rb = Receivers(cb);
            string sa = Send(ra, message, ForA()), sb = Send(rb, message, ForB());
            return message + ": " + a.name + " <- " + b.name + " [" + sa + "], " + b.name + " <- " + a.name + " [" + sb + "]";
        }

        static Collider2D ColliderOf(GameObject go)
        {
            if (go == null) throw new ArgumentNullException(nameof(go));
            return go.GetComponents<Collider2D>().FirstOrDefault(c => c.enabled) ?? go.GetComponent<Collider2D>()
                ?? throw new InvalidOperationException(go.name + " has no 2D collider");
        }

        static List<MonoBehaviour> Receivers(Collider2D c)
        {
            var list = c.gameObject.GetComponents<MonoBehaviour>().ToList();
            var rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != c.gameObject) list.AddRange(rb.gameObject.GetComponents<MonoBehaviour>());
            return list;
        }

        static string Send(List<MonoBehaviour> receivers, string message, object arg)
        {
            var got = new List<string>();
            foreach (var mb in receivers)
            {
                if (mb == null || Messages.Find(mb.GetType(), message) == null) continue;
                got.Add(mb.GetType().Name);
                Messages.Call(mb, message, arg);
            }
            return got.Count == 0 ? "no receiver" : string.Join(", ", got);
        }
    }
}
