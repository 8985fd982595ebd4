using System;
using System.Collections.Generic;
using UnityEngine;

namespace deliveryGame
{
    /// <summary>
    /// A sprite of the delivery game's parts, e.g. a blocker's look.
    /// </summary>
    [Serializable]
    public class ComponentData
    {
        public Sprite m_componentSprite;
    }

    /// <summary>
    /// The delivery game's state: whether the game is done, and the blockers' looks.
    /// </summary>
    public class Delivery : MonoBehaviour
    {
        public static Delivery Instance { get; private set; }
        public bool m_bIsGameDone;
        public List<ComponentData> m_blockerList = new List<ComponentData>();

        private void Awake()
        {
            Instance = this;
        }
    }
}
