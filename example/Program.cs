namespace Quadanor.Example
{
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    using Quadanor.Core.Social;
    using Quadanor.Core.WebServices;
    using Quadanor.Riddlord.Interactions;

    /// <summary>
    /// The start: plays the engine's part for the game's scripts.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // The scene's web settings.
            WebEnvironment.Instance.Region = "eu-central-1";
            WebEnvironment.Instance.AmazonIdentityPool = "eu-central-1:6f1c2b8e-4d7a-4e1f-9a3b-2c5d8e7f0a14";
            WebEnvironment.Instance.CdnUrl = "quadanor-cdn";

            SocialManager.Instance.Initialize(() => Debug.Log("Socials are initialized"), SocialManager.Socials.AMAZON);
            Debug.Log(AmazonUtility.GetPreSignedURL("riddlord/labyrinth.png"));

            int frames = Drag(BuildLabyrinth(), new Vector2(0f, 200f), 1000);
            Debug.Log($"Frames played: {frames}");
        }

        /// <summary>
        /// Builds the labyrinth as its scene holds it: a camera, a path along z on layer 8, the snippet at
        /// the path's start and the target at its far end.
        /// </summary>
        public static LabyrinthSnippetBehaviour BuildLabyrinth()
        {
            GameObject path = Place("PathUpper", null, new Vector3(2f, 0f, 0f)).gameObject;
            path.layer = 8;
            BoxCollider collider = path.AddComponent<BoxCollider>();
            collider.center = new Vector3(0f, 0f, 5f);
            collider.size = new Vector3(0.4f, 1f, 10f);

            var snippet = Place("Snippet", null, new Vector3(2f, 0f, 0.5f)).gameObject.AddComponent<LabyrinthSnippetBehaviour>();
            snippet.MainCamera = Place("MainCamera", null, new Vector3(0f, 0f, -10f)).gameObject.AddComponent<Camera>();
            snippet.RaycastFrom = Place("RaycastFrom", snippet.transform, new Vector3(0f, 0.55f, 0f));
            snippet.RaycastTo = Place("RaycastTo", snippet.transform, new Vector3(0f, 0.45f, 0f));
            snippet.ParentPathUpper = path.transform;
            snippet.ParentPathLower = Place("PathLower", null, new Vector3());
            snippet.Target = Place("Target", null, new Vector3(2f, 0.55f, 9.5f));
            snippet.SnippetFrom = snippet.transform;
            snippet.SnippetTo = snippet.Target;
            snippet.PathLayer = (1 << 8) | (1 << 9);
            snippet.SnippetMovementSpeed = new Vector2(3600f, 360f);
            snippet.TargetDistanceThreshold = 0.1f;

            // The events, as Unity's serializer would assign them.
            snippet.OnSolved = new UnityEvent();
            snippet.OnSolved.AddListener(() => Debug.Log("Labyrinth solved"));
            snippet.OnPlaySound = new UnityEvent();
            snippet.OnStopSound = new UnityEvent();
            return snippet;
        }

        /// <summary>
        /// Drags the snippet with the pointer held at the offset from RaycastFrom on screen, a frame at a
        /// time, until the snippet is solved or the frames run out.
        /// </summary>
        /// <returns>The frames played.</returns>
        public static int Drag(LabyrinthSnippetBehaviour snippet, Vector2 pointerOffset, int maxFrames)
        {
            var pointer = new PointerEventData
            {
                position = (Vector2)snippet.MainCamera.WorldToScreenPoint(snippet.RaycastFrom.position) + pointerOffset
            };
            snippet.OnBeginDrag(pointer);
            snippet.OnDrag(pointer);

            int frames = 0;
            while (frames < maxFrames && snippet.GetComponent<LabyrinthSnippetBehaviour>() != null)
            {
                snippet.gameObject.SendMessage("Update");
                frames++;
            }

            return frames;
        }

        private static Transform Place(string name, Transform parent, Vector3 localPosition)
        {
            Transform transform = new GameObject(name).transform;
            transform.SetParent(parent, false);
            transform.localPosition = localPosition;
            return transform;
        }
    }
}
