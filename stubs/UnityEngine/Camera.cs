// Stand-in for UnityEngine.Camera: an orthographic mapping between screen pixels and the world around the camera.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> all = new List<Camera>();

        public Camera() { all.Add(this); }

        /// <summary>The first enabled, active scene camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                all.RemoveAll(c => c.m_Destroyed);
                foreach (var c in all)
                    if (c.m_GameObject != null && !c.m_GameObject.IsAsset && c.enabled && c.m_GameObject.activeInHierarchy && c.m_GameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;

        float HalfWidth => orthographicSize * Screen.width / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var local = new Vector3((position.x / Screen.width * 2f - 1f) * HalfWidth, (position.y / Screen.height * 2f - 1f) * orthographicSize, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((local.x / HalfWidth + 1f) / 2f * Screen.width, (local.y / orthographicSize + 1f) / 2f * Screen.height, local.z);
        }

        public Ray ScreenPointToRay(Vector3 pos) => new Ray(ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0f)), transform.forward);
    }
}
