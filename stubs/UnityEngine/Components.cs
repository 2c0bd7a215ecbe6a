// Stand-in for UnityEngine's built-in components and assets: a small box physics (gravity, ground
// contacts, triggers, sphere casts), Animator, Camera, AudioSource, CanvasGroup, Renderer and
// Material, Sprite, WebCamTexture (devices are what the host lists), and the AudioMixer. Nothing is
// rendered and no sound is played.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }

        /// <summary>
        /// Velocity changes at once here, while Unity applies added forces during the next physics
        /// step. Force mode divides by mass and scales by fixedDeltaTime, so 10 on mass 2 at 0.02
        /// adds 0.1.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            velocity += mode switch
            {
                ForceMode.Impulse => force / mass,
                ForceMode.VelocityChange => force,
                ForceMode.Acceleration => force * Time.fixedDeltaTime,
                _ => force / mass * Time.fixedDeltaTime,
            };
        }
    }

    public class Collider : Component
    {
        public bool isTrigger { get; set; }
        /// <summary>Axis-aligned box size around the object's position (rotation is not applied).</summary>
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
        internal Vector3 Min => transform.position + center - size / 2;
        internal Vector3 Max => transform.position + center + size / 2;
    }

    public class BoxCollider : Collider { }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit
    {
        public float distance { get; set; }
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        static readonly HashSet<(Collider, Collider)> triggers = new HashSet<(Collider, Collider)>();
        static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        static IEnumerable<Collider> Colliders => EngineHost.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Collider>());

        internal static void Forget(Component c)
        {
            triggers.RemoveWhere(p => p.Item1 == null || p.Item2 == null);
            contacts.RemoveWhere(p => p.Item1 == null || p.Item2 == null);
        }

        /// <summary>One fixed step: gravity and velocity, landing on solid boxes, and trigger / collision messages.</summary>
        internal static void Simulate(float dt)
        {
            List<Collider> all = Colliders.ToList();
            var touching = new HashSet<(Collider, Collider)>();
            var inside = new HashSet<(Collider, Collider)>();
            foreach (Rigidbody rb in EngineHost.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody>()).Where(r => r != null))
            {
                if (!rb.isKinematic)
                {
                    // Every non-kinematic body falls, because this stub has no useGravity switch.
                    rb.velocity += gravity * dt;
                    rb.transform.position += rb.velocity * dt;
                }
                foreach (Collider own in rb.GetComponents<Collider>())
                    foreach (Collider other in all.Where(c => c.gameObject != rb.gameObject && Overlap(own, c)))
                    {
                        if (own.isTrigger || other.isTrigger) inside.Add((own, other));
                        else if (!rb.isKinematic)
                        {
                            // Unlike PhysX, only landing is resolved. A falling box whose bottom
                            // lies no more than 0.5 below the other's top is lifted onto it, so a
                            // bottom at 9.7 against a top at 10 gives a 0.3 lift. Sideways or
                            // deeper overlaps stay overlapping.
                            if (rb.velocity.y <= 0 && own.Min.y >= other.Max.y - 0.5f)
                            {
                                rb.transform.position += new Vector3(0, other.Max.y - own.Min.y, 0);
                                rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
                            }
                            touching.Add((own, other));
                        }
                    }
            }
            Dispatch(triggers, inside, "OnTriggerEnter", "OnTriggerStay", "OnTriggerExit", c => c);
            Dispatch(contacts, touching, "OnCollisionEnter", "OnCollisionStay", "OnCollisionExit", c => new Collision { collider = c });
        }

        static void Dispatch(HashSet<(Collider, Collider)> before, HashSet<(Collider, Collider)> now, string enter, string stay, string exit, Func<Collider, object> arg)
        {
            foreach (var (a, b) in now)
                Both(a, b, before.Contains((a, b)) ? stay : enter, arg);
            foreach (var (a, b) in before.Where(p => !now.Contains(p)).ToList())
                if (a != null && b != null) Both(a, b, exit, arg);
            before.Clear();
            before.UnionWith(now);
        }

        static void Both(Collider a, Collider b, string message, Func<Collider, object> arg)
        {
            EngineHost.SendToObject(a.gameObject, message, arg(b));
            EngineHost.SendToObject(b.gameObject, message, arg(a));
        }

        static bool Overlap(Collider a, Collider b)
        {
            Vector3 aMin = a.Min, aMax = a.Max, bMin = b.Min, bMax = b.Max;
            const float e = 0.001f;
            return aMin.x <= bMax.x + e && aMax.x >= bMin.x - e && aMin.y <= bMax.y + e && aMax.y >= bMin.y - e && aMin.z <= bMax.z + e && aMax.z >= bMin.z - e;
        }

        /// <summary>Casts a sphere against the solid boxes on the given layers (each box grown by the radius).</summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            float best = float.MaxValue;
            // Triggers are always skipped, while Unity hits them by default through
            // queriesHitTriggers.
            foreach (Collider c in Colliders.Where(c => !c.isTrigger && (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                Vector3 min = c.Min - Vector3.one * radius, max = c.Max + Vector3.one * radius;
                // near starts at 0, so a box already around the origin is hit at distance 0. Unity
                // ignores colliders that the sphere overlaps at the start.
                float near = 0, far = maxDistance;
                bool hit = true;
                for (int axis = 0; axis < 3 && hit; axis++)
                {
                    float o = axis == 0 ? origin.x : axis == 1 ? origin.y : origin.z;
                    float v = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
                    float lo = axis == 0 ? min.x : axis == 1 ? min.y : min.z;
                    float hi = axis == 0 ? max.x : axis == 1 ? max.y : max.z;
                    if (Math.Abs(v) < 1e-8f) { hit = o >= lo && o <= hi; continue; }
                    float t1 = (lo - o) / v, t2 = (hi - o) / v;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                    hit = near <= far;
                }
                if (hit && near < best)
                {
                    best = near;
                    hitInfo = new RaycastHit { distance = near };
                }
            }
            return best != float.MaxValue;
        }
    }

    public class RuntimeAnimatorController : Object { }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public void SetBool(string name, bool value) { }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;
        public void Play() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Texture : Object { }
    public class Sprite : Object { }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
    }

    public class Renderer : Component
    {
        public Material material { get; set; } = new Material();
    }

    public class MeshRenderer : Renderer { }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
    }

    /// <summary>A webcam feed; the devices are the ones the host lists, and no frames are captured.</summary>
    public class WebCamTexture : Texture
    {
        static WebCamDevice[] deviceList = new WebCamDevice[0];
        public static WebCamDevice[] devices => deviceList.ToArray();
        /// <summary>Host: the machine's webcams.</summary>
        public static void SetDevices(params string[] names) => deviceList = names.Select(n => new WebCamDevice { name = n }).ToArray();

        public string deviceName { get; set; }
        public bool isPlaying { get; private set; }
        public WebCamTexture(string deviceName) { this.deviceName = deviceName; }
        public void Play()
        {
            if (!deviceList.Any(d => d.name == deviceName)) throw new InvalidOperationException($"Cannot find webcam device {deviceName}");
            isPlaying = true;
        }
        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Keeps the exposed parameters' values; no audio is mixed.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        /// <summary>
        /// Any name is accepted and true is returned, while Unity returns false for a parameter the
        /// mixer does not expose. GetFloat finds only values set here.
        /// </summary>
        public bool SetFloat(string name, float value) { parameters[name] = value; return true; }
        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }
}
