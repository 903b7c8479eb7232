// Stand-in for UnityEngine.Rigidbody and UnityEngine.ConstantForce: a point mass that
// Physics.Simulate integrates once per fixed step (no rotation, no contacts).
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public float mass = 1f;
		public float drag = 0f;
		public bool useGravity = true;
		public bool isKinematic = false;
		public RigidbodyConstraints constraints = RigidbodyConstraints.None;
		public RigidbodyInterpolation interpolation = RigidbodyInterpolation.None;

		[System.NonSerialized] Vector3 _velocity;
		[System.NonSerialized] bool _sleeping;
		// forces waiting for the next step: sum of Force/mass + Acceleration, and of Impulse/mass + VelocityChange
		[System.NonSerialized] Vector3 _accel;
		[System.NonSerialized] Vector3 _deltaV;

		// Setting the velocity wakes the body (as PhysX does).
		public Vector3 velocity {
			get { return _velocity; }
			set { _velocity = value; _sleeping = false; }
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			float m = System.Math.Max(mass, 1e-7f);
			switch (mode) {
				case ForceMode.Force: _accel += force / m; break;
				case ForceMode.Acceleration: _accel += force; break;
				case ForceMode.Impulse: _deltaV += force / m; break;
				case ForceMode.VelocityChange: _deltaV += force; break;
			}
			_sleeping = false;
		}

		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
		{
			AddForce(new Vector3(x, y, z), mode);
		}

		// A sleeping body stays where it is, keeping its velocity, until something wakes it.
		public void Sleep()
		{
			_sleeping = true;
			_accel = _deltaV = Vector3.zero;
		}

		public void WakeUp() { _sleeping = false; }

		internal void Step(float dt)
		{
			ConstantForce cf = GetComponent<ConstantForce>();
			if (cf != null && cf.enabled && !_sleeping) AddForce(cf.force, ForceMode.Force);
			if (isKinematic || _sleeping) {
				_accel = _deltaV = Vector3.zero;
				return;
			}
			Vector3 v = _velocity + _accel * dt + _deltaV;
			_accel = _deltaV = Vector3.zero;
			if (useGravity) v += Physics.gravity * dt;
			v *= System.Math.Clamp(1f - drag * dt, 0f, 1f);
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
			_velocity = v;
			transform.position = transform.position + v * dt;
		}
	}

	public class ConstantForce : Behaviour
	{
		public Vector3 force;
	}
}
