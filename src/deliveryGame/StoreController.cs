using UnityEngine;

namespace deliveryGame
{
    /// <summary>
    /// The delivery game's store: the game speed that the moving parts scale with.
    /// </summary>
    public class StoreController : MonoBehaviour
    {
        public static StoreController Instance { get; private set; }
        public float m_gameSpeed = 1f;

        private void Awake()
        {
            Instance = this;
        }
    }
}
