// Stand-in for UnityEngine.Rigidbody, ConstantForce, ForceMode and RigidbodyConstraints: bodies move under gravity,
// forces and drag in FixedUpdate (with the constraints applied); there is no collision solving.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        [NonSerialized] public Vector3 velocity;
        [NonSerialized] public Vector3 angularVelocity;
        [NonSerialized] Vector3 m_Force, m_Torque;
        /// <summary>
        /// Nothing in this stub sets this true, so bodies never fall asleep, unlike Unity, where a
        /// slow body sleeps until woken.
        /// </summary>
        [NonSerialized] bool m_Sleeping;

        public bool freezeRotation
        {
            get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
            set { constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation; }
        }

        // Force and Acceleration act over the next step; Impulse and VelocityChange change the velocity at once.
        static Vector3 Apply(ref Vector3 accumulated, Vector3 value, ForceMode mode, float mass)
        {
            switch (mode)
            {
                case ForceMode.Force: accumulated += value / mass; return Vector3.zero;
                case ForceMode.Acceleration: accumulated += value; return Vector3.zero;
                case ForceMode.Impulse: return value / mass;
                default: return value;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            m_Sleeping = false;
            velocity += Apply(ref m_Force, force, mode, mass);
        }

        /// <summary>
        /// In this stub, torque is divided by mass like a force; Unity divides it by the body's
        /// inertia tensor instead.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            m_Sleeping = false;
            angularVelocity += Apply(ref m_Torque, torque, mode, mass);
        }

        /// <summary>Pushes the body away from the explosion (moved down by upwardsModifier), fading linearly to
        /// nothing at the radius; a radius of 0 pushes at full force at any distance.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            var center = explosionPosition + Vector3.down * upwardsModifier;
            var offset = transform.position - center;
            float distance = offset.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius) return;
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            var dir = distance > 1e-6f ? offset / distance : Vector3.up;
            AddForce(dir * (explosionForce * falloff), mode);
        }

        void FixedUpdate()
        {
            float dt = Time.fixedDeltaTime;
            if (isKinematic || m_Sleeping)
            {
                m_Force = m_Torque = Vector3.zero;
                return;
            }
            if (useGravity) velocity += Physics.gravity * dt;
            velocity += m_Force * dt;
            angularVelocity += m_Torque * dt;
            m_Force = m_Torque = Vector3.zero;
            velocity *= Mathf.Clamp01(1f - drag * dt);
            angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);

            var c = constraints;
            velocity = new Vector3(
                (c & RigidbodyConstraints.FreezePositionX) != 0 ? 0f : velocity.x,
                (c & RigidbodyConstraints.FreezePositionY) != 0 ? 0f : velocity.y,
                (c & RigidbodyConstraints.FreezePositionZ) != 0 ? 0f : velocity.z);
            angularVelocity = new Vector3(
                (c & RigidbodyConstraints.FreezeRotationX) != 0 ? 0f : angularVelocity.x,
                (c & RigidbodyConstraints.FreezeRotationY) != 0 ? 0f : angularVelocity.y,
                (c & RigidbodyConstraints.FreezeRotationZ) != 0 ? 0f : angularVelocity.z);

            transform.position += velocity * dt;
            float w = angularVelocity.magnitude;
            if (w > 1e-6f)
                transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * transform.rotation;
        }
    }

    /// <summary>Adds its force and torque to the body on the same object every physics step.</summary>
    public class ConstantForce : Behaviour
    {
        public Vector3 force;
        public Vector3 torque;

        void FixedUpdate()
        {
            var body = GetComponent<Rigidbody>();
            // Without a body, this stub does nothing; in Unity, ConstantForce requires a
            // Rigidbody, so adding one adds a body.
            if (body == null) return;
            body.AddForce(force);
            body.AddTorque(torque);
        }
    }
}
