// Stand-in for Unity's navigation (UnityEngine.AI.NavMeshAgent), plain: while enabled and not
// stopped it moves its transform straight toward the destination on the ground plane.
namespace UnityEngine.AI
{
	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public bool isStopped;
		public Vector3 destination;
		bool hasDestination;

		public bool SetDestination(Vector3 target) { destination = target; hasDestination = true; return true; }
		public void Stop() { isStopped = true; }
		public void Stop(bool stopUpdates) { isStopped = true; }
		public void Resume() { isStopped = false; }

		internal void Move(float dt)
		{
			if (!enabled || isStopped || !hasDestination) return;
			Vector3 to = destination - transform.position;
			to.y = 0;
			float step = speed * dt;
			if (to.magnitude < 1e-4f) return;
			transform.rotation = Quaternion.LookRotation(to);
			transform.position += to.magnitude <= step ? to : to.normalized * step;
		}
	}
}
