/*
 * Moves an obstacle image leftward every frame at a speed scaled by the store's game speed, places
 * it in one of three lanes, and removes it when it touches a Conveyor-tagged object. The sprite
 * comes from Delivery's blocker list, and the lane sets both a vertical offset and the Canvas
 * sorting order.
 */
using UnityEngine;
using UnityEngine.UI;

namespace deliveryGame
{
    public class Blocker : MonoBehaviour
    {
        private Image m_image;
        public LANE_ID m_laneID;
        public enum LANE_ID
        {
            BOTTOM_LANE, MID_LANE, TOP_LANE
        }
        /// <summary>
        /// World units per second at game speed 1; at 60 frames per second that is about 0.073
        /// units a frame.
        /// </summary>
        private float m_fFactorSpeed = 4.4f;
        /// <summary>
        /// Local vertical offset of the top and bottom lanes from the middle one.
        /// </summary>
        private float m_fPosyDistance = 170f;

        void Awake()
        {
            m_image = GetComponent<Image>();
        }

        void Start()
        {

        }

        void Update()
        {
            // Only x changes; the two-argument Vector3 constructor sets z to 0.
            transform.position = new Vector3(
                transform.position.x - Time.deltaTime * m_fFactorSpeed * StoreController.Instance.m_gameSpeed,
                transform.position.y);
        }
        private void FixedUpdate()
        {
        }

        internal void SetRandomSprite()
        {
            // Requires a non-empty blocker list; Range(0, Count) returns 0 to Count - 1.
            int randomIndex = Random.Range(0, Delivery.Instance.m_blockerList.Count);
            m_image.sprite = Delivery.Instance.m_blockerList[randomIndex].m_componentSprite;
        }
        private void OnTriggerEnter2D(Collider2D collision)
        {
            // Both trigger and solid contacts with a Conveyor destroy the blocker.
            if (collision.CompareTag("Conveyor"))
            {
                Destroy(gameObject);
            }
        }
        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision.gameObject.CompareTag("Conveyor"))
            {
                Destroy(gameObject);
            }
        }
        public void SetRandomLane()
        {
            // Integer Range(0, 3) yields 0, 1 or 2 with equal chance, so the default case is never
            // taken.
            switch (Random.Range(0, 3))
            {
                case 2:
                    //lane 1 vi tri top
                    SetLane(LANE_ID.TOP_LANE);
                    break;
                case 1:
                    //lane 2 vi tri mid
                    SetLane(LANE_ID.MID_LANE);
                    break;
                case 0:
                    //lane 3 vi tri bot
                    SetLane(LANE_ID.BOTTOM_LANE);
                    break;
                default:
                    break;
            }
            //Doi vi tri tren Trục OY
            if (m_laneID == LANE_ID.TOP_LANE)
            {
                // The object is taken to start on the middle lane: top moves it up 170, bottom
                // moves it down 170, and middle leaves y alone. Calling this twice applies the
                // offset again.
                transform.localPosition = new Vector3(
                    transform.localPosition.x,
                    transform.localPosition.y + m_fPosyDistance,
                    transform.localPosition.z
                    );
                SetLane(LANE_ID.TOP_LANE);
            }
            else if (m_laneID == LANE_ID.BOTTOM_LANE)
            {
                transform.localPosition = new Vector3(
                    transform.localPosition.x,
                    transform.localPosition.y - m_fPosyDistance,
                    transform.localPosition.z
                    );
                SetLane(LANE_ID.BOTTOM_LANE);
            }

        }
        /// <summary>
        /// Lower lanes get higher sorting orders, so a bottom blocker (6) draws over mid (5) and
        /// top (4); a Canvas must be on the same object.
        /// </summary>
        private void SetLane(LANE_ID laneID)
        {
            m_laneID = laneID;
            int sortOrder = 4;
            switch (laneID)
            {
                case LANE_ID.BOTTOM_LANE:
                    sortOrder = 6;
                    break;
                case LANE_ID.MID_LANE:
                    sortOrder = 5;
                    break;
                case LANE_ID.TOP_LANE:
                    sortOrder = 4;
                    break;
            }
            transform.GetComponent<Canvas>().sortingOrder = sortOrder;
        }
    }
}
