/*
 * Builds the example's labyrinth anew for each test and counts how often its three events fire,
 * through listeners added next to the one BuildLabyrinth already adds. Each test then drives the
 * snippet with Program.Drag or direct SendMessage("Update") calls and checks its place, turn and
 * the counts. xUnit makes a new instance of the class for each test, so every test starts with
 * counters at zero. Dispose removes the scene again, because the stub's world and Physics.Raycast
 * are shared by the whole process, and a path left behind by one test would still be hit in the
 * next.
 */
namespace Quadanor.Tests
{
    using System;

    using UnityEngine;

    using Xunit;

    using Quadanor.Example;
    using Quadanor.Riddlord.Interactions;

    using Object = UnityEngine.Object;

    /// <summary>
    /// The labyrinth scene of the example, built for each test and destroyed after it.
    /// </summary>
    public class LabyrinthTests : IDisposable
    {
        /// <summary>
        /// A field initializer runs before the constructor body, so the snippet and its events
        /// exist by the time the listeners are added.
        /// </summary>
        private readonly LabyrinthSnippetBehaviour m_snippet = Program.BuildLabyrinth();
        private int m_solved;
        private int m_played;
        private int m_stopped;

        public LabyrinthTests()
        {
            m_snippet.OnSolved.AddListener(() => m_solved++);
            m_snippet.OnPlaySound.AddListener(() => m_played++);
            m_snippet.OnStopSound.AddListener(() => m_stopped++);
        }

        public void Dispose()
        {
            // Destroying a game object in the stub also removes its children, so RaycastFrom and
            // RaycastTo go with the snippet. A root already removed as another root's child is
            // simply not found again in the world list.
            foreach (Transform root in new[] { m_snippet.MainCamera.transform, m_snippet.ParentPathUpper,
                m_snippet.ParentPathLower, m_snippet.Target, m_snippet.transform })
            {
                Object.Destroy(root.gameObject);
            }
        }

        [Fact]
        public void DraggingUpSlidesItAlongThePathToTheTarget()
        {
            // On the stub camera's scale of a hundred pixels a unit, the pointer sits 2 units
            // above RaycastFrom on screen, and the drag gets up to 1000 frames.
            Program.Drag(m_snippet, new Vector2(0f, 200f), 1000);

            Assert.Equal(1, m_solved);
            // A null here is also the condition that ends Drag's loop before its frame limit.
            Assert.Null(m_snippet.GetComponent<LabyrinthSnippetBehaviour>());
            Assert.Same(m_snippet.ParentPathUpper, m_snippet.transform.parent);
            Assert.InRange(Vector3.Distance(m_snippet.RaycastFrom.position, m_snippet.Target.position),
                0f, m_snippet.TargetDistanceThreshold);
            Assert.True(m_played > 0);
        }

        [Fact]
        public void AfterTheDragOrWithoutItsPathItStays()
        {
            Vector3 start = m_snippet.transform.position;
            // With 0 frames, Drag only calls OnBeginDrag and OnDrag, so no Update runs before the
            // drag is ended with null event data.
            Program.Drag(m_snippet, new Vector2(0f, 200f), 0);
            m_snippet.OnEndDrag(null);
            for (int i = 0; i < 10; i++)
            {
                m_snippet.gameObject.SendMessage("Update");
            }

            Assert.Equal(start, m_snippet.transform.position);
            // The test expects OnStopSound once for each of the ten Updates after the drag ended,
            // and no movement.
            Assert.Equal(10, m_stopped);

            // Without this collider, nothing on the PathLayer layers is left for the snippet's ray
            // to meet: the lower path never had a collider.
            Object.Destroy(m_snippet.ParentPathUpper.GetComponent<BoxCollider>());
            Program.Drag(m_snippet, new Vector2(0f, 200f), 10);

            Assert.Equal(start, m_snippet.transform.position);
            Assert.True(m_stopped > 10);
            Assert.Equal(0, m_solved);
        }

        [Fact]
        public void DraggingSidewaysTurnsItTowardsThePointerUpToThePathsEdge()
        {
            // The pointer sits 5 units to the right of RaycastFrom on the stub camera, and the
            // drag gets 100 frames.
            Program.Drag(m_snippet, new Vector2(500f, 0f), 100);

            // Turned clockwise, so RaycastFrom moves right; its 0.1-long ray, from 0.55 above the turning
            // axis, meets the path's side (0.2 off the axis) no further than asin(0.2 / 0.45) = 26.4 degrees.
            Assert.InRange(m_snippet.transform.localEulerAngles.z, -26.4f, -15f);
            // This checks that the snippet's ray from RaycastFrom towards RaycastTo, 0.1 long,
            // still meets the path after turning.
            Assert.True(Physics.Raycast(m_snippet.RaycastFrom.position,
                (m_snippet.RaycastTo.position - m_snippet.RaycastFrom.position).normalized, 0.1f, m_snippet.PathLayer));
        }
    }
}
