/*
 * Lets the player drag a piece along a path of colliders by sliding it along its local z axis and
 * turning it around local z. Each move is kept only if a short raycast still touches the path and
 * the piece ended closer to the pointer on screen. The drag handlers toggle FollowPointer and keep
 * the latest pointer event. Update then moves the piece from that event every frame and checks
 * whether RaycastFrom has reached Target. Sound events play while the distance between SnippetFrom
 * and SnippetTo changes and stop when it holds.
 */
namespace Quadanor.Riddlord.Interactions
{
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class LabyrinthSnippetBehaviour : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public Vector2 SnippetSpeedConstraint = Vector2.one;
        public Vector2 SnippetMovementSpeed = Vector2.one;
        public UnityEvent OnSolved;
        public UnityEvent OnPlaySound;
        public UnityEvent OnStopSound;
        public LayerMask PathLayer;
        public Camera MainCamera;
        public bool FollowPointer;
        public Transform RaycastFrom;
        public Transform RaycastTo;
        public Transform ParentPathUpper;
        public Transform ParentPathLower;
        public Transform Target;
        public int RaycastSteps = 10;
        public float TargetDistanceThreshold = 0.1f;
        public bool ReduceStuck;
        public Transform SnippetFrom;
        public Transform SnippetTo;
        /// <summary>
        /// Distance between SnippetFrom and SnippetTo, written by IsInDestination and compared with
        /// prevTargetDistance to drive the sound events.
        /// </summary>
        public float TargetDistance;
        private float prevTargetDistance;
        private Transform m_transform;

        private Vector3 previousPosition;
        private Vector3 previousRotation;

        [SerializeField]
        private PointerEventData currentEventData;

        /// <summary>
        /// Layer the piece was last reparented for; it starts at 0, so the first hit on any
        /// non-zero layer counts as a switch.
        /// </summary>
        private int currentLayer;

        private void Awake()
        {
            m_transform = GetComponent<Transform>();
        }

        private void Update()
        {
            if (FollowPointer)
            {
                MoveSnippet(currentEventData);

                if (IsInDestination())
                {
                    if (OnSolved != null)
                    {
                        OnSolved.Invoke();
                    }

                    // Removes only this component, so the solved piece stays where it is and stops
                    // reacting to drags.
                    Destroy(this);
                }
            }

            // Runs every frame, even when not dragging. TargetDistance only changes while
            // following, so after a release the next frame invokes OnStopSound.
            if (Mathf.Abs(TargetDistance - prevTargetDistance) > 0.001)
            {
                OnPlaySound.Invoke();
                prevTargetDistance = TargetDistance;
            }
            else
            {
                OnStopSound.Invoke();
            }

            prevTargetDistance = TargetDistance;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            FollowPointer = true;
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Only the latest event is kept, and Update keeps steering toward its position every
            // frame while FollowPointer holds.
            currentEventData = eventData;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            FollowPointer = false;
        }

        private void MoveSnippet(PointerEventData eventData)
        {
            if (eventData == null)
            {
                return;
            }

            var screenSnippetPos = (Vector2)MainCamera.WorldToScreenPoint(RaycastFrom.position);
            var prevDist = Vector2.Distance(eventData.position,
                screenSnippetPos);
            var currDist = 0f;
            var direction = (eventData.position - screenSnippetPos).normalized * Time.deltaTime;
            previousPosition = m_transform.localPosition;
            previousRotation = m_transform.localEulerAngles;
            bool hit = false;
            bool switchHit = false;

            if (Mathf.Abs(direction.y) > 0.0f)
            {
                var expDir = 1f;

                // Sub-steps shrink by half, with expDir running 1, 0.5, 0.25. Each try sets z to
                // previousPosition.z plus the scaled offset, clamped in size to
                // SnippetSpeedConstraint.y, so an unclamped offset d is tried as d, d/2, d/4. The
                // loop stops at the second sub-step whose ray hits the path.
                for (int i = 0; i < RaycastSteps; i++)
                {
                    var mouseSpeed = direction.y * expDir * Time.deltaTime * SnippetMovementSpeed.y;
                    mouseSpeed = Mathf.Sign(mouseSpeed) * Mathf.Clamp(Mathf.Abs(mouseSpeed), 0.0f, SnippetSpeedConstraint.y);

                    var locPos = m_transform.localPosition;
                    locPos.z = previousPosition.z + mouseSpeed;
                    m_transform.localPosition = locPos;

                    RaycastHit hitObject;
                    hit = Physics.Raycast(RaycastFrom.position, (RaycastTo.position - RaycastFrom.position).normalized,
                        out hitObject, 0.1f, PathLayer);

                    if (hit && switchHit)
                    {
                        // A hit on a new layer reparents the piece and returns at once, which
                        // keeps the move and skips both the undo check and the rotation pass for
                        // this frame.
                        var switchedParents = SwitchParent(hitObject.transform.gameObject.layer);
                        if (switchedParents)
                        {
                            return;
                        }
                        break;
                    }

                    if (hit)
                    {
                        switchHit = true;
                    }

                    expDir /= 2;
                }

                currDist = Vector2.Distance(MainCamera.WorldToScreenPoint(RaycastFrom.position), eventData.position);

                // The move is undone when the pointer ended farther away or the last try left the
                // ray off the path.
                if (currDist > prevDist || !hit)
                {
                    m_transform.localPosition = previousPosition;
                }
            }

            hit = false;
            switchHit = false;

            if (Mathf.Abs(direction.x) > 0.0f)
            {
                var expDir = 1f;

                // Unlike the slide, each sub-step adds to the current angle, so offsets a, a/2,
                // a/4 total 1.75a. Pointer x is negated, so movement to the right turns toward
                // negative z.
                for (int i = 0; i < RaycastSteps; i++)
                {
                    var mouseSpeed = -direction.x * expDir * Time.deltaTime * SnippetMovementSpeed.x;
                    mouseSpeed = Mathf.Sign(mouseSpeed) * Mathf.Clamp(Mathf.Abs(mouseSpeed), 0.0f, SnippetSpeedConstraint.x);

                    Vector3 euler = m_transform.localEulerAngles;
                    euler.z += mouseSpeed;
                    m_transform.localEulerAngles = euler;

                    hit = Physics.Raycast(RaycastFrom.position, (RaycastTo.position - RaycastFrom.position).normalized,
                        0.1f, PathLayer);

                    if (hit && switchHit)
                    {
                        break;
                    }

                    if (hit)
                    {
                        switchHit = true;
                    }

                    expDir /= 2;
                }

                currDist = Vector2.Distance(MainCamera.WorldToScreenPoint(RaycastFrom.position), eventData.position);

                if (currDist > prevDist || !hit)
                {
                    m_transform.localEulerAngles = previousRotation;
                }
            }
        }

        private bool SwitchParent(int layer)
        {
            // Any differing layer returns true. Layers other than 8 and 9 are recorded without
            // reparenting, and SetParent keeps the world pose.
            if (layer != currentLayer)
            {
                switch (layer)
                {
                    case 8:
                        m_transform.SetParent(ParentPathUpper, true);
                        break;
                    case 9:
                        m_transform.SetParent(ParentPathLower, true);
                        break;
                }

                currentLayer = layer;
                return true;
            }

            return false;
        }

        private bool IsInDestination()
        {
            // Updated here as a side effect, so that Update's sound check sees the current value.
            TargetDistance = Vector3.Distance(SnippetFrom.position, SnippetTo.position);
            var distance = Vector3.Distance(RaycastFrom.position, Target.position);

            return distance <= TargetDistanceThreshold;
        }
    }
}
